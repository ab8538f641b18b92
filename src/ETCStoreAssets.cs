/*
 * Builds the store catalogue that Soomla Store is initialised with, from two lists of
 * FUStoreProduct. It declares one coin currency, turns each non-consumable into a lifetime good
 * and each consumable into a coin pack, and both kinds are bought on the market by product ID and
 * price. The asset version follows the Android bundle version code.
 */
using UnityEngine;
using System.Collections.Generic;
using Soomla.Store;


public class ETCStoreAssets : IStoreAssets {

	/// <summary>
	/// The lists are held by reference, so later changes to the caller's lists show here too.
	/// </summary>
	public List<FUStoreProduct> consumableProducts;
	public List<FUStoreProduct> nonconsumableProducts;
	
	public ETCStoreAssets(List<FUStoreProduct> consumableProducts, List<FUStoreProduct> nonconsumableProducts)
	{
		this.consumableProducts = consumableProducts;
		this.nonconsumableProducts = nonconsumableProducts;	
	}

	public int GetVersion ()
	{
		return TrackedBundleVersion.CurrentAndroidBundleVersionCode;
	}
	
	public VirtualCurrency[] GetCurrencies ()
	{
		return new VirtualCurrency[] {
			new VirtualCurrency(
				"Coins",
				System.String.Empty,
				"currnecy_coin"
				)
		};
	}
	
	public VirtualGood[] GetGoods ()
	{
		VirtualGood[] result = null;			

		// A null or empty list gives an empty array, never null.
		if (nonconsumableProducts != null && nonconsumableProducts.Count > 0) {			
			result = new VirtualGood[nonconsumableProducts.Count];
			for (int index = 0; index < nonconsumableProducts.Count; index++) {
				FUStoreProduct storeProduct = nonconsumableProducts [index];
				// The product ID doubles as the virtual item ID, so inventory balance lookups and
				// market purchases share one key.
				VirtualGood nonConsumableItem = new LifetimeVG (
					storeProduct.ProductTitle,
					storeProduct.ProductDescription,
					storeProduct.ProductId,
					new PurchaseWithMarket (storeProduct.ProductId, storeProduct.Price)
				);
				result [index] = nonConsumableItem; 
			}
		} else {
			result = new VirtualGood[0]; 
		}
		
		return result;
	}
	
	public VirtualCurrencyPack[] GetCurrencyPacks ()
	{
		VirtualCurrencyPack[] result = null;
		
		if (consumableProducts != null && consumableProducts.Count > 0) {
			result = new VirtualCurrencyPack[consumableProducts.Count];
			for (int index = 0; index < consumableProducts.Count; index++) {
				FUStoreProduct storeProduct = consumableProducts [index];
				// The currency item ID must equal the one declared in GetCurrencies for the pack
				// to credit coins.
				VirtualCurrencyPack currencyPack = new VirtualCurrencyPack (
					storeProduct.ProductTitle,
					storeProduct.ProductDescription,
					storeProduct.ProductId,
					storeProduct.ProductValue,
					"currnecy_coin",
					new PurchaseWithMarket (storeProduct.ProductId, storeProduct.Price)
				);
				result [index] = currencyPack;
			}
		} else {
			result = new VirtualCurrencyPack[0]; 
		}
		
		return result;
	}

	public int GetValueByProductID(string productID) 
	{
		// Searches consumables only; a non-consumable or unknown ID gives 0.
		foreach (FUStoreProduct p in consumableProducts) {
			if (p.ProductId == productID) {
				return p.ProductValue;
			} 
		}

		return 0;
	}
	
	public VirtualCategory[] GetCategories ()
	{
		return new VirtualCategory[0];
	}
}
