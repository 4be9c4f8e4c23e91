/*
 * Heals allies once, on the server, when the object starts. It first reads the heal amount and
 * radius from the stat loader, passing 0 as the default for each. It then heals every collider
 * inside that radius and on the collision mask whose Team matches this object's team and that also
 * carries a Health component. Clients return before any of this runs.
 */
using Assets.Scripts.Battles.Entities.Healths;
using Assets.Scripts.Battles.Teams;
using RalneVia;
using UnityEngine;
using UnityEngine.Networking;
using Assets.Scripts.Battles.Entities;

namespace Assets.Scripts.Battles.Spells
{
    public class HealSpell : DJNetworkBehaviour
    {
        //Variables
        #region References
        [ComponentRef] private Team team;
        [ComponentRef] private BattleData.StatLoader stats;
        [SerializeField] private LayerMask collisionMask;
        #endregion

        /// <summary>
        /// Used only by the editor gizmo. The heal itself uses the radius from healRadiusStat, so
        /// this value can differ from it.
        /// </summary>
        [SerializeField] private float healRadiusDebug;
        
        [SerializeField] private Stats.Stat healRadiusStat;
        [SerializeField] private Stats.Stat healAmountStat;

        private Stats.StatValue healAmount;
        private Stats.StatValue healRadius;
        //Methods
        //Unity Methods
        private void Start()
        {
            // Clients stop here, so only the server reads the stats and applies the heal.
            if (!NetworkServer.active) return;

            healAmount = stats.DependDefaulted(healAmountStat, 0);
            healRadius = stats.DependDefaulted(healRadiusStat, 0);

            ApplyHeal();
        }

        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.red;
            Gizmos.DrawSphere(transform.position, healRadiusDebug);
        }

        //Custom Methods
        private void ApplyHeal()
        {
            Collider2D[] cols = Physics2D.OverlapCircleAll(transform.position, healRadius.Value, collisionMask);

            foreach (Collider2D col in cols)
            {
                // Colliders with no Team component are skipped. Teams are compared by
                // TeamIdentifier against this object's own Team.
                if (col.gameObject.GetComponent<Team>() != null && col.gameObject.GetComponent<Team>().TeamIdentifier == team.TeamIdentifier)
                    if (col.gameObject.GetComponent<Health>())
                        col.gameObject.GetComponent<Health>().Heal(healAmount.Value);
            }
        }
    }
}
