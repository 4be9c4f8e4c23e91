using Assets.Scripts.Battles.BattleData;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Entities.Healths;
using Assets.Scripts.Battles.Stats;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.Battles.Towers.Missiles;
using RalneVia;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Missiles
{
    /// <summary>
    /// Freezes enemies that this missile hits.
    /// </summary>
	public class FreezeReaction : MissileReaction
    {
        [SerializeField] private Stat freezeLengthStat;

        [ComponentRef] private StatLoader stats;
        [ComponentRef] private TeamProxy team;

        private StatValue freezeLength;

        /// <summary>
        /// Server-only, skipped in simulation. Freezes only objects that have a HealthProxy, a
        /// TeamProxy on another team, and a Freezeable.
        /// </summary>
        protected override void React(RaycastHit2D hit, bool simulating)
        {
            if (simulating)
            {
                return;
            }

            //Non-host players don't participate in this.
            if (!NetworkServer.active)
            {
                return;
            }

            //Cache the game object.
            GameObject HitGameObject = hit.collider.gameObject;

            //Try to get a health proxy.
            HealthProxy proxy = HitGameObject.GetComponent<HealthProxy>();

            //Try to get a team proxy.
            TeamProxy teamProxy = HitGameObject.GetComponent<TeamProxy>();

            //If we can freeze...
            if (proxy != null &&
                teamProxy != null &&
                team.Origin.TeamIdentifier != teamProxy.Origin.TeamIdentifier)
            {
                //Get the freeze behaviour.
                Freezeable freezer = HitGameObject.GetComponent<Freezeable>();

                //Find the freeze
                if (freezer == null)
                {
                    // Enemies without a Freezeable take no effect and nothing is logged.
                    return;
                }

                //Freeze!
                freezer.Freeze(freezeLength.Value);
            }
        }

        public override void Start()
        {
            // React reads freezeLength.Value, so it relies on this callback having already
            // assigned it.
            stats.Depend(freezeLengthStat, s => freezeLength = s);
        }
    }
}
