/*
 * Connects the shop to Unity IAP for real-money items and to SoftCurrencyPurchaser for
 * virtual-currency items. A shop calls AddProduct for each item. That fills idLookUp, passes the
 * item on to SoftCurrencyPurchaser and registers real-money items on the ConfigurationBuilder.
 * Initialize then stores the catalog and starts Unity IAP only if a real-money product was added.
 * Unity IAP calls back OnInitialized and ProcessPurchase, and ProcessPurchase hands receipts to
 * IAPValidator. Results are reported through the Fire methods: each raises a specific event and
 * then OnPurchaseEnded, which DelayedPurchase uses to hide its blocker popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using RalneVia;
using RalneVia.Utils;
using Assets.Scripts.UI.Popup;
using Assets.Scripts.Utilities;
using PlayFab.ClientModels;
using UnityEngine.Events;

namespace Assets.Scripts.InAppPurchase
{
	public class PurchasingController : DJBehaviour, IStoreListener
	{
		[SerializeField]
		private PopupID InformationModalId;
		
		/// <summary>
		/// Set by OnInitialized and nulled by Clear; while it is null, IsUnityIAPInitialized is
		/// false.
		/// </summary>
		public IStoreController Controller;
		ConfigurationBuilder builder;
		/// <summary>
		/// The item that ProcessPurchase last resolved. The parameterless FirePurchaseSucceeded
		/// reports it, so it must be set before that call.
		/// </summary>
		CatalogItem purchasedItem;

		private List<UnifiedItemData> catalog;

		/// <summary>
		/// Maps catalog ItemId to CatalogItem for every added product, real-money or not, and
		/// ProcessPurchase resolves store product ids through it. Add throws on a duplicate ItemId,
		/// so Clear must run before a second set of products is added.
		/// </summary>
		private Dictionary<string, CatalogItem> idLookUp = new Dictionary<string, CatalogItem>();

		public System.Action OnUnityIAPInitialized;
		public System.Action<CatalogItem> OnPurchaseSucceeded;
		public System.Action<string> OnPurchaseSucceededInstanceId;
		public System.Action OnPurchaseFailedEvent;
		public System.Action OnPurchaseEnded;

		IAPValidator iapValidator;
		SoftCurrencyPurchaser softPurchaser;

		/// <summary>
		/// Becomes true only when AddProduct sees a real-money item. Without one, Initialize skips
		/// Unity IAP and Controller stays null.
		/// </summary>
		private bool initializeUnityIAP = false;
        
		[SingletonRef]
		private VersionedCloudScript versionedCloudScript;

		[SingletonRef]
		private PopupManager popupManager;

		[SerializeField]
		private PopupID blockerPopup;

		protected override void Awake()
		{
			base.Awake();

			// The builder must exist before AddProduct, because products are registered on it
			// ahead of UnityPurchasing.Initialize.
			builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

			iapValidator = GetComponent<IAPValidator>();
			softPurchaser = GetComponent<SoftCurrencyPurchaser>();
		}

		/// <summary>
		/// True only when the controller, which arrives through OnInitialized, and the catalog,
		/// which arrives through Initialize, are both present.
		/// </summary>
		public bool IsUnityIAPInitialized
		{
			get 
			{
				if (Controller == null)
				{
					Debug.Log("IsInitialized false, controller was null");
					return false;
				}
 
				if (catalog == null)
				{
					Debug.Log("IsInitialized false, catalog was null");
					return false;
				}
				return true;
			}
		}

		public void Initialize(List<UnifiedItemData> items)
		{
			catalog = items;

			// Must come after every AddProduct call, since the builder holds only the products
			// added so far and initializeUnityIAP is set there.
			if(initializeUnityIAP && builder != null)
			{
				Debug.Log ("Calling UnityPurchasing.Initialize.");
				UnityPurchasing.Initialize (this, builder);
			}
		}

        public void AddProduct(PurchasableItem PurchasableItem, CatalogItem item)
        {
			if(PurchasableItem.PurchasableWithRealMoney)
			{
				initializeUnityIAP = true;
				// Registered as a consumable under its catalog ItemId. That is the id
				// ProcessPurchase later looks up in idLookUp.
				builder.AddProduct(item.ItemId, ProductType.Consumable);
			} 
			idLookUp.Add (item.ItemId, item);
		
			if (softPurchaser != null)
				softPurchaser.AddItem (item.ItemId, item);
        }

		public void OnInitialized(IStoreController cont, IExtensionProvider exten)
		{
			Debug.Log("InOnInitialzed, unity IAP");

			Controller = cont;

			OnUnityIAPInitialized.Fire();
		}

		public void OnInitializeFailed(InitializationFailureReason error) 
		{
			Debug.Log("OnInitializeFailed InitializationFailureReason: " + error);
		}

		public void OnPurchaseFailed(Product product, PurchaseFailureReason reason) {
			Debug.Log(string.Format ("OnPurchaseFailed: Fail. Product: '{0}', PurchaseFailureReason: {1}",product.definition.storeSpecificId, reason));

			// Failure goes through the shared path so that OnPurchaseEnded listeners, such as
			// HideBlocker, still run.
			FirePurchaseFailed();
		}

		private void OnPlayFabError(global::PlayFab.PlayFabError error)
		{
			Debug.Log ("Error : " + JsonUtility.ToJson(error));
		}

		/// <summary>
		/// Every path returns Complete, so Unity IAP treats the transaction as finished once this
		/// returns. Further handling is left to IAPValidator.
		/// </summary>
		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs purchaseArgs)
		{
			Debug.Log ("In ProcessPurchase");

			if (!IsUnityIAPInitialized)
			{
				Debug.Log ("Returning because IAP not initialized");
				return PurchaseProcessingResult.Complete;
			} 

			var product = purchaseArgs.purchasedProduct;

			// When the id is unknown, TryGetValue writes null into purchasedItem, so an item from
			// an earlier purchase is not carried over.
			idLookUp.TryGetValue(product.definition.id, out purchasedItem);

			if (purchasedItem == null) {
				Debug.Log ("PurchasedItem was null");
			}

			// Runs before the product and receipt checks, so the recorded purchases include ones
			// that are then dropped.
			Singletons.Get<BIManager> ().RecordIAP (product, purchasedItem, "SHOP");

			if (product == null) {
				
				
				Debug.LogWarning("Attempted to proccess purchase with unknown product.");

				return PurchaseProcessingResult.Complete;

			}

			if (string.IsNullOrEmpty(product.receipt)) {
				

				Debug.LogWarning("Attempted to process purchase with no reciept.");

				return PurchaseProcessingResult.Complete;

			}

			if (iapValidator != null)
			{
				iapValidator.Validate (product);
			}
			else
			{
				Debug.LogError("You need to add a IAPValidator compnent to stores doing real money purchases.");
			}

			return PurchaseProcessingResult.Complete;
		}

		public void Purchase(PurchasableItem item)
		{
			Debug.Log("In Purchase, id = " + item.CatalogItem.ItemId);
			
			if (item.PurchasableWithRealMoney)
			{
				var inFocusGroup = true;

				if (inFocusGroup)
				{
					// For real-money items, shows the information modal with the focus-group
					// message and a no-op action, then returns without contacting the store.
					popupManager.QueuePopup(InformationModalId, popup =>
					{
						popup.GetComponent<InformationModalConfigurer>().Configure(InformationModalConfigurer.InformationModalType.PURCHASING_DISABLED_FOR_FOCUS_GROUP, new UnityAction[] { () => { } });
					});

					return;
				}



				if (!IsUnityIAPInitialized)
				{
					Debug.Log("IsInitialized is false, not allowing purchasing, returning");
					return;
				}

				// The purchase starts inside the blocker popup's callback, so the popup is up
				// before the store is called.
				popupManager.QueuePopup(blockerPopup, popup =>
				{
					StartCoroutine(DelayedPurchase(item.CatalogItem.ItemId));
				});
			} 

			else if (softPurchaser != null)
				softPurchaser.Purchase(item);
		}

		IEnumerator DelayedPurchase(string item)
		{
			// Subscribed before the store call so that the next OnPurchaseEnded hides the blocker.
			// HideBlocker unsubscribes itself, so it runs once per subscription.
			OnPurchaseEnded += HideBlocker;

			// Waits 0.1 seconds of scaled game time before calling the store.
			yield return new WaitForSeconds (0.1f);

			Controller.InitiatePurchase(item);
		}

		private void HideBlocker()
		{
			LogInfo("Hiding blocker popup.");
			popupManager.HidePopup(blockerPopup);
			OnPurchaseEnded -= HideBlocker;
		}

		public void PrintMetaData()
		{
			Debug.Log ("In PrintMetaData");

			if(Controller != null)
			{
				var products = Controller.products.all;

				foreach(var product in products)
				{
					Debug.Log(product.metadata.localizedTitle);
					Debug.Log(product.metadata.localizedDescription);
					Debug.Log(product.metadata.localizedPriceString);
				}
			}
		}

		/// <summary>
		/// Returns to the state before any AddProduct: a fresh builder, empty lookups here and in
		/// SoftCurrencyPurchaser, and no controller, so IsUnityIAPInitialized becomes false.
		/// </summary>
		public void Clear()
		{
			builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

			if(catalog != null)
				catalog.Clear();

			if(idLookUp != null)
				idLookUp.Clear();

			if(softPurchaser != null)
				softPurchaser.Clear();

			Controller = null;

			purchasedItem = null;
		}

		/// <summary>
		/// Reports the item stored by the last ProcessPurchase. The overload below is for callers
		/// that already hold the item.
		/// </summary>
		public void FirePurchaseSucceeded()
		{
			OnPurchaseSucceeded.Fire(purchasedItem);

			OnPurchaseEnded.Fire();
		}

		public void FirePurchaseSucceeded(CatalogItem item)
		{
			OnPurchaseSucceeded.Fire(item);

			OnPurchaseEnded.Fire();
		}

        public void FirePurchaseSucceededInstanceId(string id)
        {
			OnPurchaseSucceededInstanceId.Fire(id);

			OnPurchaseEnded.Fire();
        }

		public void FirePurchaseFailed()
		{
			OnPurchaseFailedEvent.Fire();

			OnPurchaseEnded.Fire();
		}
	}
}
