/*
 * Fires a one-shot tutorial event when the local player's EntitySpawner reports a spawned entity
 * whose UnityID is in acceptableIds. It can also record that entity in the tutorial registry.
 */
using System.Linq;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Players;
using Assets.Scripts.Utilities;
using RalneVia.Utils;
using UnityEngine;

namespace Assets.Scripts.Tutorial
{
    public class OnSpawnedEntity : TutorialReaction
    {
        [SerializeField]
        private EntityId[] acceptableIds;

        [SerializeField]
        private TutorialRegistryId entityId;

        [SerializeField]
        private EmptyEvent onSpawnEntity;

        private void OnSpawnEntity(GameObject entity)
        {
            if (Done || !acceptableIds.Contains(entity.GetComponent<EntityReference>().UnityID))
            {
                return;
            }

            Done = true;

            // Registration is optional: when entityId tests false the event still fires but
            // nothing is stored.
            if (entityId)
            {
                Tutorial.Registry[entityId] = entity;
            }

            onSpawnEntity.Invoke();
        }

        private void Start()
        {
            // With an empty list the Contains test can never pass, so the reaction would never
            // fire; this logs the object's hierarchy path to locate the misconfigured instance.
            if (acceptableIds.Length == 0)
            {
                Debug.LogError("YOU HAVEN'T CHOSEN ANY ACCEPTABLE IDs FOR " + this.gameObject.GetHierarchyPath());
            }
        }

        private void OnEnable()
        {
            Singletons.Depend<LocalPlayer>(p =>
            {
                p.GetComponent<EntitySpawner>().OnEntitySpawned += OnSpawnEntity;
            });
        }

        private void OnDisable()
        {
            Singletons.Depend<LocalPlayer>(p =>
            {
                p.GetComponent<EntitySpawner>().OnEntitySpawned -= OnSpawnEntity;
            });
        }
    }
}
