/*
 * Loads PlayFab store listings during loading and serves them joined with catalog data. As a
 * LoadingBlocker it requests every referenced store at once and calls Ready after all requests
 * have answered, whether they succeeded or failed. RetrieveUnifiedItems then pairs each store
 * entry with its CatalogItem from CatalogRetriever and drops entries the catalog lacks.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;
using RalneVia;
using RalneVia.SingletonSystem;
using Assets.Scripts.Loading;
using Assets.Scripts.Utilities.Extensions;

namespace Assets.Scripts.InAppPurchase
{
	public class StoreRetriever : LoadingBlocker, Singleton
	{
		[SerializeField]
		StoreReference[] storeReferences;

		[SerializeField]
		string catalogVersion;

		Dictionary<StoreReference, List<StoreItem>> stores;

		bool getting = false;

		int remaining;

		protected override void Awake()
		{
			base.Awake();

			// A new instance replaces an older one: the older one is unregistered and destroyed,
			// so the latest loaded object's settings apply.
			var existingRetriever = Singletons.TryGet<StoreRetriever> ();
			if (existingRetriever != null) {
				Singletons.Remove<StoreRetriever> ();
				Destroy (existingRetriever.gameObject);
			}

			Singletons.Register<StoreRetriever> (this);
			DontDestroyOnLoad (gameObject);
			CacheStore();
		}


		public void CacheStore()
		{
			Assert(!getting, "We're already getting the stores!");

			stores = new Dictionary<StoreReference, List<StoreItem>>();
			getting = true;
			// Decremented once per reply, success or error.
			remaining = storeReferences.Length;

			foreach (var storeID in storeReferences)
			{
				// The asset's name is the store id sent to PlayFab.
				GetStoreItemsRequest request = new GetStoreItemsRequest { CatalogVersion = catalogVersion, StoreId = storeID.name };
				PlayFabClientAPI.GetStoreItems(request, success =>
                    {
                        // Only successful replies add an entry; a failed store has none in the
                        // cache.
                        stores[storeID] = success.Store;
                        RecievedStore();
                    },
					error => {
                        LogError("Error getting store % at catalog version % - %", storeID, catalogVersion, JsonUtility.ToJson(error));
						RecievedStore();
					});
			}
		}

		private void RecievedStore()
		{
			remaining--;

			// Fires only after the last reply, so readiness means every request answered, not that
			// every store loaded.
			if (remaining == 0)
				Ready();
		}

		public List<UnifiedItemData> RetrieveUnifiedItems(StoreReference storeID)
		{
			var retriever = Singletons.TryGet<CatalogRetriever> ();
			Assert (retriever != null, "Catalog retriever didn't exist! It's supposed to be created on game initialization");

			var catalog = retriever.Catalog;

			Assert(stores != null, "Stores have not been cached yet! They are supposed to be cached when loading the metagame.");
			Assert (catalog != null, "Catalog has not been cached yet! It is supposed to be cached on game initialization.");

			// A store with no cached entry gives an empty list instead of null.
			var storeItems = stores.VGet(storeID, null) ?? new List<StoreItem>();

			var unifiedItems = new List<UnifiedItemData>();

			foreach (var storeItem in storeItems)
			{
				// Linear search of the catalog for each store item, so the cost grows with store
				// size times catalog size.
				var item = catalog.FirstOrDefault (c => c.ItemId == storeItem.ItemId);

				if (item == null)
				{
					LogError("Unable to find store item % in catalog version %", storeItem.ItemId, catalogVersion);
					continue;
				}

				unifiedItems.Add(new UnifiedItemData(storeItem, item));
			}

			return unifiedItems;
		}

		public List<StoreItem> RetrieveStoreItems(StoreReference storeID)
		{
			Assert(stores != null, "Stores have not been cached yet! They are supposed to be cached when loading the metagame.");

			// Unlike RetrieveUnifiedItems, this returns the raw list, or null for a store with no
			// cached entry.
			return stores.VGet(storeID, null);
		}
	}
}
