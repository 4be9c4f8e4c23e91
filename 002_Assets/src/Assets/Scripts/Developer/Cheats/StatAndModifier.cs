/*
 * One stat tweak for StatCheatBase: the authored level, stat and modifier, plus the runtime-only
 * lookup and the applied modification.
 */
namespace Assets.Scripts.Developer.Cheats {

	using Assets.Scripts.Battles.Stats;

	[System.Serializable]
	public class StatValuePair {
		public StatLevel Level;
		public Stat Stat;
		public float Modifier;

		[System.NonSerialized]
		public StatValue StatValue;
		[System.NonSerialized]
		public StatModification Modification = null;
	}
}
