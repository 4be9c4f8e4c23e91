/*
 * Decides which hits a missile reaction accepts, by team and by entity tags. A hit passes the team
 * check when the filter is All or the collider has no TeamProxy. Otherwise Friendly needs the same
 * team identifier and Enemy a different one. The hit then needs EntityTags holding at least one
 * inclusion tag and no exclusion tag.
 */
using Assets.Scripts.Battles.Entities.Healths;
using Assets.Scripts.Battles.Entities.Tagging;
using Assets.Scripts.Battles.Missiles;
using RalneVia;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Towers.Missiles
{
	public partial class CollisionReaction : MissileReaction
	{
		[SerializeField]
		private TeamFilter teamFilter;
		[SerializeField]
		private Tag[] inclusionTags;
		[SerializeField]
		private Tag[] exclusionTags;
		[ComponentRef]
		protected Teams.TeamProxy team;
		
		bool _lazyResult = false;
		GameObject _lazyGo;

		protected override bool IsValid(RaycastHit2D hit)
		{
			if (hit.collider == null)
				return false;
			var gameObj = hit.collider.gameObject;
			// Repeat checks of the most recent object return its stored result without re-reading
			// team or tags.
			if (gameObj == _lazyGo)
				return _lazyResult;

			var toReturn = true;
			if (teamFilter != TeamFilter.All)
			{
				var entTeam = hit.collider.GetComponent<Teams.TeamProxy>();
				if (entTeam != null)
				{
					if (teamFilter == TeamFilter.Friendly)
					{
						if (entTeam.Origin.TeamIdentifier != this.team.Origin.TeamIdentifier)
						{
							toReturn = false;
						}
					}
					else if (teamFilter == TeamFilter.Enemy)
					{
						if (entTeam.Origin.TeamIdentifier == this.team.Origin.TeamIdentifier)
						{
							toReturn = false;
						}
					}
				}
			}
			if (toReturn)
			{
				var tags = gameObj.GetComponent<EntityTags>();
				// An untagged object fails without updating the stored result.
				if (tags == null)
					return false;
				var hasInclusionTag = false;
				foreach (var tag in tags.Tags)
				{
					if (inclusionTags.Contains(tag))
					{
						hasInclusionTag = true;
					}
					// An exclusion tag fails the hit even when an inclusion tag was also found.
					if (exclusionTags.Contains(tag))
					{
						toReturn = false;
						break;
					}
				}
				if (!hasInclusionTag)
					toReturn = false;
			}
			_lazyGo = gameObj;
			_lazyResult = toReturn;
			return toReturn;
		}
	}
}
