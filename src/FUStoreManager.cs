/*
 * Manages in-app purchases on top of Soomla Store. On creation it reads product rows from a CSV
 * text resource and splits them into consumable and non-consumable lists. It hands both lists to
 * Soomla through ETCStoreAssets and subscribes to the store events. Those events come back out as
 * C# events that carry the matching FUStoreProduct. Ownership of each non-consumable is cached in
 * entitledProducts, refreshed on creation, after each market purchase and after a restore. A
 * market refresh overwrites local price and text with the server values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Soomla.Store;

public class FUStoreManager
{
	#region SINGLETON
	
	private static FUStoreManager _instance;
	
	/// <summary>
	/// The first read constructs the manager, which loads the CSV and initialises the store.
	/// </summary>
	public static FUStoreManager Instance {
		get {
			if (_instance == null) {
				_instance = new FUStoreManager ();
			}
			return _instance;
		}
	}
	
	#endregion

	#region Soomla store events mapping

	/// <summary>
	/// Only this class can raise these; handlers attach with += and are called only when at least
	/// one is attached.
	/// </summary>
	public event Action<bool, string>	OnProductInfoRefreshed;
	public event Action<FUStoreProduct>	OnPurchaseFinished;
	public event Action<FUStoreProduct>	OnPurchaseCancelled;
	public event Action<bool>			OnRestorePurchaseFinished;
	public event Action<int>			OnUnexpectedErrorOccurred;

	#endregion

	public List<FUStoreProduct> consumableProducts = new List<FUStoreProduct>();
	public List<FUStoreProduct> nonconsumableProducts = new List<FUStoreProduct>();
	/// <summary>
	/// Holds consumables first, then non-consumables, so a lookup by ID prefers a consumable if
	/// both share an ID.
	/// </summary>
	public List<FUStoreProduct> allProducts = new List<FUStoreProduct> ();
	/// <summary>
	/// Keyed by product ID; holds only the products the market returned, and a later refresh
	/// overwrites entries.
	/// </summary>
	public Dictionary<string, FUStoreProduct> fetchedProducts = new Dictionary<string, FUStoreProduct> ();
	/// <summary>
	/// Product ID to owned flag, for non-consumables only.
	/// </summary>
	public Dictionary<string, bool> entitledProducts = new Dictionary<string, bool>();

	public FUStoreManager ()
	{
		// Loading Product Info 
		Dictionary<string, string>[] allData = ReadCSVFile ("IAP");
		
		// Each call scans every CSV row and keeps the rows of the requested type.
		consumableProducts = GetProductFromCSVDataByType (allData, FUStoreProduct.ProductType.CONSUMABLE);
		nonconsumableProducts = GetProductFromCSVDataByType (allData, FUStoreProduct.ProductType.NONCONSUMABLE);
		
		allProducts = new List<FUStoreProduct> (consumableProducts.Count + nonconsumableProducts.Count);
		allProducts.AddRange (consumableProducts);
		allProducts.AddRange (nonconsumableProducts);
		
		// Subscribing before Initialize means an initialised event raised during Initialize still
		// reaches the handler.
		StoreEvents.OnSoomlaStoreInitialized += OnSoomlaStoreInitialized;
		// ETCStoreAssets gets these same list objects, not copies.
		SoomlaStore.Initialize (new ETCStoreAssets (consumableProducts, nonconsumableProducts));
		
		StoreEvents.OnMarketItemsRefreshFinished += OnMarketItemsRefreshFinished;
		StoreEvents.OnMarketItemsRefreshFailed += OnMarketItemsRefreshFailed;
		StoreEvents.OnMarketPurchase += OnMarketPurchase;
		StoreEvents.OnMarketPurchaseCancelled += OnMarketPurchaseCancelled;
		StoreEvents.OnRestoreTransactionsFinished += OnRestoreTransactionsFinished;
		StoreEvents.OnUnexpectedStoreError += OnUnexpectedStoreError;
		// Errors from the balance lookup are caught and logged inside, so construction carries on.
		UpdateEntitledProducts ();
	}

	public List<FUStoreProduct> GetProductFromCSVDataByType (Dictionary<string, string>[] csvData, FUStoreProduct.ProductType type)
	{
		List<FUStoreProduct> result = new List<FUStoreProduct> ();
		for (int index = 0; index < csvData.Length; index++) {
			Dictionary<string, string> product = csvData [index];
			// A row is kept only if both PRODUCT_ID_IOS and IAP_DOLLARS are non-empty. The
			// indexers need those header names to exist in the CSV.
			if (!String.IsNullOrEmpty (product ["PRODUCT_ID_IOS"])
					&& !String.IsNullOrEmpty (product ["IAP_DOLLARS"])) {
						 
				// Only a TYPE equal to the name of IAPConsumableType.C counts as consumable; any
				// other text, empty included, means non-consumable.
				FUStoreProduct.ProductType thisType = product ["TYPE"] == IAPManager.IAPConsumableType.C.ToString ()
						? FUStoreProduct.ProductType.CONSUMABLE : FUStoreProduct.ProductType.NONCONSUMABLE;
				if (thisType == type) {
					int value = 0;
					
					string pId ;
					pId = product["TEST_PRODUCT_ID"];
					// The ID stored is the PRODUCT_ID_ANDROID value, since it is assigned last.
					pId = product["PRODUCT_ID_ANDROID"];

					// IAP_DOLLARS is written with a dot, whatever the device's culture.
					FUStoreProduct foundProduct = new FUStoreProduct (
							pId,
							product ["TITLE"],
							product ["DESCRIPTION"],
							Convert.ToDouble (product ["IAP_DOLLARS"], System.Globalization.CultureInfo.InvariantCulture),
							value,
							type
					);
					result.Add (foundProduct);
				}
			}
		}
		
		return result;
	}

	/// <summary>
	/// Returns the first match in allProducts, or null if there is none; the purchase events pass
	/// that null on to subscribers.
	/// </summary>
	private FUStoreProduct FindProductByID (string productID)
	{
		FUStoreProduct product = null;
		foreach (FUStoreProduct p in allProducts) {
			if (p.ProductId == productID) {
				product = p;
				break;
			}
		}

		return product;
	}

	#region Soomla events callback

	private void OnSoomlaStoreInitialized ()
	{
		UnityEngine.Debug.Log ("OnSoomlaStoreInitialized");
		// Background billing starts only once the store reports it is initialised.
		SoomlaStore.StartIabServiceInBg ();
	}

	private void OnMarketItemsRefreshFinished (List<Soomla.Store.MarketItem> items)
	{
		UnityEngine.Debug.Log("OnMarketItemsRefreshFinished");
		// Server items with no local product are skipped; matching products are changed in place,
		// so every list holding them sees the new data.
		if (items != null && items.Count > 0) {
			foreach (Soomla.Store.MarketItem serverItem in items) {
				foreach (FUStoreProduct localProduct in allProducts) {
					if (localProduct.ProductId == serverItem.ProductId) {
						localProduct.UpdateWithServerStore (serverItem);
						fetchedProducts [localProduct.ProductId] = localProduct;
						break;
					}
				}
			}
		}

		// Callback
		if (OnProductInfoRefreshed != null) {
			// Success is reported even when the server returned no items.
			OnProductInfoRefreshed (true, null);
		}
	}

	private void OnMarketItemsRefreshFailed (string error)
	{
		UnityEngine.Debug.Log ("OnMarketItemsRefreshFailed");

		// Callback
		if (OnProductInfoRefreshed != null) { 
			OnProductInfoRefreshed (false, error);
		}
	}

	private void UpdateEntitledProducts ()
	{
		try {
			foreach (FUStoreProduct item in nonconsumableProducts) {
				int balance = Soomla.Store.StoreInventory.GetItemBalance (item.ProductId);
				// Any non-zero balance counts as owned; for example, 2 gives true. If a lookup
				// throws, products later in the list keep their old flag or have no key.
				entitledProducts [item.ProductId] = balance == 0 ? false : true;	
			}
		} catch (Exception ex) {
			UnityEngine.Debug.Log("UpdateEntitledProducts error " + ex.Message);
		}
	}

	private void OnMarketPurchase (PurchasableVirtualItem pvi, string payload, Dictionary<string, string> extra)
	{
		// Ownership is refreshed before subscribers are told, so they read current flags.
		UpdateEntitledProducts ();

		// Callback
		if (OnPurchaseFinished != null) {
			OnPurchaseFinished (FindProductByID(pvi.ItemId));
		}
	}

	private void OnMarketPurchaseCancelled (PurchasableVirtualItem pvi)
	{
		// Callback
		if (OnPurchaseCancelled != null) {
			OnPurchaseCancelled (FindProductByID(pvi.ItemId));
		}
	}

	private void OnRestoreTransactionsFinished (bool success)
	{
		UpdateEntitledProducts ();

		// Callback
		if (OnRestorePurchaseFinished != null) {
			OnRestorePurchaseFinished (success);
		}
	}

	private void OnUnexpectedStoreError (int errorCode)
	{
		// Callback
		if (OnUnexpectedErrorOccurred != null) {
			OnUnexpectedErrorOccurred (errorCode);
		}
	}
	
	#endregion
	
	
	#region Soomla Payment Wrapper
	public bool PurchaseItemWithProductID (string productID)
	{
		FUStoreProduct purchaseProduct = FindProductByID (productID);
		if (purchaseProduct != null) {
			// True means the purchase request was made, not that it finished; completion arrives
			// via OnPurchaseFinished or OnPurchaseCancelled.
			StoreInventory.BuyItem (productID);
			return true;
		}

		return false;
	}

	public void RestorePurchase ()
	{
		SoomlaStore.RefreshInventory ();
	}

	public void RefreshMarketItemsDetails ()
	{
		SoomlaStore.RefreshMarketItemsDetails ();
	}
	#endregion

	#region Helper methods
	public bool IsNonConsumableItemPurchased (string productID) {
		foreach (FUStoreProduct product in nonconsumableProducts) {
			if (product.ProductId == productID) {
				// Ownership here needs a balance of exactly 1, while entitledProducts accepts any
				// non-zero balance; a balance of 2 reads false here but true there.
				return StoreInventory.GetItemBalance(product.ProductId) == 1;
			}
		}

		return false;
	}

	#endregion

	private Dictionary<string, string>[] ReadCSVFile (string file)
	{
		string data;
		UnityEngine.TextAsset csvData = UnityEngine.Resources.Load<UnityEngine.TextAsset> ("Files/" + file);
		if (csvData == null) {
			UnityEngine.Debug.LogError (": Failed to load file: " + file);
		}
		
		data = csvData.text;

		// Splits on the '\n' char; a trailing '\r' from CRLF lines stays in the line until the
		// Trim below.
		string[] lines = data.Split ("\n" [0]);
		// first we get all the needed keys
		string headerLine = lines [0].Trim ();

		string[] headers = headerLine.Split ("," [0]);
		// There is one slot per line after the header, including an empty last line.
		Dictionary<string, string>[] result = new Dictionary<string, string>[lines.Length - 1];
		// now, for each line, we create a new dictionary
		// where key is the string found in header names, and value are the ones in 
		// the current line
		for (int i = 1; i < lines.Length; i++) { // starting at 1 since we don't want the Header stuff
			string tmpLine = string.Empty;
			bool inQuote = false;
			char currentChar;
			string line = lines [i];

			for (int j = 0; j < line.Length; j++) {
				currentChar = line [j];
				// Commas inside double quotes are kept and the quote marks stay in the value:
				// a,"b,c",d gives a | "b,c" | d.
				if (currentChar == '"') {
					inQuote = !inQuote;
				}
				if (currentChar == "," [0] && !inQuote) {
					// Unquoted commas become '|' before splitting, so a literal '|' inside any
					// field also splits it.
					tmpLine = tmpLine + "|";	
				} else {
					tmpLine = tmpLine + currentChar.ToString ();
				}							
			}
			
			// Trim removes the '\r' and the outer spaces of the line, but not the spaces around
			// each field.
			string[] fields = tmpLine.Trim ().Split ("|" [0]);
			
			Dictionary<string, string> tmpDict = new Dictionary<string, string> ();
			
			// Fields beyond the header count are dropped; missing ones, as on an empty last line, are
			// empty.
			for (int j = 0; j < headers.Length; j++) {
				string header = headers [j].Trim ();

				tmpDict [header] = j < fields.Length ? fields [j] : string.Empty;
			}
			
			result [i - 1] = tmpDict;
		}
		return result;
	}
}
