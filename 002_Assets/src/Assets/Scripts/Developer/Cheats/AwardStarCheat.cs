/*
 * Server-side cheat that raises the tracked team's star count by one, with the team taken from the
 * latest player-set event.
 */
namespace Assets.Scripts.Developer.Cheats {

	using Assets.Scripts.Utilities.ComponentFiltering;
	using Assets.Scripts.Battles.StarSystem;
	using RalneVia;
	using Assets.Scripts.Battles.Teams;
	using UnityEngine;

	[DeveloperCheatTag]
	public class AwardStarCheat : CheatBase {

		//references
		[SingletonRef]
		StarManager starManager;

		//value
		TeamID teamId;

		protected override void Activate() {

			// Any team other than TeamOne reads TeamTwo's count, and the value is written back one
			// higher, so 4 becomes 5.
			int count = teamId == TeamID.TeamOne ? starManager.TeamOneCount : starManager.TeamTwoCount;
			starManager.UpdateStarCount(teamId, ++count);
		}

		void Start() {

			Player.OnSetPlayer.Event += (GameObject p) => {
				teamId = p.GetComponent<Team>().TeamIdentifier;
			};
		}
	}

}
