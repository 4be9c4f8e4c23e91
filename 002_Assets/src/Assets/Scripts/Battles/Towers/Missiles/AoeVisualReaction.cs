/*
 * Spawns an effect prefab at the missile's position on a real reaction, scaled by the size stat
 * and destroyed after duration seconds; simulated reactions show nothing.
 */
using Assets.Scripts.Battles.BattleData;
using Assets.Scripts.Battles.Entities.Healths;
using Assets.Scripts.Battles.Stats;
using Assets.Scripts.Utilities.ScriptableValues;
using RalneVia;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Towers.Missiles
{
	public partial class AoeVisualReaction : MissileReaction
	{
		[SerializeField]
		private Stat sizeStat;
		[ComponentRef]
		private StatLoader stats;

		StatValue visualSize;

		[SerializeField]
		private float duration = 10f;
		[SerializeField]
		private GameObject visualPrefab;
		

		protected override void React(RaycastHit2D hit, bool simulating)
		{
			if (simulating)
				return;
			// visualSize is set only when the stat resolves in Start.
			ShowVisual(transform.position, visualSize.Value);
		}

		private void ShowVisual(Vector3 position, float size)
		{
			var visual = GameObject.Instantiate(visualPrefab, position, Quaternion.identity);
			// Scales x and y only: size 3 gives (3, 3, 1).
			visual.transform.localScale = new Vector3(size, size, 1f);
			GameObject.Destroy(visual, duration);
		}

		public override void Start()
		{
			stats.Depend(sizeStat, (s) =>
			{
				visualSize = s;
			});
		}
	}
}
