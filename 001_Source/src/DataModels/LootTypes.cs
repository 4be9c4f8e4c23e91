namespace HeliumMetagame.DataModels {
	/// <summary>
	/// Values follow declaration order, LootTable 0 through Currency 3.
	/// </summary>
	public enum LootType {
		/// <summary>
		/// An undefined loot table that must be generated.
		/// </summary>
		LootTable,
		
		/// <summary>
		/// A game item.
		/// </summary>
		Item,
		
		/// <summary>
		/// A bundle of loot items.
		/// </summary>
		Bundle,
		
		/// <summary>
		/// A currency.
		/// </summary>
		Currency,
	}
}
