/*
 * While enabled, listens to the global entity spawner. When a spawned object's entity id and team
 * both match the serialized values, it adds that object to the tutorial registry under the
 * configured key.
 */
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.Utilities;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Tutorial
{
    public class TutorialRegisterOnSpawn : DJBehaviour
    {
        [SerializeField] private TeamID team; 
        [SerializeField] private EntityId entityId;
        [SerializeField] private TutorialRegistryId registryId;

        [ComponentRef] private TutorialComponent tutorial;

        private void OnEntitySpawned(GameObject entity)
        {
            // Each spawned object is read for both an EntityReference and a TeamProxy. Without
            // either component, this lookup has nothing to read.
            EntityId spawnedEntity = entity.GetComponent<EntityReference>().UnityID;
            TeamID spawnedTeam = entity.GetComponent<TeamProxy>().Origin.TeamIdentifier;

            if (spawnedEntity == entityId && spawnedTeam == team)
            {
                tutorial.Registry.Add(registryId, entity);
            }
        }

        private void OnEnable()
        {
            Singletons.Depend<GlobalEntitySpawner>(s => s.OnEntitySpawned += OnEntitySpawned);
        }

        private void OnDisable()
        {
            // Unsubscribing mirrors OnEnable, so a disabled component stops registering spawns.
            Singletons.Depend<GlobalEntitySpawner>(s => s.OnEntitySpawned -= OnEntitySpawned);
        }
    }
}
