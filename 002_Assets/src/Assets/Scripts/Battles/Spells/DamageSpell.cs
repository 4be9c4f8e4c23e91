/*
 * Applies area damage once, on the server, when the object starts. It reads the radius and damage
 * stats and damages every collider in the radius on collisionMask whose object has a Team other
 * than this one and has a Health component. damageRadiusDebug only sizes the editor gizmo and does
 * not change the damage area.
 */
using Assets.Scripts.Battles.BattleData;
using Assets.Scripts.Battles.Entities.Healths;
using Assets.Scripts.Battles.Stats;
using Assets.Scripts.Battles.Teams;
using RalneVia;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Spells
{
    public class DamageSpell : DJNetworkBehaviour
    {
        [ComponentRef]
        private Team team;

        [ComponentRef]
        private StatLoader stats;

        [SerializeField]
        private LayerMask collisionMask;

        [SerializeField]
        private float damageRadiusDebug;
        
        [SerializeField]
        private Stat damageRadiusStat;

        [SerializeField]
        private Stat spellDamageStat;

        private StatValue spellDamage;
        private StatValue damageRadius;

        private void Start()
        {
            if (NetworkServer.active)
            {
                spellDamage = stats.DependDefaulted(spellDamageStat);
                damageRadius = stats.DependDefaulted(damageRadiusStat);
                // The stat values are read above because ApplyDamage uses them at once.
                ApplyDamage();
            }
        }

        void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.red;
            Gizmos.DrawSphere(transform.position, damageRadiusDebug);
        }

        private void ApplyDamage()
        {
            var hits = Physics2D.OverlapCircleAll(transform.position, damageRadius.Value, collisionMask);
            foreach (var hit in hits)
            {
                // Objects without a Team component, or on this spell's team, are skipped.
                if (hit.gameObject.GetComponent<Team>() != null && hit.gameObject.GetComponent<Team>().TeamIdentifier != team.TeamIdentifier && hit.gameObject.GetComponent<Health>())
                {
                    // Vector2.zero is passed as TakeDamage's second argument, and every qualifying
                    // hit takes the same full damage value.
                    hit.gameObject.GetComponent<Health>().TakeDamage(spellDamage.Value, Vector2.zero);
                }
            }
        }
    }
}
