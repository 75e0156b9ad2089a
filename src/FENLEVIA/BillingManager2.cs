/*
 * Wraps Unity IAP for the game's consumable and non-consumable products. InitBillingManager2
 * lowercases the configured ID arrays in place, registers every ID for the Apple App Store and
 * Google Play, and starts initialization. The store then calls OnInitialized, which fills the
 * static controller and extension provider that IsInitialized checks, and lookups and purchases do
 * nothing useful until then. A purchase shows the loading popup, and ProcessPurchase or
 * OnPurchaseFailed hides it again. ProcessPurchase reports the bought ID to billingListener with
 * its product type.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using System;
using VoxelBusters.NativePlugins;
using FENLEVIA.Util;

namespace FENLEVIA
{
	public class BillingManager2 : Singleton<BillingManager2>, IStoreListener
 	{
        /// <summary>
        /// Receives OnBuyed for each completed purchase, so it must be assigned before a purchase
        /// or restore completes.
        /// </summary>
        public BillingListener billingListener;

		/// <summary>
		/// After InitBillingManager2 these hold lowercase copies of the configured IDs. That is the
		/// form the store registers and the form ProcessPurchase compares against.
		/// </summary>
		public string[] consumableProductsID;
		public string[] nonConsumableProductsID;
		
		/// <summary>
		/// Static, so every instance shares one store connection; both stay null until
		/// OnInitialized runs.
		/// </summary>
		private static IStoreController storeController;         
		private static IExtensionProvider extensionProvider;    
		
		private string unloadText = "unknown";

        public void InitBillingManager2()
        {
			if (IsInitialized())
			{
				return;
			}
			
			// Lowercasing runs before InitProducts, so the registered IDs and the later
			// comparisons use the same spelling; for example 'Coin_100' becomes 'coin_100'.
			for (int i = 0; i < consumableProductsID.Length; i++)
			{
				consumableProductsID[i] = consumableProductsID[i].ToLower();
			}

			for (int i = 0; i < nonConsumableProductsID.Length; i++)
			{
				nonConsumableProductsID[i] = nonConsumableProductsID[i].ToLower();
			}

			Debug.Log("UNITY IAP INIT!");

			var module = StandardPurchasingModule.Instance();
			var builder = ConfigurationBuilder.Instance(module);
			
			InitProducts(builder, ProductType.Consumable, consumableProductsID);
			InitProducts(builder, ProductType.NonConsumable, nonConsumableProductsID);
	
			UnityPurchasing.Initialize(this, builder);
		}
		
		
		/// <summary>
		/// Returns unloadText when the store is not ready, when the product is unknown, or when the
		/// store gave an empty price string.
		/// </summary>
		public string GetPriceByIdentifier(ProductType productType, string id)
		{
			if (!IsInitialized())
			{
				return unloadText;
			}
			
			Product product = storeController.products.WithID(id);
			
			if (product == null)
			{
				return unloadText;
			}
			
			if (product.metadata.localizedPriceString != String.Empty)
			{
				return product.metadata.localizedPriceString;
			}
			
			return unloadText;
		}
		
		/// <summary>
		/// Checks only that the store is ready and knows the ID. BuyProductID repeats those checks
		/// and also requires the product to be available for purchase.
		/// </summary>
		public void BuyItem(string id, ProductType pt)
		{
			if (!IsInitialized())
			{
				return;
			}
			
			Product product = storeController.products.WithID(id);
			
			if (product == null)
			{
				return;
			}
			
			BuyProductID(id);
		}
 		
		
		public void RestorePurchase()
	    {
	        if (!IsInitialized())
	        {
	            Debug.Log("RestorePurchases FAIL. Not initialized.");
	            return;
	        }
	        
	        // Restore is attempted only on iPhone and macOS players; other platforms just log.
	        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
	        {
	            Debug.Log("RestorePurchases started ...");
	
		        PopupManager.Instance.ShowLoadingPopup();
		        
	            var apple = extensionProvider.GetExtension<IAppleExtensions>();
	            // The callback only reports whether the restore request finished. Restored items
	            // arrive through ProcessPurchase like new purchases, and the loading popup is
	            // hidden here either way.
	            apple.RestoreTransactions((result) => {
	                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
		            PopupManager.Instance.HideLoadingPopup();
	            });
	        }
	        else
	        {
	            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
	        }
	    }
	    
	    /// <summary>
	    /// Returns every ID of the given type that contains keyWord as a case-sensitive substring,
	    /// in array order; for example IDs {coin_10, coin_50, remove_ad} with 'coin' give {coin_10,
	    /// coin_50}. Other product types give null, and no match gives an empty array. Because the
	    /// arrays are lowercased at init, an uppercase keyword matches nothing after that.
	    /// </summary>
	    public string[] GetProductIdsByKeywords(ProductType pt, string keyWord)
	    {
		    string[] products = null;
		    
		    switch (pt)
		    {
			    case ProductType.Consumable:
			    {
				    products = consumableProductsID;
				    break;
			    }
			    case ProductType.NonConsumable:
			    {
				    products = nonConsumableProductsID;
				    break;
			    }
			    default:
			    {
				    products = null;
				    break;
			    }
		    }
		    
		    if (products == null)
		    {
			    return null;
		    }
		    
		    List<string> result = new List<string>();
		    for (int i = 0; i < products.Length; i++)
		    {
			    if (products[i].IndexOf(keyWord) >= 0)
			    {
				    result.Add(products[i]);
			    }
		    }

		    return result.ToArray();
	    }
	    
	    /// <summary>
	    /// Unknown IDs are skipped, so the result can be shorter than the matched ID list and its
	    /// positions need not line up with it. Empty prices are kept as they are rather than
	    /// replaced by unloadText.
	    /// </summary>
	    public string[] GetPriceByKeyword(ProductType productType, string keyWord)
		{
			if (!IsInitialized())
			{
				return null;
			}

			List<string> result = new List<string>();
			
			string[] productIds = GetProductIdsByKeywords(productType, keyWord);
			if (productIds == null)
			{
				return null;
			}
			
			for (int i = 0; i < productIds.Length; i++)
			{
				Product product = storeController.products.WithID(productIds[i]);
				if (product != null)
				{
					result.Add(product.metadata.localizedPriceString);
				}
			}

			return result.ToArray();
		}
		
		
		public void OnInitialized(IStoreController sc, IExtensionProvider ep)
		{
			Debug.Log("OnInitialized : PASS");
            
            storeController = sc;
            extensionProvider = ep;
		}
		
		
		public void OnInitializeFailed(InitializationFailureReason error)
		{
			Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
		}
		
		
		/// <summary>
		/// Every new or restored transaction ends here. The ID is checked against both lists, so a
		/// listed ID reaches billingListener once per match with its type, and an unlisted ID is
		/// not reported. Returning Complete tells the store the transaction is finished, so it is
		/// not delivered again.
		/// </summary>
		public UnityEngine.Purchasing.PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
		{
			Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
			
			PopupManager.Instance.HideLoadingPopup();
			
			string id = args.purchasedProduct.definition.id;
			for (int i = 0; i < consumableProductsID.Length; i++)
			{
				if (consumableProductsID[i] == id)
				{
					billingListener.OnBuyed(ProductType.Consumable, id);
				}
			}
			
			for (int i = 0; i < nonConsumableProductsID.Length; i++)
			{
				if (nonConsumableProductsID[i] == id)
				{
					billingListener.OnBuyed(ProductType.NonConsumable, id);
				}
			}
			
			return PurchaseProcessingResult.Complete; 
		}
		
		
		
		public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
		{
			Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
			
			// Hides the popup that BuyProductID showed, so a cancel or an error does not leave the
			// UI blocked.
			PopupManager.Instance.HideLoadingPopup();
		}
		
		public bool IsInitialized()
		{
			return storeController != null && extensionProvider != null;
		}
		
		/// <summary>
		/// Each ID maps to itself under both store names, so the store-side product IDs must equal
		/// the lowercased configured IDs.
		/// </summary>
		private void InitProducts(ConfigurationBuilder builder, ProductType productType, string[] productIDs)
		{
			for (int i = 0; i < productIDs.Length; i++)
			{
				string productID = productIDs[i];
				builder.AddProduct(productID, productType, new IDs()
				{
					{ productID, "AppleAppStore" },
					{ productID, "GooglePlay" }
				});
			}
		}

		private string[] GetProductIdsByType(ProductType pt)
		{
			switch (pt)
			{
				case ProductType.Consumable:
					return consumableProductsID;
				case ProductType.NonConsumable:
					return nonConsumableProductsID;
				default:
					return null;
			}
		}
		
		/// <summary>
		/// The loading popup goes up just before InitiatePurchase and stays until a store callback.
		/// An exception while starting the purchase is logged and swallowed, so callers get no
		/// error back.
		/// </summary>
		private void BuyProductID(string productId)
		{
			try
			{
				if (IsInitialized())                                        
				{
					Product product = storeController.products.WithID(productId);
			
					if (product != null && product.availableToPurchase)
					{
						Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
						
						PopupManager.Instance.ShowLoadingPopup();
					
						storeController.InitiatePurchase(product);
					}
					else
					{
						Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
					}
				}
				else
				{
					Debug.Log("BuyProductID FAIL. Not initialized.");
				}
			}
			catch (Exception e)
			{
				Debug.Log("BuyProductID: FAIL. Exception during purchase. " + e);
			}
		}
    }
}
