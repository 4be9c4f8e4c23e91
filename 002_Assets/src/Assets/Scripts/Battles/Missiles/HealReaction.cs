using System;
using Assets.Scripts.Battles.BattleData;
using Assets.Scripts.Battles.Entities.Healths;
using Assets.Scripts.Battles.Stats;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.Battles.Towers.Missiles;
using Assets.Scripts.Utilities;
using RalneVia;
using RalneVia.Utils;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Missiles
{
    /// <summary>
    /// When this missile hits something on its own team, heals it.
    /// </summary>
    public class HealReaction : MissileReaction
    {
        /// <summary>
        /// The amount this heals.
        /// </summary>
        [SerializeField] private Stat healAmountStat;

        /// <summary>
        /// The time until this wears off.
        /// </summary>
        [SerializeField] private Stat healDurationStat;

        [ComponentRef] private StatLoader stats;
        [ComponentRef] private TeamProxy team;
        [ComponentRef] private MissileCollision missileCollision;

        /// <summary>
        /// OnHealEvt receives the heal amount; OnHeal receives the target and the heal duration.
        /// </summary>
        public event Action<float> OnHealEvt; 
        public GameObjectFloatEvent OnHeal = new GameObjectFloatEvent();

        //Global values.
        private StatValue healAmount;
        private StatValue healDuration;

        /// <summary>
        /// Server-only, skipped in simulation. Heals same-team objects that have a Healable.
        /// </summary>
        protected override void React(RaycastHit2D hit, bool simulating)
        {
            if (simulating)
            {
                return;
            }

            if (!NetworkServer.active)
            {
                return;
            }

            //Cache the game object.
            GameObject HitGameObject = hit.collider.gameObject;

            //Try to get health.
            Healable healable = HitGameObject.GetComponent<Healable>();

            //Try to get a team proxy.
            TeamProxy hitTeamProxy = HitGameObject.GetComponent<TeamProxy>();

            //Never heal the tower.
            if (HitGameObject == missileCollision.ParentTower)
            {
                // The firing tower is excluded even if it is Healable and on the same team. This
                // check comes before the team test.
                return;
            }

            //If we can heal...
            if (healable != null && 
                hitTeamProxy != null &&
                team.Origin.TeamIdentifier == hitTeamProxy.Origin.TeamIdentifier)
            {
                //Heal.
                healable.Heal(healAmount.Value, healDuration.Value);

                //@Analytics
                OnHealEvt.Fire(healAmount.Value);

                //Fire the heal event.
                OnHeal.Invoke(HitGameObject, healDuration.Value);
            }
        }

        public override void Start()
        {
            if (NetworkServer.active)
            {
                //Remmeber stat values.
                stats.Depend(healAmountStat, s => healAmount = s);
                // Stats are registered only on the server. On clients healAmount and healDuration
                // stay unset, which is fine because React returns before reading them there.
                stats.Depend(healDurationStat, s => healDuration = s);
            }
        }
    }
}
