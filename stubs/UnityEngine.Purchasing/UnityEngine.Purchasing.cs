// Stand-in for Unity IAP and its stores, a billing service: what AbstractIAPManager calls. It answers unpaid.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing {
	public enum ProductType { Consumable, NonConsumable }
	public enum InitializationFailureReason { NoProductsAvailable }
	public enum PurchaseFailureReason { PaymentDeclined }
	public enum PurchaseProcessingResult { Complete }

	public interface IStoreListener {
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
		void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
	}

	public interface IStoreController {
		ProductCollection products { get; }
		void InitiatePurchase(Product product, string payload = null);
	}

	public interface IExtensionProvider { T GetExtension<T>(); }
	public interface IAppleExtensions { void RestoreTransactions(Action<bool> callback); }
	public class ProductDefinition { public string id, storeSpecificId; public ProductType type; }
	public class ProductMetadata { public string localizedPriceString; }
	/// <summary>
	/// Returns null in this stub, whereas Unity IAP returns the standard purchasing module
	/// instance.
	/// </summary>
	public class StandardPurchasingModule { public static StandardPurchasingModule Instance() => null; }

	public class Product {
		public ProductDefinition definition;
		public ProductMetadata metadata;
		public string receipt;
		public bool availableToPurchase => metadata.localizedPriceString != "";
		public bool hasReceipt => receipt != null;
	}

	public class ProductCollection {
		public Product[] all;
		public Product WithID(string id) => Array.Find(all, p => p.definition.id == id);
	}

	public class PurchaseEventArgs { public Product purchasedProduct; }

	public class ConfigurationBuilder {
		internal List<ProductDefinition> products = new();
		public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new();
		public void AddProduct(string id, ProductType type) => products.Add(new ProductDefinition { id = id, storeSpecificId = id, type = type });
	}

	public static class UnityPurchasing {
		/// <summary>
		/// In this stub, the listener callbacks run inside this call, whereas Unity IAP reports
		/// initialization later through the listener.
		/// </summary>
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder) {
			if (builder.products.Count == 0) {
				listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
				return;
			}
			Store store = new Store { listener = listener, products = new() { all = builder.products.Select(d => new Product {
				definition = d,
				metadata = new() { localizedPriceString = Store.prices.GetValueOrDefault(d.id, "") },
				receipt = Store.receipts.GetValueOrDefault(d.id)
			}).ToArray() } };
			listener.OnInitialized(store, store);
		}
	}

	public class Store : IStoreController, IExtensionProvider, IAppleExtensions {
		public static Dictionary<string, string> prices = new();
		public static bool takesPayment; // false: only a test sets it
		internal static Dictionary<string, string> receipts = new();
		internal IStoreListener listener;
		public ProductCollection products { get; internal set; }
		public T GetExtension<T>() => (T)(object)this;

		public void InitiatePurchase(Product product, string payload) {
			if (!takesPayment) {
				listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
				return;
			}
			product.receipt = receipts[product.definition.id] = Guid.NewGuid().ToString();
			listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
		}

		public void RestoreTransactions(Action<bool> callback) {
			foreach (Product product in products.all.Where(p => p.hasReceipt)) {
				listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
			}
			callback(true);
		}
	}
}

namespace UnityEngine.Purchasing.Security {
	public class IAPSecurityException : Exception { public IAPSecurityException(string message) : base(message) { } }
	// The game's generated key files, holding no key.
	public static class GooglePlayTangle { public static byte[] Data() => null; }
	public static class AppleTangle { public static byte[] Data() => null; }

	public class CrossPlatformValidator {
		public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { }

		/// <summary>
		/// Here Validate only checks that Store issued the receipt and returns nothing. Unity's
		/// validator parses the receipt and returns the purchase receipts it finds.
		/// </summary>
		public void Validate(string receipt) {
			if (!Store.receipts.ContainsValue(receipt)) {
				throw new IAPSecurityException("The store did not issue this receipt");
			}
		}
	}
}
