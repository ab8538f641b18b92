// Stand-in for Soomla Store (in-app billing; not available here): takes the game's IStoreAssets catalogue and
// answers on a later frame: the market items come from the catalogue's PurchaseWithMarket prices, every purchase
// is unpaid (cancelled) unless a test marked the item paid, and balances are kept in PlayerPrefs.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.StandIn;

namespace Soomla.Store
{
	public interface IStoreAssets
	{
		int GetVersion ();
		VirtualCurrency[] GetCurrencies ();
		VirtualGood[] GetGoods ();
		VirtualCurrencyPack[] GetCurrencyPacks ();
		VirtualCategory[] GetCategories ();
	}

	public class MarketItem
	{
		public string ProductId;
		public double Price;
		public string MarketPriceAndCurrency;
		public string MarketTitle;
		public string MarketDescription;
		public string MarketCurrencyCode;
		public long MarketPriceMicros;

		public MarketItem (string productId, double price)
		{
			ProductId = productId;
			Price = price;
		}
	}

	public abstract class PurchaseType
	{
	}

	public class PurchaseWithMarket : PurchaseType
	{
		public MarketItem MarketItem;

		public PurchaseWithMarket (string productId, double price)
		{
			MarketItem = new MarketItem (productId, price);
		}
	}

	public abstract class VirtualItem
	{
		public string Name, Description, ItemId;

		protected VirtualItem (string name, string description, string itemId)
		{
			Name = name;
			Description = description;
			ItemId = itemId;
		}
	}

	public class VirtualCurrency : VirtualItem
	{
		public VirtualCurrency (string name, string description, string itemId) : base (name, description, itemId)
		{
		}
	}

	public abstract class PurchasableVirtualItem : VirtualItem
	{
		public PurchaseType PurchaseType;

		protected PurchasableVirtualItem (string name, string description, string itemId, PurchaseType purchaseType) : base (name, description, itemId)
		{
			PurchaseType = purchaseType;
		}
	}

	public abstract class VirtualGood : PurchasableVirtualItem
	{
		protected VirtualGood (string name, string description, string itemId, PurchaseType purchaseType) : base (name, description, itemId, purchaseType)
		{
		}
	}

	public class LifetimeVG : VirtualGood
	{
		public LifetimeVG (string name, string description, string itemId, PurchaseType purchaseType) : base (name, description, itemId, purchaseType)
		{
		}
	}

	public class VirtualCurrencyPack : PurchasableVirtualItem
	{
		public int CurrencyAmount;
		public string CurrencyItemId;

		public VirtualCurrencyPack (string name, string description, string itemId, int currencyAmount, string currencyItemId, PurchaseType purchaseType)
			: base (name, description, itemId, purchaseType)
		{
			CurrencyAmount = currencyAmount;
			CurrencyItemId = currencyItemId;
		}
	}

	public class VirtualCategory
	{
	}

	public static class StoreEvents
	{
		public static event Action OnSoomlaStoreInitialized;
		public static event Action<List<MarketItem>> OnMarketItemsRefreshFinished;
		public static event Action<string> OnMarketItemsRefreshFailed;
		public static event Action<PurchasableVirtualItem, string, Dictionary<string, string>> OnMarketPurchase;
		public static event Action<PurchasableVirtualItem> OnMarketPurchaseCancelled;
		public static event Action<bool> OnRestoreTransactionsFinished;
		public static event Action<int> OnUnexpectedStoreError;

		internal static void Initialized () { if (OnSoomlaStoreInitialized != null) OnSoomlaStoreInitialized (); }
		internal static void RefreshFinished (List<MarketItem> items) { if (OnMarketItemsRefreshFinished != null) OnMarketItemsRefreshFinished (items); }
		/// <summary>
		/// The payload string and the extra-info dictionary are always empty here, whereas Soomla
		/// passes the purchase's developer payload and the market's receipt details.
		/// </summary>
		internal static void Purchased (PurchasableVirtualItem item) { if (OnMarketPurchase != null) OnMarketPurchase (item, "", new Dictionary<string, string> ()); }
		internal static void PurchaseCancelled (PurchasableVirtualItem item) { if (OnMarketPurchaseCancelled != null) OnMarketPurchaseCancelled (item); }
		internal static void RestoreFinished (bool success) { if (OnRestoreTransactionsFinished != null) OnRestoreTransactionsFinished (success); }
	}

	public static class SoomlaStore
	{
		// item id -> purchasable item of the catalogue given to Initialize
		internal static readonly Dictionary<string, PurchasableVirtualItem> items = new Dictionary<string, PurchasableVirtualItem> ();

		public static void Initialize (IStoreAssets storeAssets)
		{
			items.Clear ();
			foreach (VirtualGood good in storeAssets.GetGoods ()) items [good.ItemId] = good;
			foreach (VirtualCurrencyPack pack in storeAssets.GetCurrencyPacks ()) items [pack.ItemId] = pack;
			Engine.Later (StoreEvents.Initialized);
		}

		public static void StartIabServiceInBg ()
		{
			RefreshMarketItemsDetails ();
		}

		// The market's details of every catalogue item sold for money, in US dollars.
		public static void RefreshMarketItemsDetails ()
		{
			List<MarketItem> marketItems = new List<MarketItem> ();
			foreach (PurchasableVirtualItem item in items.Values) {
				PurchaseWithMarket purchase = item.PurchaseType as PurchaseWithMarket;
				if (purchase == null) continue;
				MarketItem m = purchase.MarketItem;
				m.MarketTitle = item.Name;
				m.MarketDescription = item.Description;
				m.MarketCurrencyCode = "USD";
				// Every price is shown in US dollars with a fixed invariant format, unlike Soomla,
				// which fills these fields with the localized price and currency that the market
				// reports for the player.
				m.MarketPriceAndCurrency = "$" + m.Price.ToString ("0.00", CultureInfo.InvariantCulture);
				m.MarketPriceMicros = (long)Math.Round (m.Price * 1000000);
				marketItems.Add (m);
			}
			Engine.Later (() => StoreEvents.RefreshFinished (marketItems));
		}

		// Restoring finds nothing beyond what the inventory already holds.
		public static void RefreshInventory ()
		{
			Engine.Later (() => StoreEvents.RestoreFinished (true));
		}
	}

	public static class StoreInventory
	{
		static readonly HashSet<string> paid = new HashSet<string> ();

		// Test hook: the next purchases of this item are paid (the market charges and delivers it).
		public static void MarkPaidForTest (string itemId)
		{
			paid.Add (itemId);
		}

		public static int GetItemBalance (string itemId)
		{
			return PlayerPrefs.GetInt ("soomla.store.balance." + itemId, 0);
		}

		public static void BuyItem (string itemId)
		{
			// An item id that is not in the catalogue throws KeyNotFoundException at once, where
			// Soomla throws its VirtualItemNotFoundException.
			PurchasableVirtualItem item = SoomlaStore.items [itemId];
			Engine.Later (() => {
				if (paid.Contains (itemId)) {
					// A paid purchase sets the bought item's own balance to 1 whatever its type,
					// so a currency pack never adds its CurrencyAmount to its currency, unlike
					// Soomla, which credits that amount to the currency's balance.
					PlayerPrefs.SetInt ("soomla.store.balance." + itemId, 1);
					Debug.Log ("Soomla Store: " + itemId + " purchased");
					StoreEvents.Purchased (item);
				} else {
					Debug.Log ("Soomla Store: " + itemId + " not paid, purchase cancelled");
					StoreEvents.PurchaseCancelled (item);
				}
			});
		}
	}
}
