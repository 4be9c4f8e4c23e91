/*
 * Proxy component whose Origin is a Team, tagged as entity data.
 */
using Assets.Scripts.Utilities;
using Assets.Scripts.Utilities.ComponentFiltering;

namespace Assets.Scripts.Battles.Teams
{
	[EntityDataTag]
	public class TeamProxy : ComponentProxy<Team> { }
}
