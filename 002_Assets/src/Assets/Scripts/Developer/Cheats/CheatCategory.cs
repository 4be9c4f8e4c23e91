namespace Assets.Scripts.Developer.Cheats {

	/// <summary>
	/// Group a cheat is listed under in the cheat menu; the name is shown as the group's header.
	/// </summary>
	public enum CheatCategory {
		/// <summary>
		/// Unity saves the chosen value by number, so append new categories at the end.
		/// </summary>
		General,
		Currency,
		Time,
		Stats
	}
}
