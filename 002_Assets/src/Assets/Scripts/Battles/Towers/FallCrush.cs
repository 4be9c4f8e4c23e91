/*
 * While the object is falling, kills whatever buildings with health sit directly below it, on the
 * server only. GroundChecker's fall events toggle doCrush, and Update casts a short ray toward the
 * ground side each frame and kills the health origin of every building it hits. When this object's
 * own health origin dies, the Awake callback passes it to Activator.Request with false.
 */
using Assets.Scripts.Battles.Entities.Healths;
using Assets.Scripts.Utilities.Activating;
using RalneVia;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Towers
{
    public class FallCrush : DJBehaviour
    {
        /// <summary>
        /// RaycastNonAlloc stores at most this many hits, so extra buildings under the ray that
        /// frame are skipped.
        /// </summary>
        public const int AllocSize = 10;

        [SerializeField]
        private LayerMask buildingMask;

        [ComponentRef]
        private GroundChecker groundChecker;

        [ComponentRef]
        private Collider2D coll;

        private RaycastHit2D[] collisions = new RaycastHit2D[AllocSize];
        private bool doCrush;

        private void Update()
        {
            if (!doCrush)
            {
                return;
            }

            if (!NetworkServer.active)
            {
                return;
            }

            // The ray points down scaled by the ground direction's integer value and is half the
            // collider's height long, so from a centred pivot it just reaches the object's leading
            // edge.
            int numFound = Physics2D.RaycastNonAlloc(transform.position, Vector2.down * (int)groundChecker.Direction, collisions, coll.bounds.size.y / 2, buildingMask);

            if (numFound == 0)
            {
                return;
            }

            for (int i = 0; i < numFound; i++)
            {
                RaycastHit2D hit = collisions[i];

                // The ray starts inside this object, so its own collider is excluded from
                // crushing.
                if (hit.transform.gameObject == gameObject)
                {
                    continue;
                }

                HealthProxy healthProxy = hit.transform.gameObject.GetComponent<HealthProxy>();

                if (healthProxy != null)
                {
                    healthProxy.Origin.Kill();
                }
            }
        }

        private void OnFallStarted()
        {
            doCrush = true;
        }

        private void OnFallEnded()
        {
            doCrush = false;
        }

        private void OnEnable()
        {
            if (!NetworkServer.active)
            {
                return;
            }

            groundChecker.OnFallStarted += OnFallStarted;
            groundChecker.OnFallEnded += OnFallEnded;
        }

        private void OnDisable()
        {
            if (!NetworkServer.active)
            {
                return;
            }

            groundChecker.OnFallStarted -= OnFallStarted;
            groundChecker.OnFallEnded -= OnFallEnded;
        }

        protected override void Awake()
        {
            base.Awake();

            GetComponent<HealthProxy>().Origin.OnDeath.Add(() => Activator.Request(this, this, false));
        }
    }
}
