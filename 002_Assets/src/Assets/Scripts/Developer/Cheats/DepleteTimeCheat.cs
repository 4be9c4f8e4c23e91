/*
 * Server-side cheat that calls DepleteTime on the registered RoundTimer singleton.
 */
namespace Assets.Scripts.Developer.Cheats {

	using Assets.Scripts.Utilities.ComponentFiltering;
	using Assets.Scripts.Battles;

	[DeveloperCheatTag]
	public class DepleteTimeCheat : CheatBase {

		protected override void Activate() {
			Singletons.Get<RoundTimer>().DepleteTime();
		}
	}
}
