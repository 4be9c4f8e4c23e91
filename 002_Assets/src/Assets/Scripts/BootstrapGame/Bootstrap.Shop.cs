/*
 * Builds the shop menu, its purchase popups and the scene-wide gold converter. ShopMenu lays four
 * sections across one horizontal scroll, each with its own shop component, reactions and store,
 * and records a divider per section for the scroll handler. It keeps the menu in a static field
 * that ShopScene hands to a menu launcher, so ShopMenu must run first. ShopPopups stores the Spine
 * icon prefab before building the popups that read it through ShopSpineIcon. ShopScene searches
 * the popups already built for the one holding an upgrade cost display.
 */
using System.Collections.Generic;
using System.Reflection;
using Asset.Scripts.InAppPurchase;
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Battles.Entities.Bootstrapping;
using Assets.Scripts.Battles.Entities.Bootstrapping.Data;
using Assets.Scripts.Battles.Entities.ChildrenObjects;
using Assets.Scripts.Battles.Entities.Visual;
using Assets.Scripts.Funding;
using Assets.Scripts.InAppPurchase;
using Assets.Scripts.InAppPurchase.PurchaseReactions;
using Assets.Scripts.SceneElements;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Dialog;
using Assets.Scripts.UI.Metagame.EntitySelectionMenu.EntitySelectionEntries;
using Assets.Scripts.UI.Metagame.Shop;
using Assets.Scripts.UI.Popup;
using Assets.Scripts.UI.RarityMapping;
using Assets.Scripts.Utilities;
using Spine.Unity;
using TMPro;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.UI;
using ZALNOZA.ZALROVIO;

namespace Assets.Scripts.BootstrapGame
{
    /// <summary>
    /// The shop menu: the item, currency, crate and daily-deal shops, gold conversion and the gold purchase modal (U10, U11).
    /// </summary>
    public static partial class Bootstrap
    {
        /// <summary>
        /// Each section is 1200 by 900, and the content is four sections wide, 4800.
        /// </summary>
        private const float ShopSectionWidth = 1200f;
        private const float ShopSectionHeight = 900f;

        /// <summary>
        /// Set by ShopMenu and read by ShopScene; it is null until ShopMenu has run.
        /// </summary>
        private static GameObject shopMenu;
        /// <summary>
        /// Set by ShopPopups and read by ShopSpineIcon; it is null until ShopPopups is enumerated.
        /// </summary>
        private static GameObject shopIconSpine;

        /// <summary>
        /// One scroll of sections side by side, as its layout group places them: the daily deals, the crates, the gold packs
        /// bought with gems and the gem packs bought with real money. Each section is a shop of its own with its store.
        /// </summary>
        private static GameObject ShopMenu()
        {
            GameObject menu = MenuPrefab("ShopMenu", "MenuShop");
            // The shop menu gets its own Canvas and CanvasScaler.
            Add<Canvas>(menu);
            Add<CanvasScaler>(menu);
            LocalizedTextSetter title = Text("Title", menu.transform, "ShopTitle");

            GameObject scroll = Make("Scroll", menu.transform);
            // The scroll's rect is one section in size: 1200 by 900 out of the 4800-wide content.
            scroll.AddComponent<RectTransform>().sizeDelta = new Vector2(ShopSectionWidth, ShopSectionHeight);
            GameObject content = Make("Content", scroll.transform);
            var contentRect = content.AddComponent<RectTransform>();
            contentRect.sizeDelta = new Vector2(ShopSectionWidth * 4, ShopSectionHeight);
            Add<HorizontalLayoutGroup>(content);
            // ShopSection fills this list in section order, so divider i belongs to section i.
            var dividers = new List<ShopScrollHandler.DividerInfo>();
            // One PlayFab item list asset serves every section.
            var items = Asset<PlayfabItemList>("Data/Shop/ItemList");

            // The daily deals section gets no toast and uses the deal card prefab and the deal
            // modal. It is given both the gem and the gold price texts.
            GameObject deals = ShopSection(content.transform, 0, "Deals", "ShopDeals", dividers);
            Add<DailyDealCountdown>(Text("Countdown", deals.transform, "ShopDealsCountdown").gameObject);
            ShopPurchasing(deals, null);
            Add<DealsShop>(deals, "storeId", Asset<StoreReference>("Data/Stores/DealsShop"), "shopCardPrefab", DealCard().gameObject,
                "cardContainer", Make("Cards", deals.transform), "playfabItemList", items, "confirmDealPopUpId", Asset<PopupID>("Data/Popups/DealModal"),
                "premiumCostId", Content("ShopPriceGems"), "softCostId", Content("ShopPriceGold"));
            // Deals react to bundle purchases and to gold spending.
            Add<BundlePurchaseReaction>(deals);
            Add<SoftCurrencySpendingReaction>(deals);

            GameObject crates = ShopSection(content.transform, 1, "Crates", "ShopCrates", dividers);
            ShopPurchasing(crates, null);
            Add<CrateShop>(crates, "storeId", Asset<StoreReference>("Data/Stores/CrateShop"), "shopCardPrefab", ShopCardPrefab("CrateCard", "ShopPriceGems", "ShopCrateCards").gameObject,
                "cardContainer", Make("Cards", crates.transform), "playfabItemList", items,
                "confirmCratePurchasePopupId", Asset<PopupID>("Data/Popups/CratePurchase"), "rarityPlaceholder", Placeholder("ShopCrateRarity"));
            Add<CratePurchaseReaction>(crates);
            Add<SoftCurrencySpendingReaction>(crates);

            GameObject gold = ShopSection(content.transform, 2, "Gold", "ShopGold", dividers);
            // Only the gold section passes a toast to its purchaser.
            ShopPurchasing(gold, Content("ShopGoldToast"));
            // Gold packs are counted under SOFT_CURRENCY, while the gems section below uses
            // PREMIUM_CURRENCY.
            Add<VirtualCurrencyShop>(gold, "storeId", Asset<StoreReference>("Data/Stores/GoldShop"), "shopCardPrefab", GoldCard().gameObject,
                "cardContainer", Make("Cards", gold.transform), "playfabItemList", items, "bundleCode", LootEntryId.SOFT_CURRENCY, "dynamicValueId", Placeholder("Dynamic"));
            Add<CurrencyPurchaseReaction>(gold);
            Add<SoftCurrencySpendingReaction>(gold);

            // Gems are bought with real money only: Unity IAP and the receipt validation.
            GameObject gems = ShopSection(content.transform, 3, "Gems", "ShopGems", dividers);
            // This is the same GemSection reference that ShopScene's scroller targets, which is
            // how a shortage of gems brings the player here.
            Add<SceneElement>(gems, "reference", Asset<SceneElementReference>("Data/Shop/GemSection"));
            // No FundsChecker or SoftCurrencyPurchaser here: gem packs go through
            // PurchasingController and IAPValidator.
            Add<PurchasingController>(gems, "InformationModalId", Asset<PopupID>("Data/Popups/InformationModal"));
            Add<IAPValidator>(gems);
            Add<VirtualCurrencyShop>(gems, "storeId", Asset<StoreReference>("Data/Stores/GemShop"), "shopCardPrefab", ShopCardPrefab("GemCard", "Dynamic", "ShopAmountGems").gameObject,
                "cardContainer", Make("Cards", gems.transform), "playfabItemList", items, "bundleCode", LootEntryId.PREMIUM_CURRENCY, "dynamicValueId", Placeholder("Dynamic"));
            Add<CurrencyPurchaseReaction>(gems);
            ShopTestKeys(gems);

            // The ScrollRect is added once every section exists, and the dividers are turned into
            // an array in section order.
            Add<ScrollRect>(scroll, "content", contentRect);
            Add<ShopScrollHandler>(scroll, "dividers", dividers.ToArray(), "titleLabel", title, "defaultContentId", Content("ShopTitle"));
            shopMenu = menu;
            return menu;
        }

        private static GameObject ShopSection(Transform content, int index, string name, string title, List<ShopScrollHandler.DividerInfo> dividers)
        {
            GameObject section = Make(name, content);
            var rect = section.AddComponent<RectTransform>();
            rect.anchorMin = rect.anchorMax = new Vector2(0, 1);
            rect.sizeDelta = new Vector2(ShopSectionWidth, ShopSectionHeight);
            // Anchored at the content's top-left, section i is centred at x = 1200 × (i + 0.5) and
            // y = -450. For i = 2, x is 3000, so the section spans 2400 to 3600.
            rect.anchoredPosition = new Vector2(ShopSectionWidth * (index + 0.5f), -ShopSectionHeight / 2);
            // Each section records its transform and its title content as a divider.
            dividers.Add(new ShopScrollHandler.DividerInfo { Transform = section.transform, ContentId = Content(title) });
            return section;
        }

        /// <summary>Buying with virtual currency: the funds check (with the gold conversion) and PlayFab's purchase.</summary>
        private static void ShopPurchasing(GameObject shop, ContentId toast)
        {
            // Each virtual-currency section gets the same controller, funds check and purchaser. A
            // null toast leaves the purchaser's toastConfirmation unset.
            Add<PurchasingController>(shop, "InformationModalId", Asset<PopupID>("Data/Popups/InformationModal"));
            Add<FundsChecker>(shop);
            Add<SoftCurrencyPurchaser>(shop, "toastConfirmation", toast);
        }

        /// <summary>A shop card: its name, price and amount, an image or animated icon; tapping it buys.</summary>
        private static ShopCard ShopCardPrefab(string name, string cost, string amount, bool tapBuys = true)
        {
            GameObject go = Prefab(name);
            Add<Image>(go);
            var button = Add<ThemedButton>(go);
            // The three texts are read back as TextMeshProUGUI from the objects Text makes. Each
            // card gets both an Image and a Spine icon slot.
            var card = Add<ShopCard>(go, "itemHeader", Text("Header", go.transform).GetComponent<TextMeshProUGUI>(),
                "itemCost", Text("Cost", go.transform, cost).GetComponent<TextMeshProUGUI>(),
                "itemAmount", Text("Amount", go.transform, amount).GetComponent<TextMeshProUGUI>(),
                "iconAnimation", Add<VisualSpineUI>(Make("Animation", go.transform)), "itemImage", Add<Image>(Make("Image", go.transform)));
            // With tapBuys false, the tap is left for the caller to wire; GoldCard wires it to its
            // modal.
            if (tapBuys)
            {
                UnityEventTools.AddPersistentListener(button.onClick, card.OnClick);
            }
            return card;
        }

        /// <summary>A gold pack's card: a tap asks first in the gold purchase modal, whose confirmation buys.</summary>
        private static ShopCard GoldCard()
        {
            ShopCard card = ShopCardPrefab("GoldCard", "ShopPriceGems", "ShopAmountGold", false);
            // A fresh EmptyEvent has its non-public subscriber list set by reflection to a single
            // action, the card's OnClick. This event becomes SpawnGoldPurchase's OnRun.
            var onRun = new EmptyEvent();
            typeof(SerializableEventBase).GetField("_serializedSubscribers", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(onRun, new SerializableDelegate[] { new SerializableAction { Object = card, MemberName = "OnClick" } });
            var spawn = Add<SpawnGoldPurchase>(card.gameObject, "OnRun", onRun, "GoldPurchaseModal", Asset<PopupID>("Data/Popups/GoldPurchase"), "card", card);
            // The tap only calls the spawner's Initialize; the buy itself sits in OnRun.
            UnityEventTools.AddPersistentListener(card.GetComponent<ThemedButton>().onClick, spawn.Initialize);
            return card;
        }

        /// <summary>A daily deal's card: the card it bundles with their number, its price, and its locked and bought states.</summary>
        private static DealsShopCard DealCard()
        {
            GameObject go = Prefab("DealCard");
            Add<Image>(go);
            var button = Add<ThemedButton>(go);
            // Available holds the card entry and its quantity, Locked holds the level text, and
            // Purchased stands for the bought state. All three containers are passed to the deal
            // card.
            GameObject available = Make("Available", go.transform);
            GameObject entry = Make("Card", available.transform);
            Add<EntitySelectionEntry>(entry, "card", Add<Image>(entry));
            Add<EntityQuantityDisplay>(entry, "quantityText", Text("Quantity", entry.transform, "ShopDealQuantity"));
            GameObject locked = Make("Locked", go.transform);
            GameObject purchased = Make("Purchased", go.transform);
            var card = Add<DealsShopCard>(go, "itemHeader", Text("Header", available.transform).GetComponent<TextMeshProUGUI>(),
                "itemCost", Text("Cost", available.transform).GetComponent<TextMeshProUGUI>(),
                "entitySelectionEntry", entry.GetComponent<EntitySelectionEntry>(), "levelLabel", Text("Level", locked.transform, "ShopDealLocked"),
                "cardContainer", available, "lockedContainer", locked, "purchasedContainer", purchased);
            UnityEventTools.AddPersistentListener(button.onClick, card.OnClick);
            return card;
        }

        private static IEnumerable<GameObject> ShopPopups()
        {
            // The spine prefab is stored before the crate and gold popups, because ShopSpineIcon
            // reads it. Since this is an iterator, that only happens once enumeration starts.
            GameObject spine = Prefab("ShopIconSpine");
            Add<SkeletonObjectUI>(spine, "SkeletonChildObject", Add<SkeletonGraphic>(Make("Skeleton", spine.transform)));
            shopIconSpine = spine;

            GameObject crate = ShopPopup("CratePurchaseModal", "CratePurchase");
            // The buy button's Dynamic text also serves as the gem cost localizer.
            var buyCrate = Button("Buy", crate.transform, "Dynamic");
            Add<CratePurchaseModalUI>(crate, "titleLocalizer", Text("Title", crate.transform, "ShopCratePurchaseTitle"),
                "totalCardsDisplay", ShopAmount("TotalCards", crate.transform, "ShopCrateCards"), "coinsDisplay", ShopAmount("Gold", crate.transform, "ShopAmountGold"),
                "commonCardsDisplay", ShopAmount("Common", crate.transform, "ShopCrateCommon"), "rareCardsDisplay", ShopAmount("Rare", crate.transform, "ShopCrateRare"),
                "epicCardsDisplay", ShopAmount("Epic", crate.transform, "ShopCrateEpic"), "gemCostLocalizer", buyCrate.GetComponentInChildren<LocalizedTextSetter>(true),
                "purchaseButton", buyCrate, "purchaseCrateTitleContent", Placeholder("ShopCrateName"), "iconAnimation", ShopSpineIcon(crate.transform),
                "crateImage", Add<Image>(Make("Crate", crate.transform)));
            yield return crate;

            GameObject gold = ShopPopup("GoldPurchaseModal", "GoldPurchase");
            var buyGold = Button("Buy", gold.transform, "Dynamic");
            Add<GoldPurchaseModal>(gold, "purchaseButton", buyGold, "gemCostLocalizer", buyGold.GetComponentInChildren<LocalizedTextSetter>(true),
                "iconAnimation", ShopSpineIcon(gold.transform), "goldPackLocalizer", Text("Amount", gold.transform, "ShopAmountGold"));
            yield return gold;

            // The deal popup comes last and is built by DealPopup only when enumeration reaches
            // it.
            yield return DealPopup();
        }

        /// <summary>
        /// The daily deal's confirmation: the card and its number, the price on the buy button, the shower of cards and the
        /// progress bar's pulse once bought, then the purchase-complete banner.
        /// </summary>
        private static GameObject DealPopup()
        {
            GameObject deal = ShopPopup("DealModal", "DealModal");
            GameObject card = Make("Card", deal.transform);
            // The card's icon and border images are shared by the card visual, the entry, the
            // shower of clones and the modal.
            Image icon = Add<Image>(card);
            Image border = Add<Image>(Make("Border", card.transform));
            Add<DealModalCardVisual>(card, "CardImage", icon, "CardBorder", border);
            Add<EntitySelectionEntry>(deal, "card", icon);
            Add<FundsChecker>(deal);
            var buy = Button("Buy", deal.transform);
            GameObject complete = Make("PurchaseComplete", deal.transform);
            // The button is set to hide in 0.15 s. After 0.1 s the complete banner and its text
            // scale up in 0.15 s and settle in 0.1 s.
            Add<DealModalAnimator>(deal, "buttonTransfrom", buy.transform, "purchaseCompleteContainerTransform", complete.transform,
                "purchaseTextTransform", Text("Text", complete.transform, "ShopDealPurchased").transform, "timeToHideButton", 0.15f,
                "intervalBetweenButtonAndConfirmation", 0.1f, "timeToSclaeUpContainer", 0.15f, "timeToNormalizeContainer", 0.1f,
                "timeToScaleUpText", 0.15f, "timeToNormalizeText", 0.1f);
            Add<DealModalProgressBarAnimator>(deal, "progressBarTransform", Make("ProgressBar", deal.transform).transform,
                "targetPulseScale", 1.1f, "timeToReachTargetScale", 0.05f, "timeToNormalize", 0.05f);
            // Clones of the card under Shower are set to rise to y 200 at scale 1.2 in 0.2 s, then
            // to y 400 at scale 0.5 in 0.2 s.
            Add<DealModalAnimatedCardDisplayer>(deal, "cardObjectToClone", card, "cardIcon", icon, "cardBorder", border,
                "parentContainer", Make("Shower", deal.transform).transform, "defaultColor", Color.white, "startingYTarget", 200f, "startingTargetScale", 1.2f,
                "timeToReachStartingYTarget", 0.2f, "endingYTarget", 400f, "endingTargetScale", 0.5f, "timeToReachEndingYTarget", 0.2f);
            // The modal uses the shop's rarity frames, a different asset from the roster's, and is
            // given gray as its unavailable colour.
            var modal = Add<DealModal>(deal, "frameMapping", Asset<RarityFrameMapping>("Data/Shop/RarityFrames"), "cardIcon", icon,
                "modalHeaderLocalizer", Text("Title", deal.transform, "ShopDealTitle"), "costLocalizer", buy.GetComponentInChildren<LocalizedTextSetter>(true),
                "cardNameLocalizer", Text("CardName", deal.transform, "ShopDealCardName"), "cardAmountAndRarityLocalizer", Text("Cards", deal.transform, "ShopDealCards"),
                "premiumCostContentId", Content("ShopPriceGems"), "softCostContentId", Content("ShopPriceGold"), "unavaliableColor", Color.gray, "defaultColor", Color.white,
                "cardName", Placeholder("ShopCardName"), "cardAmountPlaceholderId", Placeholder("ShopCardAmount"),
                "cardColorPlaceholderId", Placeholder("ShopCardColor"), "cardRarityPlaceholderId", Placeholder("ShopCardRarity"));
            // The buy button goes straight to PurchaseItem, with the popup's FundsChecker on the
            // same object.
            UnityEventTools.AddPersistentListener(buy.onClick, modal.PurchaseItem);
            return deal;
        }

        /// <summary>A shop popup over the menus, under the information modal, with its close button.</summary>
        private static GameObject ShopPopup(string name, string id)
        {
            // Middle layer with a blocking modal background. Popup is expected to leave the
            // PopupRegistration read below.
            GameObject popup = Popup(name, id, PopupLayer.Middle, ModalBackgroundBehavior.Blocking);
            var registration = popup.GetComponent<PopupRegistration>();
            UnityEventTools.AddPersistentListener(Button("Close", popup.transform).onClick, registration.HideMyself);
            return popup;
        }

        /// <summary>An animated icon: the bootstrapper puts the Spine skeleton under it when the popup is made.</summary>
        private static VisualSpineUI ShopSpineIcon(Transform parent)
        {
            GameObject icon = Make("Icon", parent);
            // The VisualSpineUI's parentID is the same Icon id as the Bootstrapper's rootId, with
            // IconSpine as its own id. shopIconSpine must already be set, or spinePrefab is null.
            Add<Bootstrapper>(icon, "rootId", Asset<BootstrapId>("Data/Shop/Icon"));
            return Add<VisualSpineUI>(icon, "spinePrefab", shopIconSpine, "parentID", Asset<BootstrapId>("Data/Shop/Icon"), "selfID", Asset<BootstrapId>("Data/Shop/IconSpine"));
        }

        private static ItemAmountDisplay ShopAmount(string name, Transform parent, string content)
        {
            GameObject go = Make(name, parent);
            // A named object whose one text shows the amount with the given content.
            return Add<ItemAmountDisplay>(go, "amountText", Text("Amount", go.transform, content));
        }

        /// <summary>The information modal's configurations that this menu's flows show.</summary>
        private static IEnumerable<string> ShopModals()
        {
            // The gold modal's button shows its gem price.
            yield return Modal(InformationModalConfigurer.InformationModalType.INSUFFICIENT_FUNDS_GOLD, "ModalInsufficientGold", true, "Dynamic");
            // The gem shortfall modal uses the get-gems button text; the purchasing-disabled modal
            // below has only an OK button text.
            yield return Modal(InformationModalConfigurer.InformationModalType.INSUFFICIENT_FUNDS_GEMS, "ModalInsufficientGems", true, "ButtonGetGems");
            yield return Modal(InformationModalConfigurer.InformationModalType.PURCHASING_DISABLED_FOR_FOCUS_GROUP, "ModalPurchasingDisabled", "ButtonOk");
        }

        /// <summary>
        /// The gold conversion that every funds check falls back on; too few gems send the player to the shop's gem section.
        /// It closes the upgrade window on the way (the popup that holds the upgrade cost, where the roster has one).
        /// </summary>
        private static void ShopScene(Transform canvas)
        {
            // If no popup holds an UpgradeCostDisplay, the upgrade id falls back to the
            // information modal's id.
            PopupID informationModal = Asset<PopupID>("Data/Popups/InformationModal");
            PopupID upgradeWindow = informationModal;
            // The search includes inactive objects, and if several popups hold a cost display, the
            // last one found wins.
            foreach (PopupRegistration popup in prefabs.GetComponentsInChildren<PopupRegistration>(true))
            {
                if (popup.GetComponentInChildren<UpgradeCostDisplay>(true) != null)
                {
                    upgradeWindow = popup.Identifier;
                }
            }

            GameObject converter = Make("FundConverter", canvas);
            // shopMenu must already be set by ShopMenu, or the launcher gets null.
            Add<MenuLauncher>(converter, "menuPrefab", shopMenu);
            // The scroller waits 0.2 s before scrolling to the GemSection element.
            Add<ShopRectScroller>(converter, "scrollTo", Asset<SceneElementReference>("Data/Shop/GemSection"), "timeBeforeScrolling", 0.2f);
            // The converter gets both modal ids along with the Dynamic placeholder and content.
            Add<FundConverter>(converter, "InformationModalId", informationModal, "upgradeModalId", upgradeWindow,
                "dynamicValueId", Placeholder("Dynamic"), "dynamicContentId", Content("Dynamic"));
        }
    }
}
