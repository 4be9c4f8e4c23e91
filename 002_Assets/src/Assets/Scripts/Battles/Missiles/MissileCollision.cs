using System;
using System.Collections.Generic;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Entities.Bootstrapping;
using Assets.Scripts.Battles.Entities.Bootstrapping.Data;
using Assets.Scripts.Battles.Towers.Missiles;
using Assets.Scripts.Utilities;
using Assets.Scripts.Utilities.ScriptableValues;
using RalneVia;
using RalneVia.Utils;
using UnityEngine;
using UnityEngine.Serialization;

namespace Assets.Scripts.Battles.Missiles
{
    /// <summary>
    /// The MissileCollision handles all collisions, and properly customizing collision response with
    /// MissileColliosnResponse behaviours. Handler for all HitScanMissileReactors
    /// Settings MissileCollision to trigger will make no collision reactions will be run. \
    /// 
    /// Reactions do not care about being in a collider -- i.e. if you want something to move forwards,
    /// check the `enabled` flag first.
    /// </summary>
    public partial class MissileCollision : DJBehaviour, IBootstrappable
    {
        //For the circle cast, we need a buffer to hold the hits.
        public const int NON_ALLOC_SIZE = 15;

        //The layermask to collide with.
        [SerializeField] private ScriptableLayerMask layerMask;

        //World mask.
        [SerializeField] private LayerMask worldLayerMask = new LayerMask();

        //This mask is combined with the layerMask mask for custom purposes.
        [SerializeField, FormerlySerializedAs("hitMask")] private LayerMask additionalLayers;

        //The bootstrap data.
        [SerializeField] private BootstrapId trailId;

        //This forms the radius to use for the circlecast.
        [SerializeField] private float radius = 0.2f;

        //Reactions to things.
        [SerializeField] private MissileReaction[] reactors;

        //End reactions (triggers after reactions)
        [SerializeField] private MissileReaction[] endReactors;

        //Should we do the tiny land check?
        [SerializeField] private bool doTinyLandChecks = true;

        //Non-alloc storage.
        private readonly RaycastHit2D[] nonAllocHits = new RaycastHit2D[NON_ALLOC_SIZE];
        /// <summary>
        /// Only the hit count of this world linecast is used, so a small buffer is enough.
        /// </summary>
        private readonly RaycastHit2D[] nonAllocWorldHits = new RaycastHit2D[5];

        //Fired when we reset, for reactions that store state.
        public event Action OnReset;

        //Missiles can be destroyed natially as part of reactions, so afterwards we just need to check
        //`this` to make sure we did not explode.
        [SerializeField] private EmptyEvent onExplode;

        //We do this so this can do non-alloc.
        [ComponentRef] private LocalPhysicsStep physics;

        //The trail.
        private TrailRenderer trail;

        //Where we were last step; the circle cast runs from here.
        private Vector2 previousPosition;

        //The tower that fired us; never collide with it.
        public GameObject ParentTower { get; set; }

        /// <summary>
        /// All hit raycasts during this sample regiestered by the circle circle cast. Only valid after
        /// a physics step, and cleared when a new simulation is prepared for. Changing this will not
        /// change what reports are sent back to reactions.
        /// </summary>
        public List<RaycastHit2D> HitsThisSample { get; private set; }

        /// <summary>
        /// Sweeps a circle from last step's position to the current one, so a fast missile cannot
        /// pass through a thin collider between steps.
        /// </summary>
        private void OnPhysicsStep(float dt)
        {
            //Not at all when disabled.
            if (!enabled)
            {
                return;
            }

            //Get the distance travelled since last comparison.
            Vector2 castDirection = (Vector2) transform.position - previousPosition;

            int hits = Physics2D.CircleCastNonAlloc(
                previousPosition,
                radius,
                castDirection,
                nonAllocHits,
                castDirection.magnitude,
                layerMask: layerMask.Value | additionalLayers);

            //Clamp the hits at the max.
            int finalHitCount = Mathf.Min(hits, nonAllocHits.Length);

            //Clear of the hits.
            HitsThisSample.Clear();

            // Hits past NON_ALLOC_SIZE (15) in one step are dropped.
            for (int i = 0; i < finalHitCount; i++)
            {
                //Break if we explode during an attack.
                if (!enabled)
                {
                    // A reaction may disable or destroy the missile, so the remaining hits are not
                    // reported.
                    break;
                }

                RaycastHit2D hit = nonAllocHits[i];

                //Don't collide with ourselves or tower.
                if (hit.collider.gameObject == ParentTower ||
                    hit.collider.gameObject == gameObject)
                {
                    // The firing tower and the missile's own colliders are skipped before any
                    // reaction or land check.
                    continue;
                }

                //Optimization, only do with "land" objects, like walls.
                if (doTinyLandChecks && 1 << hit.collider.gameObject.layer == worldLayerMask)
                {
                    //We can Linecas on the worldLayer
                    //so far we need a layer for it of course, everything else is non-walkable
                    int worldHits = Physics2D.LinecastNonAlloc(previousPosition,
                        transform.position, nonAllocWorldHits, worldLayerMask);

                    //Skips the miss
                    if (worldHits == 0)
                    {
                        // A world-layer hit counts only if a thin line from the previous to the
                        // current position also hits the world. The match needs worldLayerMask to
                        // be exactly that single layer.
                        continue;
                    }
                }

                //Track the hit.
                HitsThisSample.Add(hit);

                //Fire each reaction.
                foreach (MissileReaction reaction in reactors)
                {
                    //Just in case...
                    if (reaction == null)
                    {
                        LogError("%.MissileCollision has a null object in it's `reactors` field! Fix it!", gameObject.name);
                        continue;
                    }
                    
                    // Reactions run in array order for each hit. HitsThisSample already contains
                    // this hit when they run.
                    reaction.TryReact(hit);
                }
            }

            //End hits.
            foreach (MissileReaction reaction in endReactors)
            {
                //Just in case...
                if (reaction == null)
                {
                    LogError("%.MissileCollision has a null object in it's `endReactors` field! Fix it!", gameObject.name);
                    continue;
                }
                
                // End reactors run once per step after all hits, even when nothing was hit or the
                // loop broke early.
                reaction.EndHits();
            }

            //Set the old position to this position.
            previousPosition = transform.position;
        }

        /// <summary>
        /// Prepares HitsThisSample for a simulation.
        /// </summary>
        public void PrepareForSimulation()
        {
            // Called before a simulated step so hits from an earlier sample don't leak into it.
            HitsThisSample.Clear();
        }

        /// <summary>
        /// Resets this missile collision and its trail, then notifies listeners.
        /// </summary>
        public void Reset()
        {
            // Without this, the next cast would sweep from where the missile was before it was
            // reused or moved.
            previousPosition = transform.position;
            if (trail != null)
            {
                trail.Clear();
            }

            // Reactions that keep per-flight state subscribe here to clear it.
            OnReset.Fire();
        }

        /// <summary>
        /// Bootstraps the trail renderer.
        /// </summary>
        public void Bootstrap(Bootstrapper boot)
        {
            //Grab all the trail render for cleanup.
            boot.Depend(trailId, obj => trail = obj.GetComponent<TrailRenderer>());
        }

        private void OnEnable()
        {
            // Steps are received only while enabled; each enable is paired with an unsubscribe in
            // OnDisable.
            physics.OnPhysicsStep += OnPhysicsStep;
        }

        private void OnDisable()
        {
            physics.OnPhysicsStep -= OnPhysicsStep;
        }

        protected override void Awake()
        {
            base.Awake();
            previousPosition = transform.position;
            // Must exist before the first physics step or PrepareForSimulation, both of which
            // clear it.
            HitsThisSample = new List<RaycastHit2D>();
        }

        /// <summary>
        /// Set again here in case the position changed between Awake and the first frame.
        /// </summary>
        private void Start()
        {
            //Set the initial position.
            previousPosition = transform.position;
        }

        private void OnDestroy()
        {
            // Skips explosion effects and trail handling while the application shuts down.
            if (App.Closing)
            {
                return;
            }

            // Fires on every destruction outside shutdown, not only when a reaction destroys the
            // missile.
            onExplode.Invoke();

            //Keep the trail exploding.
            if (trail != null)
            {
                // The trail is unparented so it outlives the missile; autodestruct removes it once
                // it fades.
                trail.gameObject.transform.SetParent(null, true);
                trail.autodestruct = true;
            }
        }

        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.magenta;
            Gizmos.DrawWireSphere(transform.position, radius);
        }
    }
}
