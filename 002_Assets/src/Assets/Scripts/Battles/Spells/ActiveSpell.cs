/*
 * Base class for spells that run over time. StartSpell registers the spell with the SpellManager
 * singleton and fires the start event, then the start UnityEvent. EndSpell unregisters it, marks
 * it Done and fires the end event pair in the same order. Subclasses pick targets through
 * FilterCircleSelect and can schedule their own end with EndSubSpellAfterTime, which does nothing
 * if the spell has already ended.
 */
using System;
using System.Collections;
using Assets.Scripts.Battles.Entities.Tagging;
using Assets.Scripts.Battles.Missiles;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.Utilities;
using RalneVia;
using RalneVia.Utils;
using UnityEngine;

namespace Assets.Scripts.Battles.Spells
{
    public abstract class ActiveSpell : DJBehaviour
    {
        public event Action OnSpellStartEvt;
        public EmptyEvent OnSpellStart;

        public event Action OnSpellEndEvt;
        public EmptyEvent OnSpellEnd;

        public GameObjectEvent OnEntityAffected = new GameObjectEvent();

        public bool Ready { get; protected set; }

        public bool Done { get; protected set; }

        /// <summary>
        /// Read through the proxy's origin, so the spell reports the team of whatever the proxy
        /// points to.
        /// </summary>
        public TeamID Team { get { return TeamProxy.Origin.TeamIdentifier; } }

        [ComponentRef]
        protected TeamProxy TeamProxy;

        [ComponentRef]
        protected LocalSpellManager SpellManager;

        /// <summary>
        /// Returns the objects hit inside the circle on the given layers. A hit is dropped if it
        /// has any exclusion tag, is on the side the filter rejects, or is refused by the local
        /// spell manager. Objects without EntityTags pass the tag check, but every hit must carry a
        /// TeamProxy. For example, with TeamFilter.Enemy a hit of the caster's own team is skipped,
        /// and a filter that is neither Friendly nor Enemy keeps both sides.
        /// </summary>
        public GameObject[] FilterCircleSelect(Vector3 position, float radius, LayerMask layer, TeamFilter team, Tag[] exclusionTags)
        {
            var targets = new System.Collections.Generic.List<GameObject>();

            var hits = Physics2D.OverlapCircleAll(position, radius, layer);
            foreach (var hit in hits)
            {
                // Check for exlcusion tags
                var tags = hit.gameObject.GetComponent<EntityTags>();
                if(tags && tags.HasAny(exclusionTags))
                {
                    // continue to next iteration if we have any of the exlusion tags
                    continue;
                }

                // Get team
                var isFriendly = hit.GetComponent<TeamProxy>().Origin.TeamIdentifier == TeamProxy.Origin.TeamIdentifier;

                // Check for team filter
                if (isFriendly && team == TeamFilter.Enemy)
                {
                    continue;
                }

                if (!isFriendly && team == TeamFilter.Friendly)
                {
                    continue;
                }

                // Validate the entity can be affected
                if (!SpellManager.CanActivateOnGameObject(hit.gameObject))
                {
                    continue;
                }

                // Pass all checks, add to list
                targets.Add(hit.gameObject);
            }

            return targets.ToArray();
        }

        public virtual void StartSpell()
        {
            Singletons.Get<SpellManager>().Register(this);

            OnSpellStartEvt.Fire();
            OnSpellStart.Invoke();
        }

        public virtual void EndSpell()
        {
            // Done is set only after this check, so a second call trips the assert.
            Assert(!Done, "EndSpell() was called twice.");

            Singletons.Get<SpellManager>().Unregister(this);
            
            Done = true;

            OnSpellEndEvt.Fire();
            OnSpellEnd.Invoke();
        }

        protected void EndSubSpellAfterTime(float duration)
        {
            StartCoroutine(StartEndSubSpellAfterTime(duration));
        }

        private IEnumerator StartEndSubSpellAfterTime(float duration)
        {
            yield return new WaitForSeconds(duration);
            // The spell may already have been ended by other code before the timer ran out.
            // Checking Done avoids a second EndSpell and its assert.
            if (!Done)
            {
                EndSpell();
            }
        }
    }
}
