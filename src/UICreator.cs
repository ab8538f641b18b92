/*
 * A test screen for the store. Start subscribes to each FUStoreManager event, and every event is
 * written to the log and to a text label. A finished purchase adds the product's value to the
 * money label. Each frame shows whether one non-consumable is owned. Button handlers start a
 * purchase or a restore.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Soomla.Store;


public class UICreator : MonoBehaviour
{
	public Text money;
	public Text logText;
	public Text unlock;
	
	private FUStoreManager storeManager;
	
	// Use this for initialization
	void Start () {

		// Starts at "0" so the purchase handler can parse it as an integer.
		money.text = 0 + "";

		// May construct the manager here, loading the CSV and initialising the store.
		storeManager = FUStoreManager.Instance;
	
		storeManager.OnProductInfoRefreshed += OnProductInfoRefreshed;
		storeManager.OnPurchaseFinished += OnPurchaseFinished;
		storeManager.OnPurchaseCancelled += OnPurchaseCancelled;
		storeManager.OnRestorePurchaseFinished += OnRestorePurchaseFinished;
		storeManager.OnUnexpectedErrorOccurred += OnUnexpectedErrorOccurred;

	}
	
	// Update is called once per frame
	void Update () {

		// The key must be a non-consumable product ID, so that UpdateEntitledProducts has added
		// it; the flag is read again every frame.
		bool purchased = storeManager.entitledProducts["soomlastoretest_nc_at1_item1"];
		unlock.text = purchased ? "Purchased" : "not purchased yet";

	}

	private void OnProductInfoRefreshed(bool success, string error)
	{
		string s = "OnProductInfoRefreshed success:" + success + " error: " + error;
		LetsLogIt(s);
	}

	private void LetsLogIt(string s)
	{
		Debug.Log(s);
		logText.text = s;
	}
	
	private void OnPurchaseFinished(FUStoreProduct product)
	{
		int m = Convert.ToInt32(money.text);
		// Evaluated left to right as an integer sum first: "100" with a value of 50 becomes "150".
		money.text = m + product.ProductValue + "";
		string s = "OnPurchaseFinished " + product.ProductId;
		LetsLogIt(s);
	}
	
	private void OnPurchaseCancelled(FUStoreProduct product)
	{
		string s = "OnPurchaseCancelled " + product.ProductId;
		LetsLogIt(s);
	}
	
	private void OnRestorePurchaseFinished(bool success)
	{
		string s = "OnRestorePurchaseFinished   Success:" + success;
		LetsLogIt(s);
	}
	
	private void OnUnexpectedErrorOccurred(int errorCode)
	{
		string s = "OnUnexpectedErrorOccurred   error:" + errorCode;
		LetsLogIt(s);
	}

	public void OnPurchasedPressed(string productID)
	{
		Debug.Log(productID);
		// The result is ignored; an unknown ID only produces the log line.
		storeManager.PurchaseItemWithProductID(productID);
	}

	public void OnRestorePressed()
	{
		storeManager.RestorePurchase();
	}

}
