/*
 * Decides whether an object rests on ground by casting a fan-shaped polygon collider, spawned as a
 * child during bootstrapping, against the ground mask. CheckForGround raises OnFallStarted when
 * nothing touches the fan, OnFallEnded on landing, and OnRotationUpdate with the averaged contact
 * point. It runs before every movement step while falling and, while grounded, only when
 * TerrainManager reports a change near enough to matter. Nothing is checked before the match
 * starts, and grounded objects lose their vertical motion.
 */
using System;
using System.Linq;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Entities.Bootstrapping;
using Assets.Scripts.Battles.Entities.Bootstrapping.Data;
using Assets.Scripts.Battles.Maps;
using Assets.Scripts.Utilities.ComponentFiltering;
using Assets.Scripts.Utilities.ScriptableValues;
using RalneVia;
using RalneVia.Utils;
using UnityEngine;

namespace Assets.Scripts.Battles.Towers
{
    [MotionTag]
    public partial class GroundChecker : DJBehaviour, IBootstrappable
    {
        /// <summary>
        /// Cast buffer capacity; contacts beyond ten are left out of the average.
        /// </summary>
        public const int NonAllocSize = 10;

        [SerializeField]
        private LayerMask groundMask;

        [SerializeField]
        private GroundDirection direction = GroundDirection.Down;

        [SerializeField]
        private float colliderRadius;

        [SerializeField, Range(3, 15)]
        private int colliderPointCount = 6;

        [Range(0, 360), SerializeField]
        private float colliderAngle = 90;

        [SerializeField]
        private BootstrapId groundColliderId;

        [SerializeField]
        private GameObject groundColliderPrefab;
        private GameObject colliderGameObject;
        private Vector2 rotationCache;

        private RaycastHit2D[] collisions = new RaycastHit2D[NonAllocSize];

        [ComponentRef]
        private Movement movement;

        [SingletonRef]
        private GameLifeCycle lifeCycle;

        private PolygonCollider2D groundCollider;
        private TerrainManager manager;

        /// <summary>
        /// Set on match start; until then CheckForGround returns early and no fall events fire.
        /// </summary>
        private bool matchStarted;
        private bool falling;

        private ContactFilter2D filter;

        public event Action OnFallStarted;
        public event Action OnFallEnded;
        public event Action<Vector2> OnRotationUpdate;

        public GroundDirection Direction
        {
            get { return direction; }
        }

        public float ColliderRadius
        {
            get { return colliderRadius; }
        }

        public Vector2 ColliderRadiusVector
        {
            get { return Vector2.up * ColliderRadius; }
        }

        public float ColliderAngle
        {
            get { return colliderAngle; }
        }

        private float RadianColliderAngle
        {
            get { return (colliderAngle * Mathf.PI) / 180f; }
        }

        [ContextMenu("Regenerate collider")]
        private void GenerateCollider()
        {
            var newPoints = new Vector2[colliderPointCount];

            // Point 0 is the fan's apex at the pivot; the other points lie on an arc of
            // colliderRadius, spanning colliderAngle and centred straight down (1.5π) or straight
            // up (π/2).
            newPoints[0] = Vector2.zero;

            float startingAngle = direction == GroundDirection.Down ? Mathf.PI * 1.5f : Mathf.PI / 2;
            float firstPointRotation = startingAngle - RadianColliderAngle / 2;
            // Count minus one arc points leave count minus two gaps: 6 points over 90 degrees give
            // 22.5-degree steps from 225 to 315 degrees.
            float pointRotation = RadianColliderAngle / (colliderPointCount - 2);

            for (int i = 1; i < colliderPointCount; i++)
            {
                float x = Mathf.Cos(firstPointRotation + pointRotation * (i - 1)) * colliderRadius;
                float y = Mathf.Sin(firstPointRotation + pointRotation * (i - 1)) * colliderRadius;

                newPoints[i] = new Vector2(x, y);
            }

            groundCollider.SetPath(0, newPoints);
        }

        private void TerrainChanged(Vector2 position, float radius)
        {
            if (falling)
            {
                return;
            }

            float sqrDistance = position.SqrDistance(transform.position);

            // A change farther away than its radius plus colliderRadius cannot reach the fan;
            // radius 2, colliderRadius 1 and distance 3.5 give 12.25 against 9, so it is ignored.
            if (sqrDistance > (radius + colliderRadius).Sqr())
            {
                return;
            }

            CheckForGround();
        }

        private void CheckForGround()
        {
            if (!matchStarted)
            {
                return;
            }

            Vector3 pointPosition = transform.position;

            int numFound = groundCollider.Cast(Vector2.zero, filter, collisions);
            Vector2 totalRot = Vector2.zero;

            for (int i = 0; i < numFound; i++)
            {
                RaycastHit2D hit = collisions[i];

                // Offsets from the pivot to each contact are summed, then averaged below into the
                // mean direction toward the ground.
                Vector2 rotation = hit.point - (Vector2)pointPosition;

                totalRot += rotation;
            }

            if (numFound == 0)
            {
                if (!falling)
                {
                    OnFallStarted.Fire();
                }

                falling = true;

                return;
            }

            totalRot /= numFound;

            // Listeners hear only about changes, and they get a world point rather than the
            // offset.
            if (!rotationCache.FastCompare(totalRot))
            {
                rotationCache = totalRot;
                OnRotationUpdate.Fire((Vector2)transform.position + totalRot);
            }

            if (falling)
            {
                OnFallEnded.Fire();
                // After landing, a terrain change is raised around this object so nearby checkers
                // recheck their ground; falling is cleared only after this call.
                manager.RaiseOnTerrainChanged(transform.position, colliderRadius);
            }

            falling = false;
        }

        public void OnBeforeTranslate(Vector2 moveDirection)
        {
            if (!falling)
            {
                // On ground the vertical component is dropped; while falling, the ground is
                // rechecked before the move is applied.
                moveDirection.y = 0;
            }
            else
            {
                CheckForGround();
            }

            movement.MoveDirection = moveDirection;
        }

        private void Start()
        {
            filter = new ContactFilter2D();
            filter.SetLayerMask(groundMask);

            lifeCycle.OnMatchStart.Event += () => matchStarted = true;

            // Initial orientation: the point one unit from the pivot toward the ground side.
            OnRotationUpdate.Fire((Vector2)(transform.position + Vector3.down * (int)Direction));
        }

        private void OnEnable()
        {
            movement.OnBeforeTranslate += OnBeforeTranslate;

            // manager is assigned inside the Depend callback, and OnDisable uses it to
            // unsubscribe.
            Singletons.Depend<TerrainManager>(t =>
            {
                manager = t;

                manager.OnTerrainChanged += TerrainChanged;
            });
        }

        private void OnDisable()
        {
            movement.OnBeforeTranslate -= OnBeforeTranslate;

            manager.OnTerrainChanged -= TerrainChanged;
        }

        public void Bootstrap(Bootstrapper boot)
        {
            // Must run before any ground check, since CheckForGround casts the collider built
            // here; the child is registered under groundColliderId.
            colliderGameObject = Instantiate(groundColliderPrefab, transform, false);

            groundCollider = colliderGameObject.GetComponent<PolygonCollider2D>();
            GenerateCollider();

            boot.Register(groundColliderId, colliderGameObject);
        }

        private void OnDrawGizmosSelected()
        {
            GenerateCollider();
        }
    }
}
