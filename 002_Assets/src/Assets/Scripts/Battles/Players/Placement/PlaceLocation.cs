namespace Assets.Scripts.Battles.Players.Placement
{
	/// <summary>
	/// Where an entity may be placed (checked by PlacementLocationRestrictor.CanPlace)
	/// </summary>
	public enum PlaceLocation
	{
		AreaOfInfluence,
		OwnersSide,
		EnemysSide,
		AnywhereOnMap,
		Anywhere
	}
}
