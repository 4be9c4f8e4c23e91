/*
 * Applies a set of nested missile reactions to everything within a radius of the missile when it
 * reacts. The radius comes from a stat once it resolves, and hits are collected into a reused
 * buffer.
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
	public class AoeReaction : MissileReaction
	{
		[SerializeField]
		private Stat radiusStat;
		[SerializeField]
		private MissileReaction[] reactions;
		[SerializeField]
		private ScriptableLayerMask hitMask;
		[ComponentRef]
		private StatLoader stats;

		private StatValue radius;

		protected override void React(RaycastHit2D newHit, bool simulating)
		{
			Assert(radius != null);

			// A zero-distance circle cast finds overlaps only; results past AllocSize (25) are
			// dropped.
			var size = Physics2D.CircleCastNonAlloc(transform.position, radius.Value, Vector2.right, collisions, 0, hitMask.Value);
			for(int i = 0; i < size; ++i)
			{
				var hit = collisions[i];
				foreach(var reaction in reactions)
				{
					reaction.TryReact(hit);
				}
			}
		}

		public const int AllocSize = 25;
		RaycastHit2D[] collisions = new RaycastHit2D[AllocSize];

		public override void Start()
		{
			base.Start();

			stats.Depend(radiusStat, (s) => 
			{
				radius = s;
			});
		}
	}
}
