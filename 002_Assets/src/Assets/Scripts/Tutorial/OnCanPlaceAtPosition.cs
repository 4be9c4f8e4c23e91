/*
 * Fires a one-shot tutorial event once the local player could place the given entity at the
 * target's position. Start loads the entity prefab asynchronously and runs an initial check. After
 * that, every terrain change starts another check coroutine, which waits for the prefab and then
 * asks the player's PlacementLocationRestrictor about that spot.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Maps;
using Assets.Scripts.Battles.Players;
using Assets.Scripts.Battles.Players.Placement;
using Assets.Scripts.Utilities;
using UnityEngine;

namespace Assets.Scripts.Tutorial
{
    public partial class OnCanPlaceAtPosition : TutorialReaction
    {
        [SerializeField]
        private Transform target;

        [SerializeField]
        private EntityId entityId;

        [SerializeField]
        private EmptyEvent onCanPlace;

        private GameObject prefab;

        /// <summary>
        /// The changed position and radius are unused, so any terrain change triggers a fresh check
        /// of the single target position.
        /// </summary>
        private void TerrainChanged(Vector2 position, float radius)
        {
            if (Done)
            {
                return;
            }

            StartCoroutine(CheckPlacement());
        }

        private IEnumerator CheckPlacement()
        {
            yield return null;

            if (Done)
            {
                yield break;
            }

            // Polls once per frame until the AssetManager callback from Start has stored the
            // prefab.
            while (prefab == null)
            {
                yield return null;
            }

            // Done is tested again because several coroutines can be waiting at once, and only the
            // first that succeeds fires the event.
            if (!Done && Singletons.Get<LocalPlayer>().GetComponent<PlacementLocationRestrictor>().CanPlace(prefab.GetComponent<PlacableLocationSelector>(), target.position))
            {
                Done = true;
                onCanPlace.Invoke();
            }
        }

        private void Start()
        {
            TerrainChanged(Vector2.zero, 0);
            Assert(entityId != null, "EntityId was null in OnCanPlaceAtPosition. No way to check placability :v");

            Singletons.Get<AssetManager>().GetEntityPrefab(entityId, g => { prefab = g; });
        }

        private void OnEnable()
        {
            Singletons.Get<TerrainManager>().OnTerrainChanged += TerrainChanged;
        }

        private void OnDisable()
        {
            Singletons.Get<TerrainManager>().OnTerrainChanged -= TerrainChanged;
        }
    }
}
