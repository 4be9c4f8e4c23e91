/*
 * Spawns the configured death effect as a separate object at this object's position, local scale
 * and local rotation, so it is not removed along with the exit portal.
 */
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Battles.Towers.Portal
{
    public partial class ExitPortalDeathEffect : DJBehaviour
    {
        [SerializeField]
        private GameObject portalDeathEffect;

        public void TriggerDeathEffect()
        {
            var deathEffect = Instantiate(portalDeathEffect);
            deathEffect.transform.position = gameObject.transform.position;
            deathEffect.transform.localScale = gameObject.transform.localScale;
            deathEffect.transform.localRotation = gameObject.transform.localRotation;
        }
    }
}
