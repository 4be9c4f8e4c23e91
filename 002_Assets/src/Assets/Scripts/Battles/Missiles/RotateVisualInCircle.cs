/*
 * Spins a bootstrapped visual about the z axis at a steady rate, driven by game time.
 */
using Assets.Scripts.Battles.Entities.Bootstrapping;
using Assets.Scripts.Battles.Entities.Bootstrapping.Data;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Battles.Missiles
{
    public class RotateVisualInCircle : DJBehaviour
    {
        [SerializeField] private BootstrapId visualId;
        [SerializeField] private float rotationSpeed = 1f;
        [ComponentRef] private Bootstrapper boot;

        private Transform visualTransform;

        protected override void Awake()
        {
            base.Awake();
            // The transform arrives through the bootstrapper callback, and Update does nothing
            // until then.
            boot.Depend(visualId, obj => visualTransform = obj.transform);
        }

        private void Update()
        {
            if (visualTransform)
            {
                float time = Time.time * rotationSpeed;
                // Up as (sin t, cos t) is +y at t = 0 and +x at t = π/2, so a positive speed turns
                // the visual clockwise.
                visualTransform.up = new Vector2(Mathf.Sin(time), Mathf.Cos(time));
            }
        }
    }
}
