/*
 * Serializable spawn setting that instantiates its prefab according to mode and the current
 * UnityEngine.Networking state. NetworkSpawn instantiates and network-spawns only on an active
 * server. ClientOnly and ServerOnly instantiate only when a client or server is active. Both
 * always instantiates, and Disable never does. Every case that spawns nothing returns null, and an
 * unknown mode throws.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Serialization;

namespace Assets.Scripts.Utilities {
    [Serializable]
    public partial class PrefabSpawnEntry {
        [SerializeField]
        private PrefabSpawnMode mode;

        [SerializeField]
        private GameObject prefab;

        public GameObject Spawn() {
            switch (mode) {
                case PrefabSpawnMode.NetworkSpawn:
                    if (NetworkServer.active) {
                        var spawned = Instantiate();
                        NetworkServer.Spawn(spawned);
                        return spawned;
                    }
                    return null;
                case PrefabSpawnMode.ClientOnly:
                    if (NetworkClient.active) {
                        return Instantiate();
                    }
                    return null;
                case PrefabSpawnMode.ServerOnly:
                    if (NetworkServer.active) {
                        return Instantiate();
                    }
                    return null;
                case PrefabSpawnMode.Both:
                    return Instantiate();
                case PrefabSpawnMode.Disable:
                    return null;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private GameObject Instantiate() {
            // Qualified as GameObject.Instantiate because an unqualified call here would resolve
            // to this method itself.
            return GameObject.Instantiate(prefab);
        }
    }
}
