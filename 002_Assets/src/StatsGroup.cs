/*
 * Shows a shop card's quantity. EntitySelectionEntry.Set calls SetQuantity for shop cards, which
 * binds the captured number, or -1 if none was given, to the dynamic placeholder.
 */
using Assets.Scripts.UI.Metagame.EntitySelectionMenu.EntitySelectionEntries;
using UnityEngine;
using RalneVia;
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Data;

public class EntityQuantityDisplay : DJBehaviour
{
	//Set in editor
	[SerializeField] private LocalizedTextSetter quantityText;

	[ComponentRef] private EntitySelectionEntry entry;

	public void SetQuantity(int quantity)
	{
		this.quantityText.AddReplacementAndUpdate(PlaceholderId.Dynamic, () => quantity);
	}
}
