/*
 * Holds one product's ID, type, coin value and price. It starts from a CSV row, and the display
 * text and price can later be replaced with market data.
 */
using Soomla.Store;

public class FUStoreProduct
{
	public string ProductId;
	public ProductType type; 
	public int ProductValue;
	public double Price;

	public string ProductPriceAndCurrency;
	public string ProductTitle;
	public string ProductDescription;
	public string ProductCurrencyCode;
	public long   ProductPriceMicros;	
	
	public enum ProductType {
		NONCONSUMABLE,
		CONSUMABLE,
		SUBSCRIPTION
	}
	
	/// <summary>
	/// Market-only fields stay null or 0 until UpdateWithServerStore runs.
	/// </summary>
	public FUStoreProduct(string productID, string title, string description, double price, int value, ProductType type)
	{
		ProductId = productID;
		this.type = type;
		Price = price;
		ProductTitle = title;
		ProductDescription = description;
		ProductValue = value;
	}

	/// <summary>
	/// Overwrites price, title and description with the market's values and fills the currency
	/// fields. ID, type and value stay as they were.
	/// </summary>
	public void UpdateWithServerStore(MarketItem marketItem)
	{
		Price = marketItem.Price;
		ProductPriceAndCurrency = marketItem.MarketPriceAndCurrency;
		ProductTitle = marketItem.MarketTitle;
	    ProductDescription = marketItem.MarketDescription;
		ProductCurrencyCode = marketItem.MarketCurrencyCode;
		ProductPriceMicros = marketItem.MarketPriceMicros;
	}

}
