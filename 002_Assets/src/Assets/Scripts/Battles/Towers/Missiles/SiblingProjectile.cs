/*
 * Applies a damage modifier when a projectile hits a target that a sibling projectile already hit,
 * using the hit list shared through Hits.
 */
using Assets.Scripts.Battles.Missiles;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Battles.Towers.Missiles
{
    public partial class SiblingProjectile : DJBehaviour
    {
        [SerializeField] private float modifier;
        public System.Collections.Generic.List<GameObject> Hits { get; set; }
        [ComponentRef]
        private DamageReaction damage;
        
        private void OnBeforeDamage(GameObject go)
        {
            // The first sibling to reach a target only records it. Each later sibling that hits
            // the same target adds the modifier to its one-time damage modifiers. Hits must be
            // assigned before any damage.
            if (Hits.Contains(go))
            {
                damage.OneTimeDamageModifiers.Add(modifier);
            }
            else
            {
                Hits.Add(go);
            }
        }

        private void OnEnable()
        {
            damage.OnBeforeDamage += OnBeforeDamage;
        }

        private void OnDisable()
        {
            damage.OnBeforeDamage -= OnBeforeDamage;
        }
    }
}
