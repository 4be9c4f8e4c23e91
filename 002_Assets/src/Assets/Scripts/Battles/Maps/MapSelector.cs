/*
 * Networked singleton that loads a map prefab from Resources, instantiates it and fires
 * OnMapSpawned with it. The server picks a map by name in ServerSetMap, which stores its index in
 * the SyncVar spawnedMap. Clients get that index through the ClientSetMap hook, or in
 * OnStartClient when it was already set, and spawn the same prefab locally. spawnedMapGameObject
 * stops a second spawn on the same instance.
 */
using RalneVia;
using RalneVia.SingletonSystem;
using RalneVia.Utils;
using UnityEngine;
using UnityEngine.Networking;

using Assets.Scripts.Maps;

namespace Assets.Scripts.Battles.Maps
{
    public partial class MapSelector : DJNetworkBehaviour, Singleton
    {
        /// <summary>
        /// Event to be fired when map is spawned
        /// </summary>
        public OneTimeEvent<GameObject> OnMapSpawned = new OneTimeEvent<GameObject>();

        [SerializeField]
        private MapCollection maps;

        [SerializeField]
        private string resourcesPath = "Maps/";
        /// <summary>
        /// -1 means no map chosen yet; any other value indexes maps.AllMaps.
        /// </summary>
        [SyncVar(hook = "ClientSetMap")]
        private int spawnedMap = -1;
        private GameObject spawnedMapGameObject;

        public void ServerSetMap(string id)
        {
            // FindIndex gives -1 for an unknown name, which the Assert then reports.
            int mapIndex = maps.AllMaps.FindIndex(map => map.name == id);
            Assert(mapIndex >= 0, "Requested map '%' is not in MapCollection.AllMaps", id);
            SetMap(mapIndex);
        }

        private void ClientSetMap(int mapID)
        {
            // With a hook set, the SyncVar is not assigned for us, so the hook stores the value
            // itself.
            this.spawnedMap = mapID;
            Assert(this.spawnedMap >= 0);
            this.SetMap(this.spawnedMap);
        }

        private void SetMap(int i)
        {
            // A second call, such as from both the hook and OnStartClient, stops here without
            // spawning again.
            if (spawnedMapGameObject)
            {
                LogWarning("Tried to spawn two maps for some reason.");
                return;
            }

            if (spawnedMap >= 0)
            {
                Assert(NetworkClient.active, "SetMap() called on server after map was already spawned.");
            }
            this.spawnedMap = i;

            // The path is resourcesPath followed by the map's asset name, so with the default it
            // reads "Maps/" plus that name.
            var mapPrefab = Resources.Load(resourcesPath + maps.AllMaps[spawnedMap].name) as GameObject;
            this.spawnedMapGameObject = Instantiate(mapPrefab);

            // Fire map spawned event
            OnMapSpawned.Fire(this.spawnedMapGameObject);
        }

        protected override void Awake()
        {
            base.Awake();
            Singletons.Register(this);
        }

        public override void OnStartClient()
        {
            base.OnStartClient();
            if(spawnedMap != -1)
            {
                SetMap(spawnedMap);
            }
        }

        private void OnDestroy()
        {
            if (!App.Closing)
            {
                Singletons.Remove<MapSelector>();
            }
        }
    }
}
