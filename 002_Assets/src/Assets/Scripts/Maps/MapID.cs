using Assets.Scripts.Utilities;
using UnityEngine;

namespace Assets.Scripts.Maps
{
    /// <summary>
    /// Names a map; its asset name is the name of the map prefab under Resources/Maps/
    /// </summary>
    [CreateAssetMenu(fileName = "MapID", menuName = "Data/Maps/MapID")]
    public class MapID : DJScriptableObject
    {
    }
}
