using System.Linq;
using Assets.Scripts.Maps;
using RalneVia;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Battles.Maps
{
    public partial class MapSelection : DJBehaviour
    {
        /// <summary>
        /// Static, so it outlives this component. It stays null until the player picks a map.
        /// </summary>
        public static MapID SelectedMapId;

        [SerializeField]
        private Transform parent;

        [SerializeField]
        private GameObject entryPrefab;

        private MapSelectionEntry selectedEntry;

        [SerializeField]
        private MapCollection maps;

        private void Start()
        {
            // Flush the PreMatch settings.
            SelectedMapId = null;
            foreach (var map in maps.AllMaps)
            {
                SpawnEntry(map);
            }
        }

        private void SpawnEntry(MapID map)
        {
            // Null entries in AllMaps get a warning and no menu entry.
            if (map == null)
            {
                LogWarning("Null map in maps.AllMaps");
                return;
            }

            var go = Instantiate(entryPrefab);
            // Passing false keeps the prefab's local layout under the UI parent.
            go.transform.SetParent(parent, false);

            // Set the display data and allow for selection
            var entry = go.GetComponent<MapSelectionEntry>();
            entry.Set(map);

            // When the entry is clicked/tapped, select this entry and deselect the old one
            go.GetComponent<Button>().onClick.AddListener(() => Select(entry, map));
        }

        /// <summary>
        /// Deselects the old map, selects the new map, and sets the match map to the new map.
        /// </summary>
        /// <param name="entry">The menu entry object</param>
        /// <param name="map">The map data</param>
        private void Select(MapSelectionEntry entry, MapID map)
        {
            // Only one entry is highlighted at a time.
            if (selectedEntry != null)
            {
                selectedEntry.Select(false);
            }

            entry.Select(true);

            selectedEntry = entry;

            SelectedMapId = map;
        }
    }
}
