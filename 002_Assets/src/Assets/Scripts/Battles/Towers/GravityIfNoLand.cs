/*
 * On each local physics step, tests a circle of the given radius at the object's position against
 * the hit mask, switching movement and gravity off while anything overlaps and back on when
 * nothing does.
 */
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Utilities.ScriptableValues;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Battles.Towers
{
    public class GravityIfNoLand : DJBehaviour
    {
        [SerializeField]
        private float radius;

        [SerializeField]
        private ScriptableLayerMask hitMask;

        [ComponentRef]
        private Movement movement;

        [ComponentRef]
        private Gravity gravity;

        [ComponentRef]
        private LocalPhysicsStep physics;

        private void OnStep(float dt)
        {
            bool didHitGround = Physics2D.OverlapCircle(transform.position, radius, hitMask.Value) != null;

            movement.enabled = !didHitGround;
            gravity.enabled = !didHitGround;

            if (didHitGround)
            {
                // Clearing the direction means the object starts from rest when movement and
                // gravity turn back on.
                movement.MoveDirection = Vector2.zero;
            }
        }

        private void OnEnable()
        {
            physics.OnPhysicsStep += OnStep;
        }

        private void OnDisable()
        {
            physics.OnPhysicsStep -= OnStep;
        }
    }
}
