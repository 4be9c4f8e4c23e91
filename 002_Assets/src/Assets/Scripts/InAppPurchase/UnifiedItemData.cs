/*
 * Pairs a PlayFab store entry with its catalog entry. It picks the item's price from the store
 * entry's virtual-currency prices, checking the known currency codes in a fixed order.
 */
using System.Collections.Generic;
using UnityEngine;
using PlayFab.ClientModels;

namespace Assets.Scripts.InAppPurchase
{
	public partial class UnifiedItemData
	{
		public StoreItem StoreItem;
		public CatalogItem CatalogItem;

		public UnifiedItemData(StoreItem storeItem, CatalogItem catalogItem)
		{
			StoreItem = storeItem;
			CatalogItem = catalogItem;
		}

		/// <summary>
		/// With none of the known codes present, the result is the default pair: a null key and 0.
		/// Example: prices {SO: 50, PR: 10} give (PR, 10), because PR comes before SO in
		/// currencyKeys.
		/// </summary>
		public KeyValuePair<string, uint> GetCostPair()
		{
			KeyValuePair<string, uint> cost;

			if (TryGetCostPair(StoreItem.VirtualCurrencyPrices, out cost)) {
			}
			else if (TryGetCostPair(StoreItem.VirtualCurrencyPrices, out cost)) {
			}

			return cost;
		}

		/// <summary>
		/// The list order sets the priority when an item is priced in more than one currency.
		/// </summary>
		static List<string> currencyKeys = new List<string>() { "RM", "PR", "SO" };

		// The first of the known currencies the item is priced in.
		static bool TryGetCostPair(Dictionary<string, uint> prices, out KeyValuePair<string, uint> cost)
		{
			foreach (var key in currencyKeys)
			{
				uint amount;
				if (prices != null && prices.TryGetValue(key, out amount))
				{
					cost = new KeyValuePair<string, uint>(key, amount);
					return true;
				}
			}
			cost = default(KeyValuePair<string, uint>);
			return false;
		}
	}
}
