/*
 * On Start, calls Spawn on each serialized PrefabSpawnEntry, in array order.
 */
using Assets.Scripts.Utilities;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Battles
{
    public class PrefabSpawner :
        DJBehaviour
    {
        [SerializeField]
        private PrefabSpawnEntry[] toSpawn;

        private void Start()
        {
            foreach (var entry in toSpawn)
            {
                entry.Spawn();
            }
        }
    }
}
