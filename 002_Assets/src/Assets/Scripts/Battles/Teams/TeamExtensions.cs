/*
 * Swaps TeamOne and TeamTwo while camera flipping is on. Any other value, including a team when
 * flipping is off, is returned unchanged.
 */
using Assets.Scripts.Battles.CameraComponents.Flipping;

namespace Assets.Scripts.Battles.Teams
{
	public static class TeamExtensions
	{
		public static TeamID CameraFlipped(this TeamID team)
		{
			if(CameraFlipSetting.Flip)
			{
				if (team == TeamID.TeamOne)
				{
					return TeamID.TeamTwo;
				}
				if (team == TeamID.TeamTwo)
				{
					return TeamID.TeamOne;
				}
			}
			return team;
		}
	}
}
