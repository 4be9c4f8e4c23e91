using System;

namespace Assets.Scripts.UI
{
	/// <summary>
	/// An element of a SelectionGroup: asks to toggle its selection, and shows whether it is selected.
	/// </summary>
	public interface SelectableElement
	{
		/// <summary>
		/// Raised when the element asks its group to toggle it.
		/// </summary>
		event Action OnToggleSelect;

		bool Selectable { get; }

		void Select(bool selected);
	}
}
