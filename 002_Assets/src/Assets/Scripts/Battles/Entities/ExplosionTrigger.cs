/*
 * Spawns the explosion prefab at this object's position when its Health reports death, scaled
 * uniformly by size. The triggered flag limits it to one explosion per component, even if
 * TriggerExplosion is also called directly.
 */
namespace Assets.Scripts.Battles.Entities
{
    using UnityEngine;
    using Healths;
    using RalneVia;

    public partial class ExplosionTrigger : DJBehaviour
    {
#pragma warning disable 0649
        [SerializeField] private float size;
        [SerializeField] private GameObject explosion;
        [RalneVia.ComponentRef] private Health health;
#pragma warning restore 0649

        bool triggered;

        protected override void Awake()
        {
            base.Awake();

            health.OnDeathEvt += TriggerExplosion;
        }

        public void TriggerExplosion()
        {
            if (triggered)
            {
                return;
            }

            triggered = true;
            // The explosion is created without a parent, so it is not a child of this object.
            GameObject sharedDeathEffectInstance = GameObject.Instantiate(explosion, gameObject.transform.position, Quaternion.identity);
            // The scale is set absolutely, replacing the prefab's own scale.
            sharedDeathEffectInstance.transform.localScale = new Vector3(size, size, size);
        }

        private void OnDestroy()
        {
            health.OnDeathEvt -= TriggerExplosion;
        }
    }
}
