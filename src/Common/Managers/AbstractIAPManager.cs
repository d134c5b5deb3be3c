using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using System;

namespace Common.Managers {
	public abstract class AbstractIAPManager : Manager, IStoreListener {

		private const string OWNED_IAP_PREFS_KEY = "iapowned.";

		public System.Collections.Generic.List<IAPProductInfo> productsList;

		public class ProductEvent : EventArgs {
			private Product _product;
			public ProductEvent (Product product) {
				_product = product;
			}

			public Product product {
				get {
					return _product;
				}
			}
		}
	
		public event EventHandler<ProductEvent> onPurchaseSuccesful;
	
	
		protected IStoreController m_storeController;
		protected IExtensionProvider m_storeExtensionProvider;

		protected string iAPGameID = string.Empty;

		private static Action<bool> _restorePurchasesCallback = null;

		override public void Init() {
			iAPGameID = Manager.Get<ConnectionInfoManager>().gameName + ".";
			if(m_storeController == null) {
				InitializePurchasing();
			}
		}

		public string GetProductPrice(string iap) {
			if (m_storeController == null) {
				return string.Empty;
			}
			Product product = Array.Find<Product>(m_storeController.products.all, delegate(Product value) {
				return value.definition.id.Equals(iap);
			});
			if (product != null) {
				return product.metadata.localizedPriceString;
			} else {
				return string.Empty;
			}
		}

		protected abstract List<IAPProductInfo> ConstructIAPProducts();

		public abstract void AddProductsToIAP(List<IAPProductInfo> toAdd);

		public virtual string ConstructProductName(string productName) {
			return (iAPGameID + productName);
		}

		public void InitializePurchasing() {
			// If we have already connected to Purchasing ...
			if (IsInitialized()) {
				// ... we are done here.
				return;
			}

			// Create a builder, first passing in a suite of Unity provided stores.
			var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

			productsList = ConstructIAPProducts();
			// Add a product to sell / restore by way of its identifier, associating the general identifier
			// with its store-specific identifiers.
			foreach(IAPProductInfo info in productsList) {

				builder.AddProduct(ConstructProductName(info.ID), info.TYPE);
				PlayerPrefs.SetInt(OWNED_IAP_PREFS_KEY + info.ID, PlayerPrefs.GetInt(OWNED_IAP_PREFS_KEY + info.ID, 0));
			}
			// Kick off the remainder of the set-up with an asynchrounous call, passing the configuration
			// and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
			UnityPurchasing.Initialize(this, builder);
		}

		public void ReInitializePurchasing() {
			m_storeController = null;
			m_storeExtensionProvider = null;
			InitializePurchasing();
		}

		protected bool IsInitialized() {
			// Only say we are initialized if both the Purchasing references are set.
			return m_storeController != null && m_storeExtensionProvider != null;
		}

		public virtual void BuyProduct(IAPProductInfo productInfo, string payload = null) {
			if (IsInitialized()) {
				Product product = m_storeController.products.WithID(ConstructProductName(productInfo.ID));

				// If the look up found a product for this device's store and that product is ready to be sold ... 
				if (product != null && product.availableToPurchase) {
					Debug.Log(string.Format("IAPManager: Purchasing product asychronously: '{0}'", product.definition.id)); // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed asynchronously.
					if (payload == null) {
						Debug.Log( "Initiate without payload" );
						m_storeController.InitiatePurchase(product);
					} else {
						Debug.Log( "Initiate with payload: " + payload );
						m_storeController.InitiatePurchase(product, payload);
					}
					Manager.Get<StatsManager>().PaymentInit(productInfo.ID);
				}
				// Otherwise ...
				else {
					// ... report the product look-up failure situation
					Debug.Log("IAPManager: BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
				}

			} else {
				Debug.Log("IAPManager: BuyProductID FAIL. Not initialized.");
			}
		}

		public void RestorePurchases()	{


		// If Purchasing has not yet been set up ...
		if (!IsInitialized()) {
			// ... report the situation and stop restoring. Consider either waiting for initialization or retrying initialization.
			Debug.Log("IAPManager: RestorePurchases FAIL. Not initialized.");
			return;
		}
		// If we are running on an Apple device ... 
		if (Application.platform == RuntimePlatform.IPhonePlayer ||
			Application.platform == RuntimePlatform.OSXPlayer) {
			// ... begin restoring purchases
			Debug.Log("IAPManager: RestorePurchases started ...");

				// Fetch the Apple store-specific subsystem.
				var apple = m_storeExtensionProvider.GetExtension<IAppleExtensions>();
				// Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
				// the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
				apple.RestoreTransactions((result) => {
					// The first phase of restoration. If no more responses are received on ProcessPurchase then 
					// no purchases are available to be restored.
					Debug.Log("IAPManager: RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
			});
		}
		// Otherwise ...
		else {
			// We are not running on an Apple device. No work is necessary to restore purchases.
			Debug.Log("IAPManager: RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
		}
	}

	//  
	// --- IStoreListener
	//

		public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
			// Purchasing has succeeded initializing. Collect our Purchasing references.
			Debug.Log("IAPManager: OnInitialized: PASS");

			// Overall Purchasing system, configured with products for this application.
			m_storeController = controller;
			// Store specific subsystem, for accessing device-specific store features.
			m_storeExtensionProvider = extensions;
			
			foreach (Product product in m_storeController.products.all) {
				if (m_storeController.products.WithID(product.definition.id).hasReceipt) {
					SetPlayerPrefsDependsOfProductType(product);
				}
			}
		}

		
		public void OnInitializeFailed(InitializationFailureReason error) {
			// Purchasing set-up has not succeeded. Check error for reason.
			Debug.Log("IAPManager: OnInitializeFailed InitializationFailureReason:" + error);
		}

		
		public virtual PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args) {
			bool validPurchase = true; // Presume valid for platforms with no R.V.

			// Unity IAP's validation logic is only included on these platforms.
			#if !UNITY_EDITOR
			var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(),
					Application.bundleIdentifier);
			#endif
			
			try {
					#if !UNITY_EDITOR
					validator.Validate(args.purchasedProduct.receipt);
					#endif

					Debug.Log(string.Format("IAPManager: ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
			}
			catch (IAPSecurityException e) {
					Debug.Log("IAPManager: Invalid receipt, not unlocking content! Error: " + e.Message + " / " + e);
					validPurchase = false;
			}
			if (validPurchase) {
					SetPlayerPrefsDependsOfProductType(args.purchasedProduct);
					Manager.Get<StatsManager>().PaymentSuccess(args.purchasedProduct.definition.id.Replace(iAPGameID, string.Empty));
					onPurchaseSuccesful(this, new ProductEvent(args.purchasedProduct));
			}
			// Return a flag indicating whether this product has completely been received, or if the application needs 
			// to be reminded of this purchase at next app launch. Is useful when saving purchased products to the cloud, and when that save is delayed.
			return PurchaseProcessingResult.Complete;

		}

		public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason) {
			// A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
			// this reason with the user to guide their troubleshooting actions.
			Debug.Log(string.Format("IAPManager: OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
		}

		private void SetPlayerPrefsDependsOfProductType(Product product) {
			if(product.definition.type == ProductType.NonConsumable) {
				PlayerPrefs.SetInt(OWNED_IAP_PREFS_KEY + product.definition.id, 1);
			}
			else if(product.definition.type == ProductType.Consumable) {
				PlayerPrefs.SetInt(OWNED_IAP_PREFS_KEY + product.definition.id, PlayerPrefs.GetInt(OWNED_IAP_PREFS_KEY + product.definition.id, 0) + 1);
			}
		}

		public void SetAmountOfOwnedProductInPlayerPrefs(string productId, int amount) {
			PlayerPrefs.SetInt(OWNED_IAP_PREFS_KEY + ConstructProductName(productId), amount);
		}

		public int AmountOfOwnedProduct(string productId) {
			return PlayerPrefs.GetInt(OWNED_IAP_PREFS_KEY + ConstructProductName(productId), 0);
		}

		public int AmountOfOwnedProduct(IAPProductInfo info) {
			return AmountOfOwnedProduct(info.ID);
		}

		public bool IsProductOwned(string productId) {
			return AmountOfOwnedProduct(productId) > 0;
		}

		public bool IsProductOwned(IAPProductInfo info) {
			return AmountOfOwnedProduct(info) > 0;
		}
	}
}
