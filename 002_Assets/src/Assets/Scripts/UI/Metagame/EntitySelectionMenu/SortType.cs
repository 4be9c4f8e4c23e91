/*
 * The sort orders offered for the collection: cost, name, rarity.
 */
namespace Assets.Scripts.UI.Metagame.EntitySelectionMenu {
	public enum SortType {
		Cost,
		Name,
		Rarity
	}
}
