/*
 * Teleports a missile through a portal it hits: IsValid gates the hit on the base check plus a
 * cooldown, React moves the missile to the exit portal and starts the cooldown, and the object's
 * local physics step counts it down. While the cooldown runs, further portal hits are rejected.
 */
using Assets.Scripts.Battles.Missiles;
using Assets.Scripts.Battles.Towers.Portal;
using RalneVia;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Towers.Missiles
{
    public partial class PortalReaction : CollisionReaction
    {
        private float portalCooldown = 0.25f;
        private float curCooldown;
        [ComponentRef]
        private MissileCollision missile;
        /// <summary>
        /// lazyGo and lazyResult cache the base.IsValid answer for the last hit object, so it
        /// reruns only when a different GameObject is hit.
        /// </summary>
        private bool lazyResult;
        private GameObject lazyGo;

        protected override bool IsValid(RaycastHit2D hit)
        {
            GameObject hitObj = hit.collider.gameObject;
            if (hitObj != lazyGo)
            {
                lazyGo = hitObj;
                lazyResult = base.IsValid(hit);
            }
            return lazyResult && curCooldown <= 0;
        }

        protected override void React(RaycastHit2D hit, bool simulating)
        {
            var portal = hit.collider.gameObject.GetComponent<Portal.Portal>();
            // A portal with no exit leaves the missile and the cooldown untouched.
            if (portal.ExitPortal != null)
            {
                curCooldown = portalCooldown;
                transform.position = portal.ExitPortal.transform.position;
                missile.Reset();
                portal.OnTeleport.Invoke(gameObject);
            }
        }

        private void OnPhysicsStep(float dt)
        {
            // With portalCooldown 0.25 and a step of 0.02, 13 steps bring it to -0.01, and hits
            // pass again.
            if (curCooldown >= 0)
            {
                curCooldown -= dt;
            }
        }

        public override void Start()
        {
            // Starting below zero lets the first portal hit through.
            curCooldown = -1;
        }

        private void OnEnable()
        {
            GetComponent<Assets.Scripts.Battles.Entities.LocalPhysicsStep>().OnPhysicsStep += OnPhysicsStep;
        }

        private void OnDisable()
        {
            GetComponent<Assets.Scripts.Battles.Entities.LocalPhysicsStep>().OnPhysicsStep -= OnPhysicsStep;
        }

        private void UNetVersion()
        {
        }
    }
}
