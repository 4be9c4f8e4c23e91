/*
 * Runs a deal popup that sells a bundle of one entity's cards. Initialize caches the bundle, item
 * and purchase callback, shows the first bundled entity and fills the localized header, price,
 * name, amount and rarity texts. PurchaseItem checks funds and invokes the cached callback. It
 * then plays the displayer's card animation followed by the confirmation animation, after which
 * the popup hides itself. The callback is cleared after one use, so a second purchase needs a new
 * Initialize.
 */
using System.Collections;
using RalneVia;
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Core;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Battles.Entities.Data;
using Assets.Scripts.Funding;
using Assets.Scripts.InAppPurchase;
using Assets.Scripts.UI.Metagame.EntitySelectionMenu.EntitySelectionEntries;
using Assets.Scripts.UI.Popup;
using Assets.Scripts.UI.RarityMapping;
using DG.Tweening;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Asset.Scripts.InAppPurchase
{
public class DealModal : DJBehaviour
    {

        [SerializeField,Header("Rarity Mapping"),Space]
        private RarityFrameMapping frameMapping;
        
        [SerializeField,Space,Header("UI References")] 
        private Image cardIcon;
        [ComponentRef]
        private DealModalAnimator modalAnimator;
        [ComponentRef]
        private EntitySelectionEntry selectionEntry;
        [ComponentRef]
        private FundsChecker fundsChecker;

        
        [ComponentRef]
        private PopupRegistration popupRegistration;
        [ComponentRef]
        private DealModalAnimatedCardDisplayer animatedCardDisplayer;

        
        
        [Space,Header("Localization"),SerializeField,Header("Localized Text Setters")]
        private LocalizedTextSetter modalHeaderLocalizer;
        [SerializeField] 
        private LocalizedTextSetter costLocalizer;

        [SerializeField]
        private LocalizedTextSetter cardNameLocalizer;
        [SerializeField]
        private LocalizedTextSetter cardRatioLocalizer;
        [SerializeField]
        private LocalizedTextSetter cardAmountAndRarityLocalizer;
        [Header("Content Ids"),SerializeField,Space]
        private ContentId premiumCostContentId;
        [SerializeField]
        private ContentId softCostContentId;
        [SerializeField,Space,Header("Colours")]
        private Color unavaliableColor;
        [SerializeField]
        private Color defaultColor;



        [SingletonRef]
        private LocalizationManager localizationManager;
        [SingletonRef]
        private EntityDB entityDb;
        
        [SerializeField,Space,Header("PlaceHolder Ids")]
        private PlaceholderId ownedCards;
        [SerializeField]
        private PlaceholderId neededCards;
        [SerializeField]
        private PlaceholderId cardName;
        [SerializeField] 
        private PlaceholderId cardAmountPlaceholderId;
        [SerializeField] 
        private PlaceholderId cardColorPlaceholderId;
        [SerializeField] 
        private PlaceholderId cardRarityPlaceholderId;
        

        private int currentCardCount;
        /// <summary>
        /// Purchase callback supplied by Initialize; PurchaseItem sets it to null after invoking
        /// it, so repeated clicks don't invoke it again.
        /// </summary>
        private UnityAction cachedAction;
        private CatalogItemBundleInfo cachedBundleInfo;
        private PurchasableItem cachedItem;

        public void Initialize(CatalogItemBundleInfo bundleInfo, PurchasableItem item, UnityAction purchaseClickAction)
        {
            // Resets the icon tint and the modal animation left from an earlier purchase, since
            // AnimateConfirmation leaves the icon in unavaliableColor.
            cardIcon.color = defaultColor;
            modalAnimator.Reset();
            this.cachedBundleInfo = bundleInfo;
            // Only the first bundled item id is used to pick the entity that the modal shows and
            // names.
            this.entityDb.All.TryGetValue(bundleInfo.BundledItems[0], out Entity entity);
            this.selectionEntry.Set(entity);
            this.LocalizeTexts(bundleInfo, entity, item);
            this.cachedAction = purchaseClickAction;
            this.cachedBundleInfo = bundleInfo;
            this.cachedItem = item;
        }

        private void LocalizeTexts(CatalogItemBundleInfo bundle, Entity entity, PurchasableItem item)
        {
            // Payment code PR selects the premium cost text and the PR price. Any other code uses
            // the soft cost text and the SO price, so PaymentCode SO reads
            // VirtualCurrencyPrices["SO"].
            this.costLocalizer.ContentId = item.PaymentCode == "PR" ? this.premiumCostContentId : this.softCostContentId;
            this.costLocalizer.AddReplacementAndUpdate(PlaceholderId.Dynamic, () => this.localizationManager.GetLocalizedStringFromNumber(item.CatalogItem.VirtualCurrencyPrices[item.PaymentCode == "PR" ? "PR" : "SO"], "N0"));
            
            // The name is localized once and captured, and the same string fills the cardName
            // placeholder in both the header and the card name.
            string entityName = this.localizationManager.GetLocalizedTextString(entity.Localization.DisplayNameContent);

            this.modalHeaderLocalizer.AddReplacementAndUpdate(this.cardName, () => entityName);
    
            this.cardNameLocalizer.AddReplacementAndUpdate(this.cardName, () => entityName);

            // The amount is the number of bundled item ids, so a bundle that lists the same id
            // three times shows 3.
            this.cardAmountAndRarityLocalizer.AddReplacementAndUpdate(this.cardAmountPlaceholderId, () => this.localizationManager.GetLocalizedStringFromNumber(bundle.BundledItems.Count, "N0"));
            
            Color rarityColor = this.frameMapping.GetColor(entity.Definition.Rarity);
            // ToHtmlStringRGB gives six hex digits without alpha, so a pure red rarity becomes the
            // rich-text tag <color=#FF0000> in the amount text.
            string hexColor = ColorUtility.ToHtmlStringRGB(rarityColor);
            string formattedHexColor = "<color=#" + hexColor + ">";

            this.cardAmountAndRarityLocalizer.AddReplacementAndUpdate(this.cardColorPlaceholderId, () => formattedHexColor);

            string rarityString = this.localizationManager.GetLocalizedTextString(this.frameMapping.GetMapping(entity.Definition.Rarity).label);
            
            this.cardAmountAndRarityLocalizer.AddReplacementAndUpdate(this.cardRarityPlaceholderId, () => rarityString);

            
        }

        
        public void PurchaseItem()
        {
            FundingType fundingType = this.cachedItem.PaymentCode == "PR" ? FundingType.PREMIUM : FundingType.SOFT;
            // ItemCost is cast to int for the check. With too few funds nothing happens, and the
            // callback stays cached.
            if (this.fundsChecker.CheckIfHasEnoughFunds((int)this.cachedItem.ItemCost, fundingType))
            {
                if (this.cachedAction != null)
                {
                    this.cachedAction.Invoke();
                    this.cachedAction = null;
                    // The bundle size sets how many cards fly in, and the displayer caps it at its
                    // own maximum.
                    base.StartCoroutine(this.AnimateCardsIn(this.cachedBundleInfo.BundledItems.Count));
                }
            }
        }
        
        private IEnumerator AnimateCardsIn(int numCards)
        {
            // Yielding the displayer's enumerator waits until its last card has been launched
            // before the confirmation starts; that card's tween may still be running then.
            yield return this.animatedCardDisplayer.AnimateCardsIn(numCards);
            StartCoroutine(AnimateConfirmation());
        }

        private IEnumerator AnimateConfirmation()
        {
            // Greys out the icon, then waits for the modal's purchase tween and another half
            // second before the popup hides itself through its registration.
            this.cardIcon.color = unavaliableColor;
            yield return modalAnimator.AnimatePurchase().WaitForCompletion();
            yield return new WaitForSeconds(0.5f);
            
            popupRegistration.HideMyself();
        }
    }
}
