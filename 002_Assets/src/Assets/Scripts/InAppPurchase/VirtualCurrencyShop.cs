/*
 * A shop that sells currency bundles. For each unified item it builds a PurchasableItem, passes it
 * to AddProduct and generates a card. FormatShopCard then fills the card's localized title, cost
 * and bundle amount, chooses a Spine animation or a sprite as the icon and wires the click to
 * OnPurchaseClicked. Items are ordered by the amount of the bundleCode currency each bundle
 * grants. ReformatLocalizedPrices replaces card costs with price strings from the Unity IAP
 * controller's products.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using RalneVia;
using Assets.Scripts.UI;
using Assets.Scripts.Utilities;
using UnityEngine.UI;
using TMPro;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine.Purchasing;
using Spine.Unity;
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.External.Localization.Scripts.Localization.Core;

namespace Assets.Scripts.InAppPurchase
{
	public class VirtualCurrencyShop : ItemShop
	{
		/// <summary>
		/// Each item's bundle must grant this currency, since the sort reads it by key and a
		/// missing key throws.
		/// </summary>
		[SerializeField]
		string bundleCode;

		string premiumCurrencyCode = "PR";
		string softCurrencyCode = "SO";
		string realValueCode = "RM";

		/// <summary>
		/// Placeholder that the cost text and the amount text each replace with their value.
		/// </summary>
		[SerializeField]
		PlaceholderId dynamicValueId;

		protected override void SortItems(ref List<UnifiedItemData> items)
		{
			// Ascending order, so the smallest bundle comes first.
			items = items.OrderBy(x => x.CatalogItem.Bundle.BundledVirtualCurrencies[bundleCode]).ToList();
		}

		protected override void FormatShopCard(ShopCard card, PurchasableItem item, PlayfabItem playfabItem, int index)
		{
			LocalizedTextSetter titleLocalizedSetter = card.itemHeader.GetComponent<LocalizedTextSetter>();

			if (titleLocalizedSetter != null) {
				titleLocalizedSetter.ContentId = playfabItem.NameContent;
			}

			LocalizedTextSetter costLocalizedSetter = card.itemCost.GetComponent<LocalizedTextSetter>();

			if (costLocalizedSetter != null) {
				float itemCost = item.ItemCost;

				// Real-money prices are held in hundredths; for example, 499 is shown as 4.99.
				if (item.PaymentCode == realValueCode) {
					itemCost /= 100f;
				}

				// The lambda captures itemCost, so the text shows the value computed here.
				costLocalizedSetter.AddReplacementAndUpdate (dynamicValueId, () => itemCost);
			}

			LocalizedTextSetter amountLocalizedSetter = card.itemAmount.GetComponent<LocalizedTextSetter>();

			if (amountLocalizedSetter != null) {
				// The premium amount is used when a bundle grants both currencies; with neither,
				// the card shows 0.
				uint amount = 0;
				if (item.CatalogItem.Bundle.BundledVirtualCurrencies.ContainsKey (premiumCurrencyCode)) {
					amount = item.CatalogItem.Bundle.BundledVirtualCurrencies [premiumCurrencyCode];
				}
				else if (item.CatalogItem.Bundle.BundledVirtualCurrencies.ContainsKey (softCurrencyCode)) {
					amount = item.CatalogItem.Bundle.BundledVirtualCurrencies [softCurrencyCode];
				}
				amountLocalizedSetter.AddReplacementAndUpdate (dynamicValueId, () => amount);
			}

			card.PurchasableItem = item;

			card.OnClickAction = () => OnPurchaseClicked (item);

			//Assign appropriate image
			if (playfabItem.SkeletonDataAsset != null) {
				card.SetAnimation (playfabItem.SkeletonDataAsset);
				if (playfabItem.SetSkin)
					card.SetSkin (playfabItem.Skin); 
				if (playfabItem.SetAnimation)
					card.SetAnimationState (playfabItem.Animation, playfabItem.LoopAnimation);
			}
			else {
				card.SetImage (playfabItem.Sprite, true);
			}
		}

		protected override void ReformatLocalizedPrices()
		{
			// Requires Controller to be set. Cards are walked in UI order while products are taken
			// from the controller in their own order, and the index advances only for cards that
			// have a cost setter.
			var products = PurchasingController.Controller.products.all;

			int index = 0;
			foreach (var item in currentElementsInUI) {
				ShopCard card = item.GetComponent<ShopCard> ();

				LocalizedTextSetter costLocalizedSetter = card.itemCost.GetComponent<LocalizedTextSetter> ();

				if (costLocalizedSetter != null) {

					string costText = products [index].metadata.localizedPriceString;

					costLocalizedSetter.AddReplacementAndUpdate (dynamicValueId, () => costText);
					index++;
				}
			}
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

		public override void ClearUI()
		{
			// Elements that are already destroyed compare equal to null under Unity's equality and
			// are skipped. The list is cleared afterwards so that no stale references remain.
			for (int i = 0; i < currentElementsInUI.Count; i++)
			{
				GameObject element = currentElementsInUI[i];

				if(element != null)
					Destroy(element);
			}

			currentElementsInUI.Clear();
		}
	}
}
