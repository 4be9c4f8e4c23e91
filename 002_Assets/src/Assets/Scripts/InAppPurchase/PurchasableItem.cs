/*
 * Wraps a catalog item with its cost, payment code and a real-money flag, built either from
 * explicit values or from a UnifiedItemData cost pair.
 */
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Assets.Scripts.InAppPurchase
{
    public class PurchasableItem
    {
        [HideInInspector] public float ItemCost;
        [HideInInspector] public bool PurchasableWithRealMoney;
        [HideInInspector] public CatalogItem CatalogItem;
        [HideInInspector] public string PaymentCode;

        public PurchasableItem(float cost, bool purchasableWithRealMoney, CatalogItem catalogItem, string paymentCode)
        {
            ItemCost = cost;
            PurchasableWithRealMoney = purchasableWithRealMoney;
            CatalogItem = catalogItem;
            PaymentCode = paymentCode;
        }

        public PurchasableItem(UnifiedItemData itemData)
        {
            // The pair's key is the payment code and its value is the cost. For example, a
            // PREMIUM_CURRENCY pair with 50 gives cost 50, code PREMIUM_CURRENCY and no real
            // money.
            var priceType = itemData.GetCostPair();
            ItemCost = priceType.Value;
            PurchasableWithRealMoney = priceType.Key == LootEntryId.REAL_MONEY;
            CatalogItem = itemData.CatalogItem;
            PaymentCode = priceType.Key;
        }
    }
}
