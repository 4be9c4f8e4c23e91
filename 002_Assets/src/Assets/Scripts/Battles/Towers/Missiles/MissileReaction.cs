/*
 * Base reaction with a validity gate: TryReact calls React only when IsValid passes or checks are
 * skipped, and tells React whether a drawer simulation is running.
 */
using Assets.Scripts.Utilities.ComponentFiltering;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Battles.Towers.Missiles
{
	public class MissileReaction : MissileComponent
	{
		[SerializeField] private bool skipValidityChecks;

		protected virtual void React(RaycastHit2D hit, bool simulating) { }

		public virtual void EndHits() { }

		protected virtual bool IsValid(RaycastHit2D hit) { return true; }

		public void TryReact(RaycastHit2D hit)
		{
			if (skipValidityChecks || IsValid(hit))
			{
				React(hit, Drawer != null && Drawer.Simulating);
			}
		}
	}
}
