/*
 * Area heal-over-time spell. On start it selects targets within a stat-driven radius and registers
 * an earner on each target's SyncHealFloat at the rate of amount divided by duration. It then
 * schedules its own end after that duration. Ending the spell destroys those earners.
 * SyncEarnerPair keeps each health component together with the earner it was given so the heal can
 * be withdrawn.
 */
using System.Collections.Generic;
using Assets.Scripts.Battles.BattleData;
using Assets.Scripts.Battles.Entities.Healths;
using Assets.Scripts.Battles.Entities.Tagging;
using Assets.Scripts.Battles.Missiles;
using Assets.Scripts.Battles.Stats;
using Assets.Scripts.Battles.Teams;
using static Assets.Scripts.Utilities.SyncEarners;
using RalneVia;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Spells
{
    public class SyncEarnerPair
    {
        public SyncHealFloat Health;
        public Earner Earner;

        public SyncEarnerPair(SyncHealFloat health, Earner earner)
        {
            Health = health;
            Earner = earner;
        }
    }


    public partial class AoeHealthRegenerationSpell : ActiveSpell
    {
        [SerializeField]
        private TeamFilter teamFilter;

        [SerializeField]
        private LayerMask turretMask;

        [SerializeField]
        private Stat amountStat;

        [SerializeField]
        private Stat radiusStat;

        [SerializeField]
        private Stat durationStat;

        [SerializeField]
        private Tag[] exlusionTags;

        [ComponentRef]
        private TeamProxy team;

        [ComponentRef]
        private StatLoader loader;

        List<SyncEarnerPair> earners = new List<SyncEarnerPair>();

        public override void StartSpell()
        {
            base.StartSpell();

            var healAmount = loader.Get(amountStat);
            var radius = loader.Get(radiusStat);
            var duration = loader.Get(durationStat);

            var targets = FilterCircleSelect(transform.position, radius.Value, turretMask, teamFilter, exlusionTags);

            foreach (var target in targets)
            {
                // Get the health component
                var healthComponent = target.GetComponent<SyncHealFloat>();
                if (healthComponent == null) { continue; }

                // Apply sync healing
                var earner = healthComponent.Register(healAmount.Value / duration.Value);

                // Run OnEntityAffected for external users
                OnEntityAffected.Invoke(target);

                // Remember for post clean up
                earners.Add(new SyncEarnerPair(healthComponent, earner));
            }

            // The spell manager receives the targets after the selection, including objects that
            // had no SyncHealFloat.
            this.SpellManager.SetTargets(targets);

            EndSubSpellAfterTime(duration.Value);
        }

        public override void EndSpell()
        {
            base.EndSpell();

            foreach (var earner in earners)
            {
                // A target destroyed during the spell reads as null through Unity's equality and
                // is skipped.
                if (earner.Health == null) { continue; }
                earner.Health.Destroy(earner.Earner);
            }
        }

        private void Start()
        {
            // On clients Start returns early, so Ready stays false there.
            if (!NetworkServer.active)
            {
                return;
            }

            // Ready becomes true only once the amount stat has been loaded.
            loader.Depend(amountStat, a =>
            {
                Ready = true;
            });
        }
    }
}
