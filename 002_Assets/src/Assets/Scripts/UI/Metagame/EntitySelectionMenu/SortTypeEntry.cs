using System;
using Assets.External.Localization.Scripts.Localization.Data;

namespace Assets.Scripts.UI.Metagame.EntitySelectionMenu {
	/// <summary>A sorting of the collection and the label of its sort button.</summary>
	[Serializable]
	public class SortTypeEntry {
		/// <summary>
		/// Each entry pairs one of these orders with its button label.
		/// </summary>
		public SortType SortType;
		public ContentId SortButtonContent;
	}
}
