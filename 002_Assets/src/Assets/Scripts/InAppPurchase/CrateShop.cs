/*
 * Fills shop cards for crate products and sends a card click through a confirmation popup to the
 * purchase. GenerateProducts wraps each catalog entry in a PurchasableItem, registers it and asks
 * the base shop for a card, which FormatShopCard then styles. The card's name, price and minimum
 * card count come from the item, its PlayfabItem and a built-in table of crate contents keyed by
 * catalog item id. A click queues the confirmation popup, whose confirm action first shows the
 * crate screen and then calls the base purchase handler.
 */
using System;
using System.Collections.Generic;
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Core;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Metagame.Crates;
using Assets.Scripts.UI.Popup;
using RalneVia;
using RalneVia.DJLogging;
using HeliumMetagame.DataModels;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.Events;
using DJLog = RalneVia.DJLogging.DJLog;

namespace Assets.Scripts.InAppPurchase
{
    public class CrateShop : ItemShop
    {

        [SerializeField]
        private PopupID confirmCratePurchasePopupId;

        [SerializeField]
        private PlaceholderId rarityPlaceholder;

        [SingletonRef]
        private CrateOpener opener;
        [SingletonRef]
        private LocalizationManager localizationManager;
        
        /// <summary>
        /// Crate contents keyed by catalog ItemId. When a card has an amount text setter,
        /// FormatShopCard hides any card whose id is missing here, and the click handler looks the
        /// id up again with the indexer.
        /// </summary>
        private readonly Dictionary<string, CrateDefinition> mockCrateDefinitions = new Dictionary<string, CrateDefinition>()
        {
            { "SmugglerCrate",  new CrateDefinition {
                Contents = new LootEntryDefinition[]
                {
                    new LootEntryDefinition { Entry = "SO", Type = LootType.Currency, Min = 250 },
                    new LootEntryDefinition { Entry = "CommonItems", Type = LootType.LootTable, Min = 60 },
                    new LootEntryDefinition { Entry = "RareItems", Type = LootType.LootTable, Min = 5 },
                    new LootEntryDefinition { Entry = "EpicItems", Type = LootType.LootTable, Min = 5 },
                }
             }},
            { "CaptainCrate",  new CrateDefinition() {
                Contents = new LootEntryDefinition[]
                {
                    new LootEntryDefinition { Entry = "SO", Type = LootType.Currency, Min = 450 },
                    new LootEntryDefinition { Entry = "CommonItems", Type = LootType.LootTable, Min = 120 },
                    new LootEntryDefinition { Entry = "RareItems", Type = LootType.LootTable, Min = 10 },
                    new LootEntryDefinition { Entry = "EpicItems", Type = LootType.LootTable, Min = 10 },
                }
             }},
            { "CommanderCrate",  new CrateDefinition() {
                Contents = new LootEntryDefinition[]
                {
                    new LootEntryDefinition { Entry = "SO", Type = LootType.Currency, Min = 750 },
                    new LootEntryDefinition { Entry = "CommonItems", Type = LootType.LootTable, Min = 180 },
                    new LootEntryDefinition { Entry = "RareItems", Type = LootType.LootTable, Min = 25 },
                    new LootEntryDefinition { Entry = "EpicItems", Type = LootType.LootTable, Min = 25 },
                }
             }},
        };

        public CrateShop() {}

        protected override void FormatShopCard(ShopCard card, PurchasableItem item, PlayfabItem playfabItem, int index)
        {
            LocalizedTextSetter nameSetter = card.itemHeader.GetComponent<LocalizedTextSetter>();

            if (nameSetter != null) {
                nameSetter.ContentId = playfabItem.NameContent;
            }
            
            LocalizedTextSetter costSetter = card.itemCost.GetComponent<LocalizedTextSetter>();
            // The price is formatted once with N0 (thousands separators, no decimals) and
            // captured, so the placeholder lambda returns a fixed string instead of reformatting
            // on each update.
            string localizedCost = this.localizationManager.GetLocalizedStringFromNumber(item.ItemCost, "N0");
            
            if (costSetter != null) {
                costSetter.AddReplacementAndUpdate(PlaceholderId.Dynamic, () => localizedCost);

            }
            
            LocalizedTextSetter amountSetter = card.itemAmount.GetComponent<LocalizedTextSetter>();

            if (amountSetter != null)
            {
                // The amount is the sum of Min over the three item loot tables, with currency
                // excluded: SmugglerCrate gives 60 + 5 + 5 = 70, CaptainCrate 140 and
                // CommanderCrate 230.
                if (this.mockCrateDefinitions.TryGetValue(item.CatalogItem.ItemId, out CrateDefinition crateDefinition))
                {
                    int minCardCount = crateDefinition.GetMinLootCount(new string[] {"CommonItems", "RareItems", "EpicItems"});
                    string localizedAmount = this.localizationManager.GetLocalizedStringFromNumber(minCardCount, "N0");
                    amountSetter.LocalPlaceholderMap[this.rarityPlaceholder] = () => 2;
                    amountSetter.AddReplacementAndUpdate(PlaceholderId.Dynamic, 
                        () => localizedAmount
                    );
                }
                else
                {
                    // A card with no crate definition is deactivated and left before any click
                    // action or artwork is assigned, so it never gets a purchase handler.
                    DJLog.LogError("No crate definition found for '%'. Skipping card creation.", item.CatalogItem.ItemId);
                    card.gameObject.SetActive(false);
                    return;
                }
            }

            card.PurchasableItem = item;
            // The definition is looked up again by ItemId when the card is clicked, and the lambda
            // captures this card's own item and playfabItem.
            card.OnClickAction = (() =>
            {
                this.ShowCratePurchaseConfirmationPopup(item,
                    this.mockCrateDefinitions[item.CatalogItem.ItemId], playfabItem);
            });
            
            // A skeleton animation takes precedence over the static sprite, and the skin is
            // applied only when the item's SetSkin flag is on.
            if (playfabItem.SkeletonDataAsset != null)
            {
                card.SetAnimation(playfabItem.SkeletonDataAsset);

                if (playfabItem.SetSkin)
                    card.SetSkin(playfabItem.Skin);
            }
            else
                card.SetImage(playfabItem.Sprite);
        }

        private void ShowCratePurchaseConfirmationPopup(PurchasableItem purchasableItem, CrateDefinition crateDefinition,PlayfabItem playfabItem)
        {
            // Depend defers the work until a PopupManager is available. The modal is initialized
            // inside the callback passed to QueuePopup, and its confirm action opens the crate
            // screen by the PlayfabItem's name before calling OnPurchaseClicked.
            this.Singletons.Depend<PopupManager>(manager =>
                {
                    manager.QueuePopup(this.confirmCratePurchasePopupId,
                        popup =>
                        {
                            popup.GetComponent<CratePurchaseModalUI>().Initialize(
                                purchasableItem,
                                crateDefinition,
                                playfabItem,
                                new UnityAction(() => { this.opener.ShowCrateScreen(playfabItem.name);this.OnPurchaseClicked(purchasableItem); })
                            );
                        }
                    );
                }
            );
            
        }

        protected override void GenerateProducts(List<UnifiedItemData> items)
        {
        
            // Each entry becomes one PurchasableItem, registered with its catalog item through
            // AddProduct before GenerateShopCard builds the card that FormatShopCard styles.
            foreach (UnifiedItemData data in items)
            {
                PurchasableItem item = new PurchasableItem(data);
                AddProduct(item, data.CatalogItem);
                GenerateShopCard(item);
            }
        }
    }
}
