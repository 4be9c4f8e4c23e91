/*
 * On collision, destroys this missile through its DestructionHandler, passing doReactions so the
 * inspector picks between the uninterrupted and interrupted reaction lists.
 */
using Assets.Scripts.Utilities.ComponentFiltering;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Battles.Towers.Missiles
{
	[UtilityTag]
	public class DestroySelfReaction : CollisionReaction
	{
		[ComponentRef] private DestructionHandler destructionHandler;

		[SerializeField] private bool doReactions = true;
		
		protected override void React(RaycastHit2D hit, bool simulating)
		{
			destructionHandler.MissileDestroy(hit, doReactions);
		}
	}
}
