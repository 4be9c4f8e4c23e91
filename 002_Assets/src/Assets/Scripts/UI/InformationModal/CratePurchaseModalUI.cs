/*
 * Fills a crate purchase modal from a purchasable item, a crate definition and a catalog item. It
 * sets the localized title, the minimum loot count per category, the gem cost, the crate art and
 * the purchase button. Disabling the modal resets the icon skin, so the next crate starts from the
 * default skin.
 */
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Battles.Entities.Visual;
using Assets.Scripts.InAppPurchase;
using Assets.Scripts.UI.Popup;
using RalneVia;
using HeliumMetagame.DataModels;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CratePurchaseModalUI : DJUIBehaviour
{
    [SerializeField]
    private LocalizedTextSetter titleLocalizer;

    [SerializeField]
    private ItemAmountDisplay totalCardsDisplay;

    [SerializeField]
    private ItemAmountDisplay coinsDisplay;

    [SerializeField]
    private ItemAmountDisplay commonCardsDisplay;

    [SerializeField]
    private ItemAmountDisplay rareCardsDisplay;

    [SerializeField]
    private ItemAmountDisplay epicCardsDisplay;

    [SerializeField]
    private LocalizedTextSetter gemCostLocalizer;

    [SerializeField]
    private Button purchaseButton;

    [SerializeField]
    private PlaceholderId purchaseCrateTitleContent;

    [SerializeField]
    private Assets.Scripts.Battles.Entities.Visual.VisualSpineUI iconAnimation;

    [SerializeField]
    private UnityEngine.UI.Image crateImage;

    public void Initialize(PurchasableItem purchasableItem, CrateDefinition crateDefinition, PlayfabItem playfabItem, UnityAction purchaseClickedAction)
    {
        // Title
        string localizedCrateName = Singletons.Get<Assets.External.Localization.Scripts.Localization.Core.LocalizationManager>().GetLocalizedTextString(playfabItem.NameContent, null, string.Empty);
        // The crate name is localized once here and captured, so later text refreshes reuse this
        // string instead of looking it up again.
        titleLocalizer.AddReplacementAndUpdate(purchaseCrateTitleContent, () => localizedCrateName);

        // Display amounts.
        totalCardsDisplay.SetQuantity(crateDefinition.GetMinLootCount(new string[] { "CommonItems", "RareItems", "EpicItems" }));
        coinsDisplay.SetQuantity(crateDefinition.GetMinLootCount("SO"));
        commonCardsDisplay.SetQuantity(crateDefinition.GetMinLootCount("CommonItems"));
        rareCardsDisplay.SetQuantity(crateDefinition.GetMinLootCount("RareItems"));
        epicCardsDisplay.SetQuantity(crateDefinition.GetMinLootCount("EpicItems"));

        // Gem cost
        gemCostLocalizer.AddReplacementAndUpdate(PlaceholderId.Dynamic, () => purchasableItem.ItemCost + " <sprite=1>");

        // Initialize purchase button.
        purchaseButton.onClick.RemoveAllListeners();
        purchaseButton.onClick.AddListener(GetComponent<PopupRegistration>().HideMyself);
        // The popup hides before the caller's purchase action runs. Clearing the listeners first
        // stops repeated Initialize calls from stacking handlers.
        purchaseButton.onClick.AddListener(purchaseClickedAction);

        iconAnimation.SkeletonData = playfabItem.SkeletonDataAsset;
        // A skin is applied only when the item asks for one. Otherwise the skeleton keeps its
        // current skin, which OnDisable resets to "default".
        if (playfabItem.SetSkin)
        {
            iconAnimation.UpdateSkin(playfabItem.Skin);
        }
        
        crateImage.sprite = playfabItem.Sprite;
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        // Skips the reset when the animation reference is unassigned or already destroyed.
        if (iconAnimation != null)
        {
            iconAnimation.UpdateSkin("default");
        }
    }
}
