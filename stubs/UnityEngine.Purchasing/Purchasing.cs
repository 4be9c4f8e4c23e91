// Stand-in for Unity IAP (UnityEngine.Purchasing): billing that answers unpaid. Initialization succeeds a frame later with the products the builder defined (plain metadata: USD, price 0);
// every purchase ends in OnPurchaseFailed(product, PaymentDeclined), except one that a test allowed beforehand with StandardPurchasingModule.TestApprovePurchase(productId), which goes to ProcessPurchase with a receipt.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
	public enum PurchaseProcessingResult { Complete, Pending }

	public interface IPurchasingModule { }
	public interface IExtensionProvider { }

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(string productId);
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
		internal static readonly HashSet<string> approved = new HashSet<string>();
		public static StandardPurchasingModule Instance() { return instance; }
		public static void TestApprovePurchase(string productId) { approved.Add(productId); }
	}

	public class ProductDefinition
	{
		/// <summary>
		/// The type argument is dropped in this stub; Unity's ProductDefinition keeps it and
		/// exposes it as its type property.
		/// </summary>
		public ProductDefinition(string id, string storeSpecificId, ProductType type) { this.id = id; this.storeSpecificId = storeSpecificId; }
		public ProductDefinition(string id, ProductType type) : this(id, id, type) { }
		public string id { get; private set; }
		public string storeSpecificId { get; private set; }
	}

	public class ProductMetadata
	{
		public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal localizedPrice)
		{
			localizedPriceString = priceString;
			localizedTitle = title;
			localizedDescription = description;
			isoCurrencyCode = currencyCode;
			this.localizedPrice = localizedPrice;
		}
		public string localizedPriceString { get; private set; }
		public string localizedTitle { get; private set; }
		public string localizedDescription { get; private set; }
		public string isoCurrencyCode { get; private set; }
		public decimal localizedPrice { get; private set; }
	}

	public class Product
	{
		internal Product(ProductDefinition definition) { this.definition = definition; metadata = new ProductMetadata("$0.00", definition.id, "", "USD", 0m); }
		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; private set; }
		internal string transactionID;
		public string receipt { get; internal set; }
	}

	public class ProductCollection
	{
		internal ProductCollection(Product[] products) { all = products; }
		public Product[] all { get; private set; }
		public Product WithID(string id) { return all.FirstOrDefault(p => p.definition.id == id); }
	}

	public class PurchaseEventArgs
	{
		internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
		public Product purchasedProduct { get; private set; }
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();
		/// <summary>
		/// The modules passed in are ignored in this stub, while Unity configures its stores from
		/// them.
		/// </summary>
		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }
		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			if (definitions.All(d => d.id != id)) { definitions.Add(new ProductDefinition(id, type)); }
			return this;
		}
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var controller = new StoreController(listener, builder.definitions.Select(d => new Product(d)).ToArray());
			Engine.Invoke(0, () =>
			{
				if (controller.products.all.Length == 0) { listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable); }
				else { listener.OnInitialized(controller, new Extensions()); }
			});
		}

		sealed class Extensions : IExtensionProvider { }

		sealed class StoreController : IStoreController
		{
			readonly IStoreListener listener;
			public StoreController(IStoreListener listener, Product[] products) { this.listener = listener; this.products = new ProductCollection(products); }
			public ProductCollection products { get; private set; }
			public void InitiatePurchase(string productId) { InitiatePurchase(products.WithID(productId) ?? new Product(new ProductDefinition(productId, ProductType.Consumable))); }
			public void InitiatePurchase(Product product)
			{
				Engine.Invoke(0, () =>
				{
					if (products.all.Contains(product) && StandardPurchasingModule.approved.Remove(product.definition.id))
					{
						product.transactionID = Guid.NewGuid().ToString("N");
						product.receipt = Receipt(product);
						// The result of ProcessPurchase is ignored here, so Pending changes
						// nothing; Unity keeps a pending purchase open until it is confirmed.
						listener.ProcessPurchase(new PurchaseEventArgs(product));
					}
					else { listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined); }
				});
			}

			static string Receipt(Product product)
			{
				string json = JsonConvert.SerializeObject(new
				{
					orderId = product.transactionID,
					packageName = Application.identifier,
					productId = product.definition.storeSpecificId,
					purchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
					purchaseState = 0,
					purchaseToken = product.transactionID
				});
				string payload = JsonConvert.SerializeObject(new { json, signature = "" });
				return JsonConvert.SerializeObject(new { Store = "GooglePlay", TransactionID = product.transactionID, Payload = payload });
			}
		}
	}
}
