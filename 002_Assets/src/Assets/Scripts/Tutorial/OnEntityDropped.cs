/*
 * Fires a one-shot tutorial event when the local player's EntitySpawner reports a dropped entity
 * whose UnityID equals id. It also records that entity in the tutorial registry under entityId,
 * where reactions such as the damage and death checks look it up.
 */
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Players;
using Assets.Scripts.Utilities;
using UnityEngine;

namespace Assets.Scripts.Tutorial
{
    public class OnEntityDropped : TutorialReaction
    {
        [SerializeField] private EntityId id;
        [SerializeField] private TutorialRegistryId entityId;
        [SerializeField] private EmptyEvent onSpawnEntity;

        private void OnDropped(GameObject entity)
        {
            if (Done || entity.GetComponent<EntityReference>().UnityID != id)
            {
                return;
            }

            Done = true;
            // The registry is written before the event is invoked, so listeners of onSpawnEntity
            // can already look the entity up.
            Tutorial.Registry[entityId] = entity;
            onSpawnEntity.Invoke();
        }

        private void OnEnable()
        {
            Singletons.Depend<LocalPlayer>(p =>
            {
                p.GetComponent<EntitySpawner>().OnEntityDropped += OnDropped;
            });
        }

        private void OnDisable()
        {
            Singletons.Depend<LocalPlayer>(p =>
            {
                p.GetComponent<EntitySpawner>().OnEntityDropped -= OnDropped;
            });
        }
    }
}
