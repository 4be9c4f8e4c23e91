/*
 * Each frame after updates, turns the projectile's visual to face its Movement direction, either
 * the Spine object or the plain sprite, and only while a network client is active.
 */
using Assets.Scripts.Battles.Entities;
using RalneVia;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Missiles
{
    /// <summary>
    /// Rotates a projectile depending on move direction.
    /// </summary>
    public class ProjectileRotation : DJBehaviour
    {
        [ComponentRef] private SpriteWrapper sprite;
        [ComponentRef] private Movement movement;

        [SerializeField] private bool rotateSpine;

        private void LateUpdate()
        {
            //Only rotate on clients.
            if (!NetworkClient.active)
            {
                return;
            }

            //Just gen angle.
            float angle = Mathf.Atan2(movement.MoveDirection.y, movement.MoveDirection.x) * Mathf.Rad2Deg;
            // The angle is Atan2 of MoveDirection in degrees counterclockwise from +x; for
            // example, (0, 1) gives 90, a quarter turn about z.
            if (rotateSpine)
            {
                sprite.Spine.transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
            }
            else
            {
                sprite.Sprite.transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
            }
        }
    }
}
