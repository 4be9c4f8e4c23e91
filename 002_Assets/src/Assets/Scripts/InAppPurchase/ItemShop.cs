/*
 * Base for shops that load a store's items, register them as products and build one UI card per
 * item. On Start it takes the PurchasingController on the same object, subscribes to its
 * IAP-initialized event and loads the configured store. Subclasses hook in by sorting items,
 * generating products and cards, and formatting each card. Prices are reformatted once the
 * controller reports initialization.
 */
using System.Collections.Generic;
using RalneVia;
using PlayFab.ClientModels;
using UnityEngine;

namespace Assets.Scripts.InAppPurchase
{
    /// <summary>
    /// Payment codes and loot group keys; DealsShop uses the payment codes as keys into catalog
    /// price maps.
    /// </summary>
    public class LootEntryId
    {
        public const string SOFT_CURRENCY     = "SO";
        public const string PREMIUM_CURRENCY  = "PR";
        public const string REAL_MONEY        = "RM";   // Real money

        public const string COMMON_ITEMS      = "CommonItems";
        public const string RARE_ITEMS        = "RareItems";
        public const string EPIC_ITEMS        = "EpicItems";
        public const string LEGENDARY_ITEMS   = "LegendaryItems";
    }

    public abstract partial class ItemShop : DJBehaviour
    {
        [SerializeField] private StoreReference storeId;
        [SerializeField] private GameObject shopCardPrefab;
        [SerializeField] private GameObject cardContainer;

        [HideInInspector]
        public PurchasingController PurchasingController;

        [SerializeField] protected PlayfabItemList playfabItemList;

        /// <summary>
        /// Running count of cards generated so far, passed to FormatShopCard as the card index.
        /// </summary>
        private int cardCount;
        protected List<GameObject> currentElementsInUI = new List<GameObject>();

        protected ItemShop()
        {
            currentElementsInUI = new List<GameObject>();
        }

        void Start()
        {
            PurchasingController = GetComponent<PurchasingController>();
            // The handler is subscribed before GetNewStore, so it is in place before Initialize
            // runs.
            PurchasingController.OnUnityIAPInitialized += OnUnityIAPInitialized;
            GetNewStore(storeId);
        }

        /// <summary>
        /// The order matters: the controller and UI are cleared, items are fetched and sorted,
        /// products are registered and cards built, and only then is the controller initialized
        /// with the same list.
        /// </summary>
        public void GetNewStore(StoreReference id)
        {
            PurchasingController.Clear();

            ClearUI();
            var store = Singletons.Get<StoreRetriever>();
            List<UnifiedItemData> items = store.RetrieveUnifiedItems(id);

            // The list is passed by ref so an override can replace it, not just reorder it.
            SortItems(ref items);
            GenerateProducts(items);
            PurchasingController.Initialize(items);
        }

        /// <summary>
        /// Generates the products based on items. Subclasses may override.
        /// </summary>
        protected virtual void GenerateProducts(List<UnifiedItemData> items) { }

        protected virtual void AddProduct(PurchasableItem PurchasableItem, CatalogItem item)
        {
            PurchasingController.AddProduct(PurchasableItem, item);
        }

        /// <summary>
        /// Sorts the items. Subclasses may override.
        /// </summary>
        protected virtual void SortItems(ref List<UnifiedItemData> items) { }

        /// <summary>
        /// Reformats the localized prices in the store. Subclasses may override.
        /// </summary>
        protected virtual void ReformatLocalizedPrices() { }

        protected virtual void FormatUI() { }

        public virtual void ClearUI() { }

        /// <summary>
        /// Each card is tracked in currentElementsInUI and formatted with the current count before
        /// the count goes up, so the first card gets index 0.
        /// </summary>
        protected void GenerateShopCard(PurchasableItem PurchasableItem)
        {
            PlayfabItem playfabItem = playfabItemList.FindByName(PurchasableItem.CatalogItem.ItemId);

            var instance = Instantiate(shopCardPrefab, cardContainer.transform);

            currentElementsInUI.Add(instance);

            var card = instance.GetComponent<ShopCard>();
           
            FormatShopCard(card, PurchasableItem, playfabItem, cardCount);
            cardCount++;
        }

        protected abstract void FormatShopCard(ShopCard card, PurchasableItem item, PlayfabItem playfabItem, int index);

        public void OnUnityIAPInitialized()
        {
            ReformatLocalizedPrices();
        }

        public void PrintMetaData()
        {
            PurchasingController.PrintMetaData();
        }

        /// <summary>
        /// Starts the purchase through the controller. DealsShop calls this before it records its
        /// deal.
        /// </summary>
        public virtual void OnPurchaseClicked(PurchasableItem item)
        {
            Debug.Log("In OnPurchaseClicked, id = " + item.CatalogItem.ItemId);
            PurchasingController.Purchase(item);
        }
    }
}
