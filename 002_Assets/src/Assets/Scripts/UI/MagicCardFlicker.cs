/*
 * Makes a UI Shadow's alpha flicker. Each frame it advances along a line of Perlin noise at the
 * given speed and maps the 0–1 noise value into the min–max alpha range.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Utilities.Extensions;
using RalneVia;

namespace Assets.Scripts.UI
{
	public class ShadowFlicker : DJBehaviour
    {
        [SerializeField] private Shadow shadow;
        [SerializeField] private float speed;
        [SerializeField] private float min, max;

        private float time;

        void Start()
        {
            // Starting at a random offset gives each instance its own noise sequence.
            time = Random.Range(0, 9999);
        }

        void Update()
        {
            time += Time.deltaTime * speed;

            var perlin = Mathf.PerlinNoise(time, 0);

            var final = perlin.Map(0, 1, min, max);
            var temp = shadow.effectColor;

            temp.a = final;
            shadow.effectColor = temp;
        }
    }
}
