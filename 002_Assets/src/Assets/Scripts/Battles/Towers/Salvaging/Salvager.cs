/*
 * Works out how much currency a tower refunds when salvaged and performs the salvage on the
 * server. The refund is the cost stat times the refund-factor stat times the health fraction,
 * floored. It is recomputed whenever the factor or health changes, and OnRefundChange reports each
 * new value. Salvage fires OnSalvage on the server, credits the owning player, destroys the tower
 * and has clients fire OnSalvage too.
 */
using UnityEngine;
using System;
using RalneVia;
using RalneVia.Utils;
using UnityEngine.Networking;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.Battles.BattleData;
using Assets.Scripts.Battles.Players;
using Assets.Scripts.Battles.Stats;
using Assets.Scripts.Battles.Entities.Healths;
using Assets.Scripts.Utilities.ComponentFiltering;

namespace Assets.Scripts.Battles.Towers.Salvaging
{
    [EntityTag]
    public class Salvager : DJNetworkBehaviour
    {
        public event Action<int> OnRefundChange;
        public event Action OnSalvage;
        [SerializeField]
        Stat costStat;
        [SerializeField]
        Stat refundFactorStat;
        public int Refund { get; private set; }
        [ComponentRef]
        StatLoader stats;
        [ComponentRef]
        Health health;

        StatValue refundFactor;
        float initialCost;


        private void Start()
        {
            refundFactor = stats.DependDefaulted(refundFactorStat, 0);
            refundFactor.OnChange += f => CalculateRefund();
            stats.Depend(costStat, c => initialCost = c.Value);
            health.OnHealthChanged.Add(h => CalculateRefund());
            CalculateRefund();
        }

        void CalculateRefund()
        {
            // Example: cost 100, factor 0.5 and HealthPercentage 0.75 give 37.5, which is floored
            // to 37.
            float refund = initialCost;
            refund *= refundFactor.Value;
            refund *= health.HealthPercentage;
            Refund = Mathf.FloorToInt(refund);
            OnRefundChange.Fire(Refund);
        }

        [ServerCallback]
        public void Salvage()
        {
            if (!NetworkServer.active)
                return;

            OnSalvage.Fire();
            PlayerID id = GetComponent<PlayerID>();
            id.Player.GetComponent<PlayerCurrency>().Add(Refund);
            Destroy(gameObject);
            RpcSalvage();
        }

        [ClientRpc]
        void RpcSalvage()
        {
            OnSalvage.Fire();
        }
    }
}
