namespace Assets.Scripts.Developer.Cheats {

	/// <summary>
	/// Whose stat a stat cheat modifies: the cheating player's, or the whole game's.
	/// </summary>
	public enum StatLevel {
		Player,
		/// <summary>
		/// A new value also needs a case in StatCheatBase.Activate, or the stat stays null there.
		/// </summary>
		Game
	}
}
