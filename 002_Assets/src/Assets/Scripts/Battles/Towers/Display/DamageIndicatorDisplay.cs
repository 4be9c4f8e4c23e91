/*
 * Spawns a floating damage number at this object's position each time its Health reports damage,
 * passing criticalIndicator through unchanged, and does so only for entities whose Team is Mine.
 */
using Assets.Scripts.Battles.Entities.Healths;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.UI;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Battles.Towers.Display
{
    public class DamageIndicatorDisplay : DJBehaviour
    {
        [SerializeField] private bool criticalIndicator;

        [ComponentRef] private Health health;
        [ComponentRef] private Team team;

        private DamageIndicator damageIndicator;

        private void Start()
        {
            // Entities that are not Mine never subscribe, so their damage shows no indicator from
            // this component.
            if (team.Mine)
            {
                damageIndicator = Singletons.Get<DamageIndicator>();
                health.OnDamage.Add(damage =>
                {
                    damageIndicator.SpawnDamageIndicator(transform.position, damage, criticalIndicator);
                });
            }
        }
    }
}
