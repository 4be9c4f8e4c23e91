/*
 * Forces the global Time.timeScale to the inspector value, 0.01 to 1, every frame.
 */
using UnityEngine;
using RalneVia;

namespace Assets.Scripts.Utilities
{
    public class TimeScaleSetter : DJBehaviour
    {
        [SerializeField, Range(.01f, 1f)] private float timescale = 1f;

        private void Update()
        {
            Time.timeScale = timescale;
        }
    }
}
