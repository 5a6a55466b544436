// Part of the engine stand-in: Unity IAP (UnityEngine.Purchasing) - products and the codeless IAPButton; the store answers unpaid unless the host says otherwise.
using System;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable = 0, NonConsumable = 1, Subscription = 2 }

	public enum PurchaseFailureReason
	{
		PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid,
		UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown
	}

	public class ProductDefinition
	{
		public ProductDefinition(string id, ProductType type) : this(id, id, type) { }
		public ProductDefinition(string id, string storeSpecificId, ProductType type) { this.id = id; this.storeSpecificId = storeSpecificId; this.type = type; }
		public string id { get; private set; }
		public string storeSpecificId { get; private set; }
		public ProductType type { get; private set; }
	}

	public class ProductMetadata
	{
		public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal localizedPrice)
		{
			localizedPriceString = priceString; localizedTitle = title; localizedDescription = description;
			isoCurrencyCode = currencyCode; this.localizedPrice = localizedPrice;
		}
		public string localizedPriceString { get; internal set; }
		public string localizedTitle { get; internal set; }
		public string localizedDescription { get; internal set; }
		public string isoCurrencyCode { get; internal set; }
		public decimal localizedPrice { get; internal set; }
	}

	public class Product
	{
		internal Product(ProductDefinition definition, ProductMetadata metadata) { this.definition = definition; this.metadata = metadata; }
		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; internal set; }
		public string transactionID { get; internal set; }
		public string receipt { get; internal set; }
	}

	/// <summary>The codeless IAP button a scene puts on a uGUI Button: a tap asks the store for the product and raises the matching event.</summary>
	[RequireComponent(typeof(Button))]
	public class IAPButton : MonoBehaviour
	{
		public enum ButtonType { Purchase, Restore }

		[Serializable] public class OnPurchaseCompletedEvent : UnityEvent<Product> { }
		[Serializable] public class OnPurchaseFailedEvent : UnityEvent<Product, PurchaseFailureReason> { }

		public string productId = "";
		public ButtonType buttonType = ButtonType.Purchase;
		public OnPurchaseCompletedEvent onPurchaseComplete = new OnPurchaseCompletedEvent();
		public OnPurchaseFailedEvent onPurchaseFailed = new OnPurchaseFailedEvent();

		void Start()
		{
			Button button = GetComponent<Button>();
			if (buttonType == ButtonType.Purchase && button != null) button.onClick.AddListener(PurchaseProduct);
		}

		public void PurchaseProduct()
		{
			if (buttonType != ButtonType.Purchase) return;
			// Every product is built as non-consumable with an empty price, the product id as
			// title and zero in USD, while Unity IAP takes type and metadata from the product
			// catalog and the store.
			Product product = new Product(new ProductDefinition(productId, ProductType.NonConsumable),
				new ProductMetadata("", productId, "", "USD", 0m));
			if (EngineHost.StorePaysPurchases)
			{
				product.transactionID = Guid.NewGuid().ToString("N");
				product.receipt = "{\"Store\":\"StandIn\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"" + productId + "\"}";
				Debug.Log("[Store] purchase of \"" + productId + "\" completed.");
				onPurchaseComplete.Invoke(product);
			}
			else
			{
				Debug.Log("[Store] purchase of \"" + productId + "\" failed: unpaid.");
				onPurchaseFailed.Invoke(product, PurchaseFailureReason.PaymentDeclined);
			}
		}
	}
}
