/*
 * Tracks a single selected SelectableElement. Each added element's toggle event calls Use, which
 * deselects the element if it is already current and otherwise selects it, deselecting the
 * previous one first.
 */
using Assets.Scripts.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{
	public class SelectionGroup : RalneVia.DJBehaviour
	{
		private SelectableElement current;

		public void AddSelectable(SelectableElement target)
		{
			target.OnToggleSelect += () => Use(target);
		}

		public void Use(SelectableElement target)
		{
			if (current == target)
				DeSelect(target);
			else
				Select(target);
		}

		public void Select(SelectableElement target)
		{
			// Targets that are not selectable leave the current selection untouched.
			if (!target.Selectable)
				return;

			if (current != null)
				DeSelect(current);

			current = target;
			current.Select(true);
		}

		public void DeSelect(SelectableElement target)
		{
			current = null;
			target.Select(false);
		}
	}
}
