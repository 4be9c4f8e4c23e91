/*
 * Area spell that applies one StatModification, built from the amount stat, to a chosen stat on
 * each target within a stat-driven radius. It removes the modification when the spell ends after
 * the duration stat. ModificationPair records which StatValue received the modification so
 * EndSpell can remove exactly that one. Ready is set on the server only after the amount stat has
 * loaded and the GameDataCache singleton is available.
 */
using System.Collections.Generic;
using Assets.Scripts.Battles.BattleData;
using Assets.Scripts.Battles.Entities.Tagging;
using Assets.Scripts.Battles.Missiles;
using Assets.Scripts.Battles.Stats;
using Assets.Scripts.Battles.Teams;
using RalneVia;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Spells
{
    public class ModificationPair
    {
        public StatValue Target;
        public StatModification Modification;

        public ModificationPair(StatValue target, StatModification modification)
        {
            Target = target;
            Modification = modification;
        }
    }

    public partial class AoeStatModifierSpell : ActiveSpell
    {
        [SerializeField]
        private TeamFilter teamFilter;

        [SerializeField]
        private LayerMask turretMask;
        
        [SerializeField]
        private Stat statToModify;
        
        [SerializeField]
        private Stat amountStat;

        [SerializeField]
        private Stat radiusStat;

        [SerializeField]
        private Stat durationStat;

        [SerializeField]
        private Tag[] exlusionTags;

        [ComponentRef]
        private StatLoader loader;

        List<ModificationPair> modifications = new List<ModificationPair>();
        
        public override void StartSpell()
        {
            base.StartSpell();

            var radius = loader.Get(radiusStat);
            var duration = loader.Get(durationStat);
            var amountStatValue = loader.Get(amountStat);

            // All targets share this one instance, and EndSpell passes the same instance back to
            // each stat to remove it.
            var modifier = new StatModification(amountStatValue.Value);

            var targets = FilterCircleSelect(transform.position, radius.Value, turretMask, teamFilter, exlusionTags);

            foreach (var target in targets)
            {
                // Each target is expected to have a StatLoader. A target whose loader returns null
                // for statToModify is skipped and is not reported as affected.
                var stat = target.GetComponent<StatLoader>().Get(statToModify);
                if (stat == null) { continue; }

                stat.AddModification(modifier);
                
                modifications.Add(new ModificationPair(stat, modifier));
                
                OnEntityAffected.Invoke(target);
            }

            this.SpellManager.SetTargets(targets);

            EndSubSpellAfterTime(duration.Value);
        }

        public override void EndSpell()
        {
            base.EndSpell();

            foreach(var modification in modifications)
            {
                modification.Target.RemoveModification(modification.Modification);
            }
        }
        
        private void Start()
        {
            if (!NetworkServer.active)
            {
                return;
            }

            // The nested Depend calls delay Ready until both the amount stat and the game data
            // cache exist.
            loader.Depend(amountStat, a =>
            {
                Singletons.Depend<GameDataCache>(d =>
                {
                    Ready = true;
                });
            });
        }
    }
}
