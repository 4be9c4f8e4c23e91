/*
 * Server-side cheat that asks the ShipPlacementChecker singleton to skip its countdown.
 */
using Assets.Scripts.Battles;
using Assets.Scripts.Utilities.ComponentFiltering;

namespace Assets.Scripts.Developer.Cheats {
    [DeveloperCheatTag]
    public class SkipBattleCountdown : CheatBase {
        protected override void Activate() {
            Singletons.Get<ShipPlacementChecker>().SkipCountDown();
        }
    }
}
