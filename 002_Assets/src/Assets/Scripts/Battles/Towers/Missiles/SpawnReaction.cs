/*
 * On a non-simulated hit, decides from SpawnOptions whether this process spawns, then instantiates
 * toSpawn at the hit point pushed out along the normal and sets its scale, rotation and team. A
 * server-spawned clone is also network-spawned and announced to clients, and a missile clone gets
 * this object's stats through InitAsMissile. OnSpawn subscribers receive the clone, the reaction
 * disables itself, and an optional timer later destroys the clone with the call that matches how
 * it was spawned.
 */
using System;
using Assets.Scripts.Battles.BattleData;
using Assets.Scripts.Battles.Maps;
using Assets.Scripts.Battles.Stats;
using Assets.Scripts.Battles.Missiles;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.Utilities;
using Assets.Scripts.Utilities.Extensions;
using RalneVia;
using RalneVia.Utils;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Towers.Missiles
{
    /// <summary>
    /// On react, spawn an object and set it's rotation to the normal of the hit.
    /// </summary>
    public partial class SpawnReaction : MissileReaction
    {
        [SerializeField]
        private SpawnOptions options;
        [SerializeField]
        private GameObject toSpawn;
        [SerializeField]
        private float normalOffset;
        [SerializeField]
        private float scale = 1;
        [SerializeField]
        private bool initAsMissile;
        [SerializeField]
        private bool raiseOnTerrainChanged;
        [SerializeField]
        private Stat optionalScaleStat;
        [SerializeField]
        private float scaleMultiplierIfStat = 1;
        [SerializeField]
        private bool rotateToNormal;
        [SerializeField]
        private bool spawnWithSpinesRotation;

        [SerializeField]
        [Tooltip("Will destroy the spawned object after a duration specified by `destroyTime` or `destroyTimeStat`. `destroyTimeStat` takes priority.")]
        private bool doDestroyAfterTime;
        [SerializeField]
        [Tooltip("Time to destroy the object after. Make sure `doDestroyAfterTime` is checked. If `destroyTimeStat` is not null, that will take priority.")]
        private float destroyTime;
        [Tooltip("Time to destroy the object after. Make sure `doDestroyAfterTime` is checked. `destroyTimeStat` will take priority over `destroyTime`.")]
        [SerializeField]
        private Stat destroyTimeStat;

        [ComponentRef]
        private StatLoader stats;
        [ComponentRef]
        private Team team;

        public event Action<GameObject> OnSpawn;

        /// <summary>
        /// On the server this also sends RpcInitAsMissile so clients run the same stat copy; a
        /// process without an active server only does the copy.
        /// </summary>
        private void InitAsMissile(GameObject go)
        {
            if (NetworkServer.active)
            {
                RpcInitAsMissile(go);
            }
            go.GetComponent<StatLoader>().Copy(stats);
        }

        [ClientRpc]
        private void RpcInitAsMissile(GameObject go)
        {
            InitAsMissile(go);
        }

        /// <summary>
        /// Lets client-side OnSpawn subscribers see a clone the server spawned over the network.
        /// </summary>
        [ClientRpc]
        private void RpcOnSpawn(GameObject go)
        {
            OnSpawn.Fire(go);
        }

        protected override void React(RaycastHit2D hit, bool simulating)
        {
            if (simulating)
            {
                return;
            }

            // OnlyServer and ServerSpawn need an active server, and OnlyClient needs an active
            // client; Both passes all three checks.
            if (options == SpawnOptions.OnlyServer && !NetworkServer.active)
            {
                return;
            }

            if (options == SpawnOptions.OnlyClient && !NetworkClient.active)
            {
                return;
            }

            if (options == SpawnOptions.ServerSpawn && !NetworkServer.active)
            {
                return;
            }

            // A missing prefab is reported in the editor only, and the reaction turns itself off.
            if (toSpawn == null)
            {
                if (Application.isEditor)
                {
                    LogError("SpawnReaction on % had a null thing to spawn!", gameObject.GetHierarchyPath());
                }
                enabled = false;
                return;
            }

            GameObject clone = Instantiate(toSpawn, hit.point + hit.normal * normalOffset, Quaternion.identity);

            //Set scale
            var localScale = scale;
            // A scale stat replaces the fixed scale and is multiplied by scaleMultiplierIfStat: a
            // stat of 2 with a multiplier of 1.5 gives a uniform scale of 3.
            if (optionalScaleStat != null)
            {
                localScale = stats.Get(optionalScaleStat).Value;
                localScale *= scaleMultiplierIfStat;
            }
            clone.transform.localScale = new Vector3(localScale, localScale, localScale);

            if (raiseOnTerrainChanged)
            {
                Singletons.Depend<TerrainManager>(t =>
                {
                    t.RaiseOnTerrainChanged(clone.transform.position, localScale);
                });
            }

            //Spawn the object with the Spine rotation of the the parent.
            if (spawnWithSpinesRotation)
            {
                // Only the first SkeletonAnimation found under this object is used; without one
                // the clone keeps the identity rotation.
                var skeletonTransform = gameObject.GetComponentInChildren<SkeletonAnimation>();
                if (skeletonTransform != null)
                {
                    clone.transform.rotation = skeletonTransform.transform.rotation;
                }
            }

            // The clone must have a Team component.
            if (initAsMissile)
            {
                clone.GetComponent<Team>().TeamIdentifier = team.TeamIdentifier;
            }

            // This runs after the Spine copy, so when both flags are set the normal rotation wins.
            // It aims from this object's position toward a point one unit along the hit normal.
            if (rotateToNormal)
            {
                clone.transform.rotation = transform.position.GetRotationTo(((Vector2) transform.position + hit.normal));
            }

            if (options == SpawnOptions.ServerSpawn)
            {
                // Spawning on the network first gives the clone a network identity the RPC can
                // reference; the local OnSpawn call below covers the server.
                NetworkServer.Spawn(clone);
                RpcOnSpawn(clone);
            }

            if (initAsMissile)
            {
                InitAsMissile(clone);
            }

            OnSpawn.Fire(clone);

            enabled = false;

            if (doDestroyAfterTime)
            {
                float destroyTimeFromStat = 0;
                // Without a stat the fixed destroyTime is used, and a value near zero only logs a
                // warning before destruction is scheduled anyway.
                if (destroyTimeStat == null)
                {
                    if (Mathf.Approximately(destroyTime, 0))
                    {
                        LogWarning("doDestroyAfterTime was checked, but destroyTime is 0 and a stat was not specified. This will " +
                                   "destroy the spawned object immediately.");
                    }
                    destroyTimeFromStat = destroyTime;
                }
                else
                {
                    destroyTimeFromStat = this.stats.Get(destroyTimeStat).Value;
                }

                Singletons.Get<TimerUtility>().SetTimer(destroyTimeFromStat, () =>
                {
                    // Network-spawned clones go through NetworkServer.Destroy so clients drop them
                    // too, while local-only clones use a plain Destroy. Any other option value
                    // throws when the timer fires.
                    switch (options)
                    {
                        case SpawnOptions.ServerSpawn:
                            NetworkServer.Destroy(clone);
                            break;
                        case SpawnOptions.OnlyServer:
                        case SpawnOptions.OnlyClient:
                        case SpawnOptions.Both:
                            Destroy(clone);
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                });
            }
        }

        private void UNetVersion()
        {
        }
    }
}
