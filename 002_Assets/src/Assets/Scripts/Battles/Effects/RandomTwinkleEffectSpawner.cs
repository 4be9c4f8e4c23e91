/*
 * Spawns a random number of twinkle instances once, at Awake, each parented to this object.
 */
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Battles.Effects
{
	public partial class RandomTwinkleEffectSpawner : DJBehaviour
	{
		[SerializeField]
		private GameObject	twinklePrefab;

		[SerializeField]
		private float	spawnRadius;

		[SerializeField]
		private int	minTwinkles = 10;
		[SerializeField]
		private int	maxTwinkles = 30;

		protected override void Awake()
		{
			// Integer Random.Range excludes its upper bound, so the +1 makes maxTwinkles
			// reachable. With 10 and 30 the count is 10 to 30 inclusive.
			int	twinkles = Random.Range(this.minTwinkles, this.maxTwinkles + 1); 
			for(int i = 0; i < twinkles; i++)
			{
				Vector3	spawnPoint = Random.insideUnitSphere * this.spawnRadius;
				// Flattening a sphere sample onto z = 0 keeps points within spawnRadius, but
				// denser toward the centre than a uniform disc.
				spawnPoint.z = 0f;

				Instantiate(this.twinklePrefab, spawnPoint, Quaternion.identity, this.transform);
			}
		}
	}
}
