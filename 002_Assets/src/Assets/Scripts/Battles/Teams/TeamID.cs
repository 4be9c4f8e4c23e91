namespace Assets.Scripts.Battles.Teams
{
	// Values are sent as int over the network; PlayerSpawner hands out 1..Players, the chat takes 1 as TeamOne.
	public enum TeamID
	{
		/// <summary>
		/// None is 0, the default of an unassigned field. NoTeam and NULL_TEAM are the same value.
		/// </summary>
		None = 0,
		TeamOne = 1,
		TeamTwo = 2,
		NoTeam = None,
		NULL_TEAM = None
	}
}
