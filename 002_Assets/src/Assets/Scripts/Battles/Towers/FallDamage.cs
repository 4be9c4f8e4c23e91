/*
 * Turns the time between a fall starting and ending into damage, on the server only.
 * GroundChecker's events stamp the start time, and on landing the damage is airtime times the
 * loaded damage factor stat, applied against the gravity force direction. Start disables the
 * component on clients, and Gravity's OnEnabled event re-enables it only where the server is
 * active.
 */
using Assets.Scripts.Battles.BattleData;
using Assets.Scripts.Battles.Entities.Healths;
using Assets.Scripts.Battles.Stats;
using Assets.Scripts.Utilities.ComponentFiltering;
using RalneVia;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Towers
{
    [MotionTag]
    public class FallDamage : DJNetworkBehaviour
    {
        [SerializeField]
        private Stat damageFactorStat;

        [SerializeField]
        private float falseFallThreshold = 0.1f;

        [ComponentRef]
        private GroundChecker groundChecker;

        [ComponentRef]
        private Health health;

        [ComponentRef]
        private StatLoader stats;

        [ComponentRef]
        private Gravity gravity;

        private StatValue damageFactor;
        private float timeFallOccured;

        private void Start()
        {
            if (!NetworkServer.active)
            {
                enabled = false;
                return;
            }

            stats.Depend(damageFactorStat, s => damageFactor = s);
        }

        protected override void Awake()
        {
            base.Awake();

            gravity.OnEnabled += () => enabled = NetworkServer.active;
        }

        private void OnEnable()
        {
            groundChecker.OnFallStarted += OnFallStarted;
            groundChecker.OnFallEnded += OnFallEnded;
        }

        private void OnDisable()
        {
            groundChecker.OnFallStarted -= OnFallStarted;
            groundChecker.OnFallEnded -= OnFallEnded;
        }

        public void OnFallStarted()
        {
            timeFallOccured = Time.time;
        }

        public void OnFallEnded()
        {
            // The timestamp stays at its default 0 until a fall has started, so a landing with no
            // recorded start is ignored.
            if (timeFallOccured < 0.001f)
            {
                return;
            }

            float timeInAir = Time.time - timeFallOccured;

            // Falls shorter than the threshold, 0.1 seconds by default, count as jitter rather
            // than real drops.
            if (timeInAir < falseFallThreshold)
            {
                return;
            }

            // Example: 1.5 seconds in the air with a factor of 20 deals 30 damage; a zero or
            // negative factor deals none.
            float damage = timeInAir * damageFactor.Value;

            if (damage <= 0)
            {
                return;
            }

            health.TakeDamage(damage, -gravity.Force);
        }
    }
}
