/*
 * Shared per-row loading for the ETC managers. Each CSV row becomes an item keyed by its ID
 * column, with the common ETCData fields filled in. The item is appended to list before the
 * OnAddItem hook reads the type-specific columns, so subclasses already find it in list.
 */
using System.Collections.Generic;

public class ETCDataManager<Instance, T> : DataManager<Instance> where Instance : DataManager<Instance> where T : ETCData
{
	protected List<T> list = new List<T>();
	protected override void OnLoadCSVItem (Dictionary<string, string> data)
	{
		T item = this.AddItem<T>(GetString(data, DataConstants.DataType.ID.ToString()));
		item.title = GetString(data, DataConstants.DataType.TITLE.ToString ());
		item.description = GetString(data, DataConstants.DataType.DESCRIPTION.ToString ());
		item.icon = GetString(data, DataConstants.DataType.ICON.ToString ());
		item.bonus = Singleton<BonusManager>.instance.GetBonus(data);
		item.requirement = Singleton<RequirementManager>.instance.GetRequirement(data);
		item.SetRarity(GetFloat(data, DataConstants.DataType.RARITY.ToString ()));

		list.Add (item);
		this.OnAddItem(data, item);
	}

	protected virtual void OnAddItem( Dictionary<string, string> data, T item)
	{
	}

}
