/*
 * On a real, non-simulated hit, destroys the struck object through its DestructionHandler with
 * doReactions false, which runs its interrupted-case reactions.
 */
using UnityEngine;

namespace Assets.Scripts.Battles.Towers.Missiles
{
	public class DestroyOtherReaction : CollisionReaction
	{
		protected override void React(RaycastHit2D hit, bool simulating)
		{
			if (simulating)
			{
				return;
			}
			
			var handler = hit.collider.gameObject.GetComponent<DestructionHandler>();
			if (handler)
			{
				handler.MissileDestroy(hit, false);
			}
		}
	}
}
