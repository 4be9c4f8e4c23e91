/*
 * Buys catalog items with virtual currency through PlayFab. PurchasingController gives it items
 * through AddItem and routes non-real-money purchases here. A purchase first checks funds locally,
 * then sends a PurchaseItem request at the catalog price. It reports the result through the
 * controller's Fire methods, so listeners get the same events as for real-money purchases.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;
using Assets.Scripts.Funding;
using Assets.Scripts.UI;
using RalneVia;
using Assets.Scripts.Utilities;
using Assets.External.Localization.Scripts.Localization.Core;
using Assets.External.Localization.Scripts.Localization.Data;

namespace Assets.Scripts.InAppPurchase
{
    public class SoftCurrencyPurchaser : DJBehaviour
	{
		Dictionary<string, CatalogItem> idLookUp = new Dictionary<string, CatalogItem>();

		[SingletonRef]
		LocalizationManager localizationManager;
		[ComponentRef]
		FundsChecker FundsChecker;
		[ComponentRef]
		PurchasingController PurchasingController;

		[SerializeField]
		private ContentId toastConfirmation;

		public void Purchase(PurchasableItem item)
		{
			Purchase (item.CatalogItem, item.PaymentCode);
		}

		/// <summary>
		/// A null item, such as one from an unknown id in the string overload, does nothing and
		/// raises no event.
		/// </summary>
		public void Purchase(CatalogItem item, string currencyIdentifier)
		{
			if (item != null) 
			{
				
				uint expectedPrice = 0;
				// A missing price in this currency leaves expectedPrice at 0, so the funds check
				// and the request both use 0.
				item.VirtualCurrencyPrices.TryGetValue (currencyIdentifier, out expectedPrice);
				// Only the code "PR" is checked against premium funds; any other code is checked
				// as soft funds.
				FundingType requiredFundingType = currencyIdentifier == "PR" ? FundingType.PREMIUM : FundingType.SOFT;
				bool hasEnoughFunds = FundsChecker.CheckIfHasEnoughFunds ((int)expectedPrice, requiredFundingType, null, true);
				if (hasEnoughFunds) 
				{
					// Sends the expected price and currency along with the catalog version and
					// item id of the catalog entry.
					var request = new PurchaseItemRequest(){ CatalogVersion = item.CatalogVersion, ItemId = item.ItemId, Price = (int)expectedPrice, VirtualCurrency = currencyIdentifier};
					PlayFabClientAPI.PurchaseItem(request, 
						result =>
						{
							Debug.Log("Purchasing item with id = " + item.ItemId + " was a success");

							// On success OnPurchaseEnded is raised twice: once here and once more
							// in FirePurchaseSucceededInstanceId below.
							PurchasingController.FirePurchaseSucceeded(item);

							if (toastConfirmation != null) {
								// The toast's dynamic placeholder is filled with the bundle's "SO"
								// amount, read when the localized text is built.
								var placeholderPairs = new Dictionary<PlaceholderId, Func<object>> { { PlaceholderId.Dynamic, () => item.Bundle.BundledVirtualCurrencies["SO"] } };
							
								var toastMessage = localizationManager.GetLocalizedTextString (toastConfirmation, placeholderPairs);

								Toaster.Toast (toastMessage);
							}

							PurchasingController.FirePurchaseSucceededInstanceId (result.Items [0].ItemInstanceId);

							Singletons.Get<BIManager> ().RecordItemPurchased (item, currencyIdentifier, (int)expectedPrice);
						},
						error =>
						{
							Debug.Log("There was an error purchasing item : " + error.GenerateErrorReport());

							PurchasingController.FirePurchaseFailed();
						});
				}
				else 
					PurchasingController.FirePurchaseFailed();
			}
		}

		public void Purchase(string id, string currencyIdentifier)
		{
			Debug.Log("Purchasing with soft currency.");
			CatalogItem item = null;
			idLookUp.TryGetValue (id, out item);

			Purchase (item, currencyIdentifier);
		}

		/// <summary>
		/// Add throws on a duplicate id, so Clear must run before the same items are added again.
		/// </summary>
		public void AddItem(string id, CatalogItem item)
		{
			idLookUp.Add (id, item);
		}

		public void Clear()
		{
			idLookUp.Clear ();
		}
	}
}
