using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Battles.BattleData;
using Assets.Scripts.Battles.Entities.Healths;
using Assets.Scripts.Battles.Stats;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.Battles.Towers.Missiles;
using Assets.Scripts.Utilities;
using RalneVia;
using RalneVia.Utils;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Missiles
{
    /// <summary>
    /// Dispurses damage to everything it hits.
    /// </summary>
    public partial class DamageReaction : CollisionReaction
    {
        /// <summary>
        /// When false, hits still deal damage but never call MissileDestroy, so the missile keeps
        /// flying.
        /// </summary>
        [SerializeField] private bool destroyAfter = true;
        /// <summary>
        /// When set, damage carries through targets: each hit uses up as much damage as the target
        /// had health, and the rest moves on to the next target.
        /// </summary>
        [SerializeField] private bool subtractDamage;
        [SerializeField] private Stat damageStat;

        [ComponentRef] private StatLoader stats;
        [ComponentRef] private DestructionHandler destructionHandler;

        /// <summary>
        /// When damage is dealt, all fo these values are multiplied through the damage.
        /// </summary>
        [NonSerialized] public List<float> DamageModifiers = new List<float>();

        /// <summary>
        /// When damage is dealt, all fo these values are multiplied through the damage.
        /// They are removed after being used. ONLY CALL THIS EVENT AND ADD VALUES TO
        /// THE DamageModifiers LIST ON THIS **BEFORE** AN ATTACK IS EXECUTED.
        /// </summary>
        [NonSerialized] public List<float> OneTimeDamageModifiers = new List<float>();

        /// <summary>
        /// Fired once per hit with the hit object. OneTimeDamageModifiers has already been cleared,
        /// so handlers add this hit's extra multipliers here.
        /// </summary>
        public event Action<GameObject> OnBeforeDamage;

        /// <summary>
        /// How much damage does this missile deal when it hits?
        /// </summary>
        private float currentDamage;

        /// <summary>
        /// "Lazy" result cache.
        /// </summary>
        private bool lazyResult;
        private GameObject lazyGo;
        /// <summary>
        /// Objects already damaged since the last Start; IsValid rejects them, so no object is
        /// damaged twice by one missile.
        /// </summary>
        private List<GameObject> hitObjects = new List<GameObject>();

        /// <summary>
        /// Hs the damage been grabbed?
        /// </summary>
        private bool grabbedDamage;

        /// <summary>
        /// Is this hit valid?
        /// </summary>
        /// <param name="hit">Hit to evaluate.</param>
        /// <returns>True if it is.</returns>
        protected override bool IsValid(RaycastHit2D hit)
        {
            //If we're colliding with a different game object...
            GameObject go = hit.collider.gameObject;
            // The base check and HealthProxy lookup run only when the hit object changes; repeated
            // hits on the same object reuse lazyResult.
            if (go != lazyGo)
            {
                //Update our lazy stuff.
                lazyGo = go;
                lazyResult = base.IsValid(hit) &&
                             hit.collider.gameObject.GetComponent<HealthProxy>() != null;
            }

            //We need to do this every time, and not just when the GameObject changes.
            lazyResult &= !hitObjects.Contains(hit.collider.gameObject);

            // The result is and-ed in place, so once a hit on lazyGo is rejected it stays rejected
            // until a different GameObject comes through.
            return lazyResult;
        }

        protected override void React(RaycastHit2D hit, bool simulating)
        {
            //Grab the damage if we haven't already.
            if (!grabbedDamage)
            {
                // The stat is read only on the first hit after Start; later hits use
                // currentDamage, which subtractDamage may have lowered.
                grabbedDamage = true;
                currentDamage = stats.Get(damageStat, false).Value;
            }

            //Add the GameObject to a list that we've hit.
            hitObjects.Add(hit.collider.gameObject);

            //Try to get the health proxy.
            HealthProxy proxy = hit.collider.gameObject.GetComponent<HealthProxy>();

            //Cache the unmodified health.
            float unmodifiedHealth = proxy.Origin.CurrentHealth;

            //Clear the damage modifiers.
            OneTimeDamageModifiers.Clear();

            //Notify that we're about to take damage.
            OnBeforeDamage.Fire(hit.collider.gameObject);

            //Calc how much damage is being dealt this round.
            float totalDamage = currentDamage;

            //Add each modifier.
            foreach (float modifier in DamageModifiers)
            {
                // Modifiers multiply; e.g. 10 damage with 1.5 and 0.5 gives 7.5. Empty lists leave
                // the base damage unchanged.
                totalDamage *= modifier;
            }
            // Only values added by OnBeforeDamage handlers for this hit, since the list was
            // cleared just before the event.
            foreach (float modifier in OneTimeDamageModifiers)
            {
                totalDamage *= modifier;
            }
            
            //Apply damage.
            if (!simulating && NetworkServer.active && totalDamage > 0.001f)
            {
                //total damage != total subtracted if it's capped to the health.
                proxy.Origin.TakeDamage(totalDamage, proxy.transform.position - transform.position);
            }

            //Should we subtract?
            if (subtractDamage)
            {
                //Get the new health.
                float newHealth = Mathf.Max(unmodifiedHealth - totalDamage, 0f);

                //Get the actual subtracted amoutn.
                float subtractedAmount = unmodifiedHealth - newHealth;

                //Subtract from Current damage.
                currentDamage -= subtractedAmount;
                // E.g. target health 30 and totalDamage 50: newHealth 0, subtracted 30, so 20
                // remains. Health is read before TakeDamage, so this runs the same on clients and
                // in simulation.
                totalDamage -= subtractedAmount;

                //Destroy if the damage == 0.
                if (totalDamage <= 0.001f && destroyAfter)
                {
                    //Self destruct if 0 damage left.
                    destructionHandler.MissileDestroy(hit, true);
                }

            }
            else if(destroyAfter)
            {
                //Always destroy.
                destructionHandler.MissileDestroy(hit, true);
            }

        }

        /// <summary>
        /// Clears all per-launch state so a reused missile reads its damage again and can hit the
        /// same objects again.
        /// </summary>
        public override void Start()
        {
            //Reset the lazy fields.
            lazyGo = null;
            lazyResult = false;

            //Clear then modifiers.
            DamageModifiers.Clear();
            OneTimeDamageModifiers.Clear();
            hitObjects.Clear();
            grabbedDamage = false;
        }
    }
}
