/*
 * Drives a structure from being dropped to being finished, on the server and on clients. Start
 * runs as a coroutine. On the server it asks EntityBuilders to deliver the object from the owner's
 * ship. It then waits until Place marks the object placed, moves it from the queued layer to the
 * building layer and, on the server, starts the build countdown, which an RPC repeats on each
 * client. Once FinishedBuilding is set it fires the built events, and each stage raises a terrain
 * change over the collider radius.
 */
using System.Collections;
using Assets.Scripts.Battles.BattleData;
using Assets.Scripts.Battles.Entities.Bootstrapping;
using Assets.Scripts.Battles.Entities.Bootstrapping.Data;
using Assets.Scripts.Battles.Maps;
using Assets.Scripts.Battles.Players;
using Assets.Scripts.Battles.Stats;
using Assets.Scripts.Battles.Towers.Builders;
using Assets.Scripts.Utilities;
using Assets.Scripts.Utilities.Activating;
using Assets.Scripts.Utilities.ComponentFiltering;
using RalneVia;
using RalneVia.Utils;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Towers
{
    [ObjectBuildingTag]
    public partial class BuildTimer : DJNetworkBehaviour, IBootstrappable
    {
        /// <summary>
        /// These actions work when they are occuring on either clinet or server
        /// </summary>
        public event System.Action<float, float> OnBuildTimeUpdate;

        /// <summary>
        /// Invoked once building ends, after OnBuiltServer or OnBuiltClient, on server and clients
        /// alike.
        /// </summary>
        public EmptyEvent onBuiltBoth;

        public OneTimeEvent OnAfterPlaced = new OneTimeEvent();
        public OneTimeEvent<float> OnBuildStart = new OneTimeEvent<float>();

        /// <summary>
        /// Only one of these two fires per instance: on a host, where server and client are both
        /// active, only OnBuiltServer fires.
        /// </summary>
        public OneTimeEvent OnBuiltClient = new OneTimeEvent();
        public OneTimeEvent OnBuiltServer = new OneTimeEvent();
        public OneTimeEvent OnBuiltBothOneTime = new OneTimeEvent();

        /// <summary>
        /// Layer names resolved with LayerMask.NameToLayer: the queued layer applies until the
        /// object is placed, and the building layer from then on.
        /// </summary>
        private const string buildingLayer       = "Building";
        private const string queuedBuildingLayer = "QueuedBuilding";

        [SerializeField]
        private Stat buildTimeStat = null;

        [SerializeField]
        private Object[] enableAfterPlacing = null;

        [SerializeField]
        private Object[] enableAfterBuilding = null;

        [SerializeField]
        private GameObject timerObjectPrefab = null;

        [ComponentRef]
        private PlayerID      player = null;
        [ComponentRef]
        private StatLoader    stats  = null;
        [ComponentRef]
        private BuildingOffset offset = null;

        [SingletonRef]
        private TerrainManager terrain = null;

        /// <summary>
        /// Set when a countdown in BuildCoroutine runs out; Start polls it each frame before firing
        /// the built events.
        /// </summary>
        [HideInInspector]
        [SyncVar]
        public bool     FinishedBuilding;

        [HideInInspector]
        [SyncVar]
        public bool     FinishedPlacing;

        /// <summary>
        /// Set by Place; as a SyncVar it also reaches clients from the server, so Start's wait ends
        /// on whichever of the RPC or the sync arrives first.
        /// </summary>
        [SyncVar]
        private bool    placed;

        /// <summary>
        /// Moves the object to its drop point and marks it placed; on the server it first sends the
        /// same call to clients through RpcPlace.
        /// </summary>
        public void Place(Vector2 position)
        {
            if(NetworkServer.active)
            {
                RpcPlace(position);
            }
            transform.position = position;
            placed = true;
        }

        [ClientRpc]
        private void RpcPlace(Vector2 position)
        {
            Place(position);
        }

        private IEnumerator Start()
        {
            if(NetworkServer.active)
            {
                var beamUp = Singletons.Get<EntityBuilders>();
                // The dropper and ship come from the owning player found through PlayerID; the
                // ship's current position is the start of the build command and this object's
                // position is its target.
                var dropper = this.player.Player.GetComponent<EntityDropper>();
                var playerShip = this.player.Player.GetComponent<PlayerShip>();
                beamUp.CreateBuildCommand(
                    dropper,
                    gameObject,
                    playerShip.Ship.transform.position,
                    transform.position
                );
            }

            if(NetworkClient.active)
            {
                // Only clients switch the collider on, and only if the object has one.
                var coll = GetComponent<Collider2D>();
                if(coll != null)
                {
                    coll.enabled = true;
                }
            }
            gameObject.layer = LayerMask.NameToLayer(queuedBuildingLayer);

            this.terrain.RaiseOnTerrainChanged(transform.position, offset.ColliderRadius);

            // Polls once per frame until Place or the SyncVar update sets placed.
            while(placed == false)
            {
                yield return null;
            }

            FinishedPlacing = true;
            Activator.SetActive(gameObject, enableAfterPlacing, true);
            gameObject.layer = LayerMask.NameToLayer(buildingLayer);

            OnAfterPlaced.Fire();

            this.terrain.RaiseOnTerrainChanged(transform.position, offset.ColliderRadius);

            // Only the server reads the build time from the stats; clients receive the value
            // through RpcBuildCoroutine when BuildCoroutine starts on the server.
            if(NetworkServer.active)
            {
                var time = stats.GetValue(this.buildTimeStat);
                StartCoroutine(BuildCoroutine(time));
            }

            while(FinishedBuilding == false)
            {
                yield return null;
            }
            // Because this is an else-if, a host fires only the server event.
            if(NetworkServer.active)
            {
                OnBuiltServer.Fire();
            }
            else if(NetworkClient.active)
            {
                OnBuiltClient.Fire();
            }
            onBuiltBoth.Invoke();
            this.OnBuiltBothOneTime.Fire();

            this.terrain.RaiseOnTerrainChanged(transform.position, offset.ColliderRadius);
        }

        private IEnumerator BuildCoroutine(float time)
        {
            if(NetworkServer.active)
            {
                RpcBuildCoroutine(time);
            }

            OnBuildStart.Fire(time);

            this.terrain.RaiseOnTerrainChanged(transform.position, offset.ColliderRadius);

            // Counts down by frame time and reports the remaining seconds with a constant 1 as the
            // second argument; the last report can be below zero, e.g. 0.01 left with a 0.016
            // frame reports -0.006.
            while(time > 0)
            {
                time -= Time.deltaTime;
                OnBuildTimeUpdate.Fire(time, 1);
                yield return null;
            }

            // On a client the synced value from the server can set this first, ending Start's wait
            // before the local countdown does.
            FinishedBuilding = true;
            Activator.SetActive(gameObject, enableAfterBuilding, true);

            this.terrain.RaiseOnTerrainChanged(transform.position, offset.ColliderRadius);
        }

        [ClientRpc]
        private void RpcBuildCoroutine(float time)
        {
            StartCoroutine(BuildCoroutine(time));
        }

        public void Bootstrap(Bootstrapper boot)
        {
            // Client side only: the timer visual is parented to this object and keeps the local
            // transform from its prefab.
            if(timerObjectPrefab && NetworkClient.active)
            {
                var prefab = Instantiate(timerObjectPrefab, transform, false);
            }
        }
    }
}
