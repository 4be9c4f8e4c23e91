/*
 * On the server, once the match starts, registers an earner on the owning player's SyncCurrency at
 * the rate of a gold stat. It replaces that earner whenever the stat changes and removes it when
 * this object dies or is salvaged. The earner field holds the current registration that each of
 * those paths destroys.
 */
using Assets.Scripts.Battles.BattleData;
using Assets.Scripts.Battles.Entities.Healths;
using Assets.Scripts.Battles.Players;
using Assets.Scripts.Battles.Stats;
using Assets.Scripts.Battles.Towers.Salvaging;
using Assets.Scripts.Utilities;
using static Assets.Scripts.Utilities.SyncEarners;
using RalneVia;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Towers.Passives
{
    /// <summary>
    /// Generates gold over time (according to a stat)
    /// </summary>
    public class GenerateGold : DJNetworkBehaviour
    {
        [SerializeField]
        private Stat goldPerIntervalStat;
        [ComponentRef]
        private StatLoader stats;
        [ComponentRef]
        private PlayerID playerId;

        [SingletonRef]
        private GameLifeCycle lifeCycle;
        private StatValue goldPerSecond;

        private SyncCurrency currency;
        private Earner earner;

        private void Start()
        {
            if (!NetworkServer.active)
            {
                return;
            }

            // Setup waits for match start, and clients never subscribe.
            lifeCycle.OnMatchStart.Event += Setup;
        }

        private void OnDestroy()
        {
            // Skipped while the app is closing. Otherwise the handler is removed so a later match
            // start does not call Setup on a destroyed object.
            if (!App.Closing)
            {
                lifeCycle.OnMatchStart.Event -= Setup;
            }
        }

        private void Setup()
        {
            currency = playerId.Player.GetComponent<SyncCurrency>();
            goldPerSecond = stats.DependDefaulted(goldPerIntervalStat);

            goldPerSecond.OnChange += value =>
            {
                // Destroying the old earner before registering the new one keeps a single rate
                // active: a change from 2 to 3 leaves only the earner at 3.
                currency.Destroy(earner);
                earner = currency.Register(value);
            };

            earner = currency.Register(goldPerSecond.Value);

            GetComponent<Health>().OnDeath.Add(() =>
            {
                currency.Destroy(earner);
            });

            var salvager = GetComponent<Salvager>();
            if (salvager)
            {
                salvager.OnSalvage += () =>
                {
                    currency.Destroy(earner);
                };
            }
        }
    }
}
