using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

/// <summary> Item shop data </summary>
public class IAPData : MonoBehaviour {
	public delegate void delegateOnPurchase(IAPData item);

	public delegateOnPurchase OnPurchase;
	
	[SerializeField]
	private string _title;
	[SerializeField]
	private string _description;

	public float price;
	public string priceString;
	public float premium;
	public string icon;
	public string productID;
	public IAPManager.IAPConsumableType consumableType;
	public bool isPurchased;
	public Bonus bonus;
	public Requirement requirement;

	#region title
	public string title {
		get {
			return DataConstants.DescriptionString(_title, bonus);
		}
		set {
			_title = value;
		}
	}
	#endregion
	
	#region description
	public string description {
		get {
			return DataConstants.DescriptionString(_description, bonus);
		}
		set {
			_description = value;
		}
	}
	#endregion

	public void Purchase() {
		// Set before the bonus and the event so handlers see it as purchased; each call activates
		// the bonus again.
		isPurchased = true;
		
		if (bonus != null){
			bonus.Activate();
		}

		if (OnPurchase != null) {
			OnPurchase(this);
		}
	}
}

/// <summary> Item shop manager </summary>
public class IAPManager : DataManager<IAPManager> {
	public enum IAPType {Premium, Dollars}
	public enum IAPConsumableType {NC, C}

	public delegate void delegateOnPurchase(IAPData iap);
	public delegateOnPurchase OnPurchase;

	private Dictionary<IAPType, List<IAPData>> dictionaryType = new Dictionary<IAPType, List<IAPData>>();
	private Dictionary<string, IAPData> dictionaryProductID = new Dictionary<string, IAPData>();

	#region CSV/BinaryRead routines =================================================================
	protected override void OnLoadCSV() {
		
		// Every enum value gets a list up front, because OnLoadCSVItem indexes dictionaryType
		// without checking.
		foreach (IAPManager.IAPType type in PYUtil.GetEnumArray<IAPManager.IAPType>()) {
			dictionaryType[type] = new List<IAPData>();
		}
		csvFilename = "IAP";
	}

	/// <summary>
	/// Called when a CSV item is read from CSVValueManager
	/// </summary>
	protected override void OnLoadCSVItem(Dictionary<string,string> data) {
		//create new item and set all the properties from csv
		IAPData item = AddItem<IAPData>( GetString(data, DataConstants.DataType.ID.ToString()));
		item.title = GetString(data, DataConstants.DataType.TITLE.ToString());
		item.description = GetString(data, DataConstants.DataType.DESCRIPTION.ToString());
		item.icon = GetString(data, DataConstants.DataType.ICON.ToString());

		item.price = GetFloat(data, "IAP_DOLLARS");
		// Uses the default float format: 0.99 gives "$0.99" and 1 gives "$1".
		item.priceString = "$" + item.price;

		item.premium = GetFloat(data, "IAP_PREMIUM");
		item.bonus = BonusManager.instance.GetBonus(data, -1);
		item.requirement = RequirementManager.instance.GetRequirement(data);
		
		// The indexer throws KeyNotFoundException if this column is missing.
		item.productID = data["PRODUCT_ID_ANDROID"];
		item.consumableType = GetTypeData<IAPManager.IAPConsumableType>(data, DataConstants.DataType.TYPE.ToString());

		// Price 0 or below goes to Premium.
		if (item.price > 0) {
			dictionaryType[IAPType.Dollars].Add(item);
		} else {
			dictionaryType[IAPType.Premium].Add(item);
		}

		// If two rows share a product ID, the later row wins in this lookup.
		dictionaryProductID[item.productID] = item;

		//subscribe to OnIAPItemPurchase 
		item.OnPurchase += delegate(IAPData theItem) {
			if (OnPurchase != null)
				OnPurchase(item);
		};
	}

	#endregion

	#region query =================================================================
	/// <summary> Returns item with corresponding string ID </summary>
	public IAPData GetIAPItem(string productID) {
		// Throws KeyNotFoundException for an unknown product ID.
		return dictionaryProductID[productID];
	}
	#endregion
	#region SAVING ROUTINES ==================================================

	/// <summary> Called when it's time to extend the JSONNode for the purpose of saving progress. </summary>
	/// <remarks>
	/// Do not call this method explicitly, use Save on the DataManager instead
	/// </remarks> 
	/// <param name="i">MonoBehaviour input of child type eg: FB to the child's OnSaveItem(IAP i...)</param>
	protected override void OnSaveItem (MonoBehaviour i, ref JSONNode jItem)	{
		var item = (IAPData)i;
		jItem["PURCHASED"] = BoolString(item.isPurchased);
	}

	/// <summary> Called when it's time to restore the JSONNode for the purpose of resuming progress. </summary>
	/// <param name="i">MonoBehaviour input of child type eg: FB to the child's OnSaveItem(IAP i...)</param> 
	protected override void OnRestoreItem (MonoBehaviour i, ref JSONNode jItem)
	{
		var item = (IAPData)i;
		item.isPurchased = jItem["PURCHASED"].AsBool;
	}

	#endregion
}
