/*
 * Presents daily deals as shop cards, each showing one entity that can be locked behind a player
 * level or marked purchased. DealsShop wraps each store item, registers it as a product and builds
 * its card. FormatShopCard then fills the card from the bundle's first item, the catalog custom
 * data and the card index. Each DealsShopCard rechecks its state when enabled, when its entity is
 * set and when deal availability changes. A click queues a confirmation popup, and the popup's
 * confirm callback starts the purchase and records the deal.
 */
using System;
using System.Collections.Generic;
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Battles.Entities.Data;
using Assets.Scripts.InAppPurchase;
using Assets.Scripts.Metagame;
using Assets.Scripts.UI.Popup;
using Asset.Scripts.InAppPurchase;
using RalneVia;
using RalneVia.DJLogging;
using HeliumMetagame.Actions;
using PlayFab.ClientModels;
using UnityEngine;

/// <summary>
/// Card for one deal. It keeps the deal ID and its slot in the player's deal availability list, and
/// it switches between the card, locked and purchased containers and sets whether the button
/// responds.
/// </summary>
public class DealsShopCard : ShopCard
{
    [SerializeField] private Assets.Scripts.UI.Metagame.EntitySelectionMenu.EntitySelectionEntries.EntitySelectionEntry entitySelectionEntry;
    [SerializeField] private LocalizedTextSetter levelLabel;
    [SerializeField] private TMPro.TextMeshProUGUI purchasedText;
    [SerializeField] private GameObject cardContainer;
    [SerializeField] private GameObject lockedContainer;
    [SerializeField] private GameObject purchasedContainer;

    [SerializeField] private Color unavaliableColor;
    [SerializeField] private Color defaultColor;

    private PurchasingController PurchasingController;

    private int Index;
    private string Id;
    /// <summary>
    /// A negative value means no level gate, and -1 stays until SetEntity assigns a level.
    /// </summary>
    private int UnlockLevel = -1;

    private void OnEnable()
    {
        // Cards that were never given an entity skip the refresh, but the subscription below still
        // runs.
        if (UnlockLevel >= 0)
        {
            UpdateLockedStatus();
        }

        ClientPlayerLoader.Player.UserReadOnlyData.DailyDealHistory.Value.Availability.OnChanged.UnityEvt += UpdateLockedStatus;
    }

    private void OnDisable()
    {
        ClientPlayerLoader.Player.UserReadOnlyData.DailyDealHistory.Value.Availability.OnChanged.UnityEvt -= UpdateLockedStatus;
    }

    /// <summary>
    /// Level, index and ID are stored before UpdateLockedStatus because it reads all three.
    /// </summary>
    public void SetEntity(Entity entity, int quantity, int unlockLevel, int index, string id)
    {
        UnlockLevel = unlockLevel;
        entitySelectionEntry.Set(entity, true, quantity);
        Index = index;
        Id = id;

        UpdateLockedStatus();
    }

    private void UpdateLockedStatus()
    {
        bool unlocked = true;

        if (UnlockLevel >= 0)
        {
            var playerLevel = HeliumMetagame.Util.StatGetter.GetValueByName(ClientPlayerLoader.Player.PlayerStatistics, "Level");
            // For example, UnlockLevel 5 with a Level stat of 4 gives locked: the locked container
            // shows, the card hides and the button stops responding.
            unlocked = playerLevel.Value >= UnlockLevel;
            cardContainer.SetActive(unlocked);
            lockedContainer.SetActive(!unlocked);
            GetComponent<ThemedButton>().interactable = unlocked;

            if (!unlocked)
            {
                levelLabel.AddReplacementAndUpdate(PlaceholderId.Dynamic, () => UnlockLevel);
            }
        }

        // This runs after the lock step, so for an unlocked card the purchased state decides which
        // container is visible.
        if (unlocked)
        {
            // The card counts as purchased only when the player's deal history has this card's ID
            // and the availability entry at Index is false. A history with a different ID leaves
            // the card purchasable.
            UpdatedPurchasedStatus(ClientPlayerLoader.Player.UserReadOnlyData.DailyDealHistory.Value.Id.value == Id &&
                !ClientPlayerLoader.Player.UserReadOnlyData.DailyDealHistory.Value.Availability.list[Index].value);
        }
    }

    private void UpdatedPurchasedStatus(bool purchased)
    {
        cardContainer.SetActive(!purchased);
        purchasedContainer.SetActive(purchased);
        GetComponent<ThemedButton>().interactable = !purchased;
    }
}

namespace Assets.Scripts.InAppPurchase
{
    public class DealsShop : ItemShop
    {
        [Header("PopUp Related"), Space]
        [SerializeField] private PopupID confirmDealPopUpId;

        [Header("Localization"), Space]
        [SerializeField] private ContentId premiumCostId;
        [SerializeField] private ContentId softCostId;

        /// <summary>
        /// Unlock level by card index: the first three cards have no gate and the next three need
        /// levels 5, 7 and 9. The index comes from the shop's card count, so it must stay below
        /// six.
        /// </summary>
        private List<int> levelRequirements = new List<int> { 0, 0, 0, 5, 7, 9 };

        [SingletonRef] private EntityDB entityDB;
        [SingletonRef] private Assets.Scripts.Metagame.MetagameSystem metagame;

        /// <summary>
        /// If the bundle is empty or its first item has no entity in the DB, the method logs an
        /// error and returns, leaving the card unformatted and without a click action.
        /// </summary>
        protected override void FormatShopCard(ShopCard card, PurchasableItem item, PlayfabItem playfabItem, int index)
        {
            var bundle = item.CatalogItem.Bundle;
            LogInfo(item.CatalogItem.CustomData);
            LogInfo(Metagame.ClientPlayerLoader.Player.UserReadOnlyData.DailyDealHistory.Value);
            Entity entity;

            if (bundle.BundledItems != null && bundle.BundledItems.Count > 0)
            {
                var itemId = bundle.BundledItems[0];
                if (entityDB.All.TryGetValue(itemId, out entity))
                {
                    // The quantity counts every bundled item ID, not just copies of the first one.
                    // The level comes from the card index, while ID and Index come from the
                    // catalog custom data.
                    var data = JsonUtility.FromJson<DailyDealBundleData>(item.CatalogItem.CustomData);
                    ((DealsShopCard)card).SetEntity(entity, bundle.BundledItems.Count, levelRequirements[index], data.Index, data.ID);
                }
                else
                {
                    DJLog.LogError("No entity found in DB for Playfab ID '%'.", item.CatalogItem.ItemId);
                    return;
                }
            }
            else
            {
                DJLog.LogError("Bundle '%' contains no items.", item.CatalogItem.ItemId);
                return;
            }

            var localizedTextSetter = card.itemHeader.GetComponent<LocalizedTextSetter>();
            if (localizedTextSetter != null)
            {
                if (entity.Localization != null && entity.Localization.DisplayNameContent != null)
                {
                    localizedTextSetter.ContentId = entity.Localization.DisplayNameContent;
                }
                else
                {
                    localizedTextSetter.ContentId = ContentId.Empty;
                    Debug.LogErrorFormat("Entity {0} does not have a display name localization.", entity.ID);
                }
            }

            var costTextSetter = card.itemCost.GetComponent<LocalizedTextSetter>();
            if (costTextSetter != null)
            {
                // Premium payment uses premiumCostId, and every other payment code, real money
                // included, uses softCostId.
                costTextSetter.ContentId = item.PaymentCode == LootEntryId.PREMIUM_CURRENCY ?
                    premiumCostId :
                    softCostId;

                costTextSetter.AddReplacementAndUpdate(PlaceholderId.Dynamic, () =>
                {
                    // The price is read under the premium key for premium items and under the soft
                    // key otherwise, so VirtualCurrencyPrices must hold that key.
                    return item.CatalogItem.VirtualCurrencyPrices[item.PaymentCode == LootEntryId.PREMIUM_CURRENCY ? LootEntryId.PREMIUM_CURRENCY : LootEntryId.SOFT_CURRENCY];
                });
            }

            card.PurchasableItem = item;
            // The click only opens the confirmation popup; the purchase starts from the popup's
            // confirm callback.
            card.OnClickAction = () => ShowDealModalConfirmationPopUp(item, bundle);
        }

        private void ShowDealModalConfirmationPopUp(PurchasableItem purchasableItem, CatalogItemBundleInfo bundleInfo)
        {
            Singletons.Depend<PopupManager>(manager =>
                manager.QueuePopup(confirmDealPopUpId,
                    popup => popup.GetComponent<DealModal>().Initialize(bundleInfo, purchasableItem, () => OnPurchaseClicked(purchasableItem))));
        }

        protected override void GenerateProducts(List<UnifiedItemData> items)
        {
            foreach (var item in items)
            {
                var purchasableItem = new PurchasableItem(item);
                AddProduct(purchasableItem, item.CatalogItem);
                GenerateShopCard(purchasableItem);
            }
        }

        public override void OnPurchaseClicked(PurchasableItem item)
        {
            // The base call starts the store purchase first. The daily deal action then runs with
            // the ID and Index parsed from the catalog custom data.
            base.OnPurchaseClicked(item);
            var data = JsonUtility.FromJson<DailyDealBundleData>(item.CatalogItem.CustomData);
            var purchaseAction = new PurchaseDailyDealAction(data.ID, data.Index);
            metagame.ExecuteAction(purchaseAction);
        }
    }

    /// <summary>
    /// Shape of the catalog custom data JSON: the deal ID and its slot in the availability list.
    /// </summary>
    internal class DailyDealBundleData
    {
        public string ID;
        public int Index;
    }
}
