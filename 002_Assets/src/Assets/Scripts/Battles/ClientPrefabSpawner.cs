using RalneVia;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles
{
    //To be used when you need to spawn something only on clients
    public class ClientPrefabSpawner : DJBehaviour
    {
        [SerializeField]
        private string reference;
        [SerializeField]
        private bool spawnEverywhereInDebug = true;
        
        // Awake is called when the script instance is being loaded.
        protected override void Awake()
        {
            base.Awake();

            // In debug builds, with the flag set, a server also spawns the prefab. The instance is
            // local, not networked.
            if (NetworkClient.active || (spawnEverywhereInDebug && Debug.isDebugBuild))
            {
                GameObject prefab = Resources.Load<GameObject>(reference);
                if (prefab == null)
                {
                    // A missing prefab is logged and nothing is spawned.
                    LogError("Couldn't load prefab from resources: %", reference);
                }
                else
                {
                    Instantiate(prefab);
                }
            }
        }
    }
}
