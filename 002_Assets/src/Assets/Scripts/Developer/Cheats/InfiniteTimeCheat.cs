/*
 * Stops the round timer from counting by clearing ContinueCounting on the RoundTimer captured once
 * it is available.
 */
namespace Assets.Scripts.Developer.Cheats {

	using RalneVia;
	using Assets.Scripts.Utilities.ComponentFiltering;
	using Assets.Scripts.Battles.Entities;
	using Assets.Scripts.Battles;

	[DeveloperCheatTag]
	public class InfiniteTimeCheat : CheatBase {

		//references
		RoundTimer roundTimer;

		protected override void Awake() {
			base.Awake();

			Singletons.Depend<RoundTimer>(
				(rt) => {
					roundTimer = rt;
				}
			);
		}

		protected override void Activate() {
			// This only ever turns counting off; nothing here turns it back on.
			roundTimer.ContinueCounting = false;
		}

	}

}
