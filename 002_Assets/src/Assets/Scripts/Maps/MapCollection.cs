using System.Collections.Generic;
using Assets.Scripts.Utilities;
using UnityEngine;

namespace Assets.Scripts.Maps
{
    [CreateAssetMenu(fileName = "MapCollection", menuName = "Data/Maps/MapCollection")]
    public class MapCollection : DJScriptableObject
    {
        /// <summary>
        /// Every map that can be played (and picked in the debug map selection)
        /// </summary>
        [SerializeField]
        private List<MapID> allMaps = new List<MapID>();

        /// <summary>
        /// The maps a match picks from at random when nobody requests one
        /// </summary>
        [SerializeField]
        private MapID[] possibleMaps = new MapID[0];

        public List<MapID> AllMaps
        {
            get { return allMaps; }
        }

        public MapID[] PossibleMaps
        {
            get { return possibleMaps; }
        }
    }
}
