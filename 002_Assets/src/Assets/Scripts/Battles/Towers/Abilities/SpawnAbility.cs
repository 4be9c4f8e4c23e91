/*
 * Spawns the configured prefab at the aim position once per round when the ability fires, driven
 * by the server. The server instantiates, initialises, network-spawns and relays each object by
 * RPC. Clients then run the same initialisation, record the object and raise OnSpawn, which the
 * shooting and shield abilities listen to.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Networking;
using System.Collections.Generic;
using RalneVia;
using RalneVia.Utils;
using Assets.Scripts.Battles.BattleData;
using Assets.Scripts.Battles.Effects;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Utilities;
using Assets.Scripts.Utilities.ComponentFiltering;

namespace Assets.Scripts.Battles.Towers.Abilities
{
    [EntityTag]
    public partial class SpawnAbility : RalneVia.DJNetworkBehaviour
    {
        [ComponentRef] StatLoader stats;
        [ComponentRef] Teams.TeamProxy team;
        [ComponentRef] Aimer aimer;
        /// <summary>
        /// There is one spawn per entry, and each value is the wait before that spawn.
        /// </summary>
        [SerializeField] float[] roundDelayArray = new float[1];
        [SerializeField] float screenShakeIntensity;
        ScreenShake screenShake;
        [SerializeField] GameObject prefabToSpawn;
        public GameObjectEvent OnSpawn = new GameObjectEvent();

        public List<GameObject> SpawnedObjects { get; private set; }

        public GameObject PrefabToSpawn { get { return prefabToSpawn; } }

        public void OnAbilityActivate()
        {
            if (NetworkServer.active)
            {
                StartCoroutine(StartAbility());
            }
        }

        /// <summary>
        /// Delays count from the previous spawn, so [0, 0.2, 0.2] spawns at 0, 0.2 and 0.4 seconds.
        /// A zero delay skips the wait and spawns in the same frame.
        /// </summary>
        IEnumerator StartAbility()
        {
            foreach (float delay in roundDelayArray)
            {
                if (!Mathf.Approximately(delay, 0))
                {
                    yield return new WaitForSeconds(delay);
                }
                Spawn();
            }
        }
        
        public GameObject Spawn()
        {
            // InitObject runs before NetworkServer.Spawn, so the server copy has its stats and
            // team before it is network-spawned.
            GameObject obj = GameObject.Instantiate(prefabToSpawn, aimer.Position, Quaternion.identity);
            InitObject(obj);
            NetworkServer.Spawn(obj);
            RpcOnSpawn(obj);
            SpawnedObjects.Add(obj);
            OnSpawn.Invoke(obj);
            return obj;
        }

        [ClientRpc]
        void RpcOnSpawn(GameObject spawn)
        {
            InitObject(spawn);
            SpawnedObjects.Add(spawn);
            OnSpawn.Invoke(spawn);

            // Shakes only if Awake found a ScreenShake singleton.
            if(screenShake != null)
            {
                screenShake.Shake(screenShakeIntensity);
            }
        }

        public void InitObject(GameObject obj)
        {
            // The new object takes this tower's stats and team.
            obj.GetComponent<StatLoader>().Copy(stats);
            obj.GetComponent<Teams.Team>().TeamIdentifier = team.Origin.TeamIdentifier;
        }

        protected override void Awake()
        {
            base.Awake();
            screenShake = Singletons.TryGet<ScreenShake>();
            SpawnedObjects = new List<GameObject>();
        }
    }
}
