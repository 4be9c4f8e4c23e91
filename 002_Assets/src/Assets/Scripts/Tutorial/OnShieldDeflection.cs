/*
 * Fires one of two one-shot tutorial events, depending on whether a shield of the configured team
 * first deflects something or first dies. Shields are reached through SpawnAbility components: on
 * enable every existing SpawnAbility is handled as if newly spawned, and the global spawner
 * reports later ones. Each SpawnAbility gets a callback for future spawns and has its current
 * spawned objects scanned, and each Deflector found is filtered by team. OnDisable walks the
 * tracking lists to undo the subscriptions.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Entities.Healths;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.Battles.Towers;
using Assets.Scripts.Battles.Towers.Abilities;
using Assets.Scripts.Utilities;
using RalneVia.Utils;
using UnityEngine;

namespace Assets.Scripts.Tutorial
{
    public class OnShieldDeflection : TutorialReaction
    {
        [SerializeField] private TeamID teamId;
        [SerializeField] private EmptyEvent onDeflect;
        [SerializeField] private EmptyEvent onKilled;

        /// <summary>
        /// Tracked deflectors, used to skip duplicates and to unsubscribe both the deflect and
        /// death handlers on disable.
        /// </summary>
        private List<Deflector> deflectors = new List<Deflector>();
        /// <summary>
        /// SpawnAbilities whose OnSpawn list received a callback, kept so the callback can be
        /// removed on disable.
        /// </summary>
        private List<SpawnAbility> unsubscribe = new List<SpawnAbility>();

        private void OnDeflect()
        {
            if (Done)
            {
                return;
            }

            Done = true;
            onDeflect.Invoke();
        }

        /// <summary>
        /// Shares Done with OnDeflect, so whichever happens first wins and the other event never
        /// fires.
        /// </summary>
        private void OnKilled()
        {
            if (Done)
            {
                return;
            }

            Done = true;
            onKilled.Invoke();
        }

        private void ProcessDeflector(Deflector deflector)
        {
            if (deflector == null)
            {
                return;
            }

            if (deflector.GetComponent<TeamProxy>().Origin.TeamIdentifier == teamId)
            {
                deflectors.Add(deflector);
                deflector.OnDeflect += OnDeflect;
                // The death event comes from the Health on the deflector's own object.
                deflector.GetComponent<Health>().OnDeathEvt += OnKilled;
            }
        }

        private void OnSpawnAbilityActivated(GameObject go)
        {
            if (go == null)
            {
                return;
            }

            Deflector def = go.GetComponent<Deflector>();

            if (!deflectors.Contains(def))
            {
                ProcessDeflector(def);
            }
        }

        private void OnEntitySpawned(GameObject entity)
        {
            SpawnAbility ab = entity.GetComponent<SpawnAbility>();

            if (ab == null)
            {
                return;
            }

            ab.OnSpawn.Add(OnSpawnAbilityActivated);
            unsubscribe.Add(ab);

            // Objects already listed in SpawnedObjects are processed directly, in addition to the
            // OnSpawn callback registered above.
            foreach (GameObject go in ab.SpawnedObjects)
            {
                OnSpawnAbilityActivated(go);
            }
        }

        private void OnEnable()
        {
            SpawnAbility[] abs = FindObjectsOfType<SpawnAbility>();

            foreach (SpawnAbility ab in abs)
            {
                OnEntitySpawned(ab.gameObject);
            }

            Singletons.Depend<GlobalEntitySpawner>(s => { s.OnEntitySpawned += OnEntitySpawned; });
        }

        private void OnDisable()
        {
            Singletons.Depend<GlobalEntitySpawner>(s => { s.OnEntitySpawned -= OnEntitySpawned; });

            foreach (SpawnAbility ab in unsubscribe)
            {
                ab.OnSpawn.Remove(OnSpawnAbilityActivated);
            }

            foreach (Deflector deflector in deflectors)
            {
                deflector.OnDeflect -= OnDeflect;
                deflector.GetComponent<Health>().OnDeathEvt -= OnKilled;
            }

            deflectors.Clear();
        }
    }
}
