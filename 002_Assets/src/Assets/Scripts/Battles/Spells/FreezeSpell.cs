/*
 * Freezes enemy objects in a stat-driven radius for a stat-driven duration, once, when the object
 * starts on the server. Teams are compared through each hit's TeamProxy origin, so every collider
 * on turretMask must carry a TeamProxy. Hits without a Freezeable component are skipped.
 */
using Assets.Scripts.Battles.BattleData;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Missiles;
using Assets.Scripts.Battles.Stats;
using Assets.Scripts.Battles.Teams;
using RalneVia;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Spells
{
    public class FreezeSpell : DJBehaviour
    {
        [SerializeField]
        private LayerMask turretMask;
        
        [SerializeField]
        private Stat radiusStat;
        
        [SerializeField]
        private Stat durationStat;

        [ComponentRef]
        private TeamProxy team;

        [ComponentRef]
        private StatLoader loader;
        
        private void Start()
        {
            // Clients do nothing here, so the freeze is applied only on the server.
            if (!NetworkServer.active)
            {
                return;
            }

            var radius = loader.Get(radiusStat);
            var duration = loader.Get(durationStat);
            
            var hits = Physics2D.OverlapCircleAll(transform.position, radius.Value, turretMask);
            foreach (var hit in hits)
            {
                // Comparing origins means objects behind a proxy count by the team of the object
                // they stand for.
                var isFriendly = hit.GetComponent<TeamProxy>().Origin.TeamIdentifier == team.Origin.TeamIdentifier;
                
                if (isFriendly)
                {
                    continue;
                }
                
                var freezeable = hit.GetComponent<Freezeable>();
                if (freezeable == null)
                {
                    continue;
                }

                freezeable.Freeze(duration.Value);
            }
        }
    }
}
