/*
 * Fills a gold-pack purchase modal with the item's cost, the bundled currency amount and an icon
 * animation, and wires up its purchase button.
 */
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Battles.Entities.Visual;
using Assets.Scripts.InAppPurchase;
using Assets.Scripts.UI.Popup;
using RalneVia;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Dialog
{
    public class GoldPurchaseModal : DJUIBehaviour
    {
        [SerializeField]
        private Button purchaseButton;

        [SerializeField]
        private LocalizedTextSetter gemCostLocalizer;

        [SerializeField]
        private VisualSpineUI iconAnimation;

        [SerializeField]
        private LocalizedTextSetter goldPackLocalizer;

        public void Initialize(PurchasableItem purchasableItem, SkeletonDataAsset skeleton, UnityAction purchaseClickedAction)
        {
            gemCostLocalizer.AddReplacementAndUpdate(PlaceholderId.Dynamic, () => purchasableItem.ItemCost + " <sprite=1>");
            // Reads the amount stored under the "SO" key of the catalog bundle's virtual
            // currencies each time the text localizes.
            goldPackLocalizer.AddReplacementAndUpdate(PlaceholderId.Dynamic, () => purchasableItem.CatalogItem.Bundle.BundledVirtualCurrencies["SO"]);

            iconAnimation.SkeletonData = skeleton;

            // Init purchase button.
            purchaseButton.onClick.RemoveAllListeners();
            // Clearing the listeners first keeps a reused modal from firing handlers left by an
            // earlier Initialize. Hiding is added before the caller's action, and UnityEvent calls
            // its listeners in the order they were added.
            purchaseButton.onClick.AddListener(GetComponent<PopupRegistration>().HideMyself);
            purchaseButton.onClick.AddListener(purchaseClickedAction);
        }
    }
}
