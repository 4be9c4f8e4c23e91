namespace Assets.Scripts.Developer.Cheats {

	/// <summary>
	/// How a cheat works: once per call, or switched on and off (shown with an on/off sprite in the cheat menu).
	/// </summary>
	public enum CheatType {
		Activate,
		/// <summary>
		/// Unity saves the chosen value by number, so add new kinds at the end.
		/// </summary>
		Toggle
	}
}
