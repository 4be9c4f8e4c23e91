/*
 * A map list entry that shows a map's name in its label and tints its background to show whether
 * it is selected, starting unselected on Start.
 */
using RalneVia;
using Assets.Scripts.Maps;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Battles.Maps
{
    public class MapSelectionEntry : DJBehaviour
    {
        [SerializeField]
        private Color normalColor;

        [SerializeField]
        private Color selectedColor;

        [SerializeField]
        private Image background;

        [SerializeField]
        private Text label;

        private void Start()
        {
            Select(false);
        }

        /// <summary>
        /// Whether this entry is selected
        /// </summary>
        public void Select(bool selected)
        {
            // Only the tint changes; whether the entry is selected is not stored here.
            background.color = selected ? selectedColor : normalColor;
        }

        public void Set(MapID map)
        {
            label.text = map.name;
        }
    }
}
