/*
 * Stat-toggling cheat whose whole effect comes from its serialized stat list.
 */
using Assets.Scripts.Utilities.ComponentFiltering;

namespace Assets.Scripts.Developer.Cheats {
    [DeveloperCheatTag]
    public class BuildTimeCheat : StatCheatBase {

	}
}
