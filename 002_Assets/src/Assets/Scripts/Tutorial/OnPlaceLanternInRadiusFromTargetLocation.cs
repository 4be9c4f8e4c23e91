/*
 * Fires a tutorial event whenever the local player spawns a lantern close enough to a target
 * point. Unlike the Done-gated reactions it never sets Done, so every qualifying placement invokes
 * onLanternPlaced again.
 */
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Players;
using Assets.Scripts.Utilities;
using UnityEngine;

namespace Assets.Scripts.Tutorial
{
    public class OnPlaceLanternInRadiusFromTargetLocation : TutorialReaction
    {
        [SerializeField]
        private Transform target;

        [SerializeField]
        private float acceptanceRadius;

        [SerializeField]
        private bool debugDraw;

        [SerializeField]
        private EntityId lanternId;

        [SerializeField]
        private EmptyEvent onLanternPlaced;

        private void OnEntitySpawned(GameObject entity)
        {
            if (entity.GetComponent<EntityReference>().UnityID != lanternId)
            {
                return;
            }

            // Both positions are taken as Vector2, so z is dropped and distance is measured in the
            // XY plane.
            Vector2 lanternPos = entity.transform.position;
            var dist = Vector2.Distance(lanternPos, target.position);

            // Inclusive bound: with the target at (0,0) and acceptanceRadius 5, a lantern at (3,4)
            // is at distance 5 and counts.
            if (dist <= acceptanceRadius)
            {
                onLanternPlaced.Invoke();
            }
        }

        private void OnEnable()
        {
            Singletons.Depend<LocalPlayer>(player =>
            {
                player.GetComponent<EntitySpawner>().OnEntitySpawned += OnEntitySpawned;
            });
        }

        private void OnDisable()
        {
            Singletons.Depend<LocalPlayer>(player =>
            {
                player.GetComponent<EntitySpawner>().OnEntitySpawned -= OnEntitySpawned;
            });
        }

        private void OnDrawGizmos()
        {
            // Editor aid that draws the acceptance radius around the target in red when debugDraw
            // is set.
            if (debugDraw)
            {
                Gizmos.color = Color.red;
                Gizmos.DrawWireSphere(target.position, acceptanceRadius);
            }
        }
    }
}
