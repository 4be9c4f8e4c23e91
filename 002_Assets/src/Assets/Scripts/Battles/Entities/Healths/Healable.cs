/*
 * Heals over time by registering a SyncHealFloat earner at amount divided by duration, replacing
 * any heal already running. Healing stays true until the most recent earner expires.
 */
namespace Assets.Scripts.Battles.Entities.Healths
{
    using RalneVia;
    using Earner = Assets.Scripts.Utilities.SyncEarners.Earner;

    public class Healable : DJBehaviour
    {
#pragma warning disable 0649
        [RalneVia.ComponentRef] private SyncHealFloat healFloat;
#pragma warning restore 0649

        private Earner healer;

        public bool Healing { get; private set; }

        public void Heal(float amount, float duration)
        {
            if (healer != null)
            {
                healFloat.Destroy(healer);
            }

            healFloat.PurgeEarners();
            // For example, amount 30 over duration 3 gives a rate of 10. Duration must be
            // positive, because float division by zero gives infinity or NaN.
            Earner current = healer = healFloat.Register(amount / duration, false);
            // The check against the captured earner stops an older heal's expiry from clearing
            // Healing while a newer heal is still running.
            healFloat.DestroyEarnerAfterTime(healer, duration, () => { if (healer == current) Healing = false; });

            Healing = true;
        }
    }
}
