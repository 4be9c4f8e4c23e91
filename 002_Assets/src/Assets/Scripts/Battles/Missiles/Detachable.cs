using System.Collections;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Battles.Missiles
{
    /// <summary>
    /// Missile visual that can be detached from its missile.
    /// </summary>
    public class Detachable : DJBehaviour
    {
        //Stops the particle system from emitting if true.
        [SerializeField] private bool stopParticleOnDetach = true;

        //Self destructs after (destructionTime)s.
        [SerializeField] private bool destroyAfterDetach = true;

        //The time before self destruction.
        [SerializeField] private float destructionTime = 1f;

        /// <summary>
        /// Detacht this visual.
        /// </summary>
        public void Detach()
        {
            //Unparent from missile.
            gameObject.transform.SetParent(null);

            //Stop particle.
            if (stopParticleOnDetach)
            {
                // Requires a ParticleSystem on this GameObject whenever stopParticleOnDetach is
                // set.
                ParticleSystem particle = GetComponent<ParticleSystem>();

                // The emission module is a handle onto the system, so disabling it on this local
                // copy still stops emission.
                var emission = particle.emission;

                emission.enabled = false;
            }

            //Destroy
            if (destroyAfterDetach)
            {
                // The object is unparented first, so this coroutine keeps running after the
                // missile itself is destroyed.
                StartCoroutine(DetroySelf());
            }
        }

        private IEnumerator DetroySelf()
        {
            // Uses scaled game time, so a paused or slowed game delays the cleanup.
            yield return new WaitForSeconds(destructionTime);
            Destroy(gameObject);
        }
    }
}
