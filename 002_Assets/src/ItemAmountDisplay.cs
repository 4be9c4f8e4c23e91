/*
 * Shows an item amount by feeding the quantity into the amount text's dynamic placeholder.
 */
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Data;
using RalneVia;
using UnityEngine;
using UnityEngine.UI;

public class ItemAmountDisplay : DJUIBehaviour
{
    [SerializeField] private Image itemIcon;
    [SerializeField] private LocalizedTextSetter typeText;
    [SerializeField] private LocalizedTextSetter amountText;

    public void SetQuantity(int quantity)
    {
        // The lambda captures quantity, so refreshes of this text show the value passed here.
        amountText.AddReplacementAndUpdate(PlaceholderId.Dynamic, () => quantity);
    }
}
