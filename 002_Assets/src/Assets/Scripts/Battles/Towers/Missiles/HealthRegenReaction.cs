/*
 * On a real hit against an object that has a SyncHealFloat, registers a heal earner for the
 * duration and spawns an effect on the target. The effect is destroyed when the earner expires.
 */
using Assets.Scripts.Battles.BattleData;
using Assets.Scripts.Battles.Entities.Healths;
using Assets.Scripts.Battles.Stats;
using static Assets.Scripts.Utilities.SyncEarners;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Battles.Towers.Missiles
{
	public partial class HealthRegenReaction : CollisionReaction
	{
		[SerializeField] private Stat amountStat;
		[SerializeField] private Stat durationStat;
		[SerializeField] private GameObject effect;

		[ComponentRef] private StatLoader loader;

		private StatValue amount;
		private StatValue duration;

		protected override void React(RaycastHit2D hit, bool simulating)
		{
			if (simulating)
			{
				return;
			}
			
			var health = hit.collider.GetComponent<SyncHealFloat>();
			if (health == null)
			{
				return;
			}

			var spawnedEffect = Instantiate(effect, hit.collider.transform);
			// The rate is amount divided by duration, so an amount of 30 over a duration of 5
			// registers 6.
			var earner = health.Register(amount.Value / duration.Value);
			health.DestroyEarnerAfterTime(earner, duration.Value, () => Destroy(spawnedEffect));
		}

		public override void Start()
		{
			// Stat values are cached in Start, which MissileDrawer also calls before each
			// simulation.
			amount = loader.Get(amountStat);
			duration = loader.Get(durationStat);
		}
	}
}
