/*
 * Acts as a server-side kill zone. Every checkCooldown seconds it collects up to NON_ALLOC_SIZE
 * colliders on the chosen layers inside a rectangle fixed at Start from the object's position and
 * scale. Anything with a HealthProxy is killed through its origin, networked objects are destroyed
 * across the network, and any other object is destroyed locally.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Battles.Entities.Healths;
using RalneVia;
using Assets.Scripts.Utilities;
using Assets.Scripts.Utilities.ComponentFiltering;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles
{
    [UtilityTag]
    public partial class DestroyByContact : DJNetworkBehaviour
    {
        private float nextUpdateInterval = 0;

        [SerializeField]
        private float checkCooldown = 1;

        [SerializeField]
        private LayerMask collidableMasks;

        /// <summary>
        /// Overlaps beyond five in one check are not returned and are left for later checks.
        /// </summary>
        public const int NON_ALLOC_SIZE = 5;
        private readonly Collider2D[] collisionResults = new Collider2D[NON_ALLOC_SIZE];
        private Vector2 cornerA;
        private Vector2 cornerB;

        // Start is called before the first frame update
        void Start()
        {
            // Computed once, so moving the object later does not move the area. Position (10, 0)
            // with scale (4, 2) gives corners (8, -1) and (12, 1).
            cornerA.x = transform.position.x - transform.localScale.x / 2;
            cornerB.x = transform.position.x + transform.localScale.x / 2;

            cornerA.y = transform.position.y - transform.localScale.y / 2;
            cornerB.y = transform.position.y + transform.localScale.y / 2;
        }

        // Update is called once per frame
        [ServerCallback]
        void Update()
        {
            if (!NetworkServer.active)
            {
                return;
            }

            // nextUpdateInterval starts at zero, so the first check happens on the first server
            // frame.
            if (Time.time > nextUpdateInterval)
            {
                nextUpdateInterval = Time.time + checkCooldown;
                int collidersFound = Physics2D.OverlapAreaNonAlloc(cornerA, cornerB, collisionResults, collidableMasks);
                
                // Only the first collidersFound slots are fresh; later slots may still hold
                // colliders from an earlier check.
                IEnumerable<Collider2D> trimmedColliders = collisionResults.Take(collidersFound);
                
                foreach (Collider2D findResult in trimmedColliders)
                {
                    HealthProxy entity = findResult.GetComponent<HealthProxy>();
                
                    if (entity != null)
                    {
                        // The kill is applied to HealthProxy.Origin rather than to the object that
                        // was hit.
                        entity.Origin.Kill();
                    }
                    else if (findResult.GetComponent<NetworkIdentity>())
                    {
                        NetworkServer.Destroy(findResult.gameObject);
                    }
                    else
                    {
                        Destroy(findResult.gameObject);
                    }
                }  
            }
        }

        void OnDrawGizmosSelected()
        {
            Gizmos.color = new Color(1, 0, 0, 1f);
            Gizmos.DrawCube(transform.position, transform.localScale);
        }

        public override bool OnSerialize(NetworkWriter writer, bool forceAll)
        {
            bool wrote = false;
            bool baseWrote = base.OnSerialize(writer, forceAll);
            return wrote || baseWrote;
        }

        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
            base.OnDeserialize(reader, initialState);
        }
    }
}
