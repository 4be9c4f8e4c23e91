/*
 * Kinds of collection change: Add, Remove and Modify.
 */
namespace HeliumMetagame.DataModels {
	public enum CollectionEvent {
		Add, Remove, Modify,
	}
}
