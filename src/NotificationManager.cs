/*
 * Builds NotificationData entries from CSV rows and groups them by type. OnLoadCSV gives every
 * NotificationType an empty list and sets the file name to Notifications. Each row passed to
 * OnLoadCSVItem then becomes an item filed under its TYPE column, so callers can read dictionary
 * per type.
 */
using UnityEngine;
using System.Collections.Generic;

public class NotificationData : MonoBehaviour {
	#region title
	[SerializeField] 
	private string _title;
	public string title {
		get {
			// Text is stored as set and passed through DescriptionString on each read, with no
			// requirement or bonus.
			return DataConstants.DescriptionString(_title);
		}
		set {
			_title = value;
		}
	}
	#endregion
	
	#region description
	[SerializeField] 
	private string _description;
	public string description {
		get {
			return DataConstants.DescriptionString(_description);
		}
		set {
			_description = value;
		}
	}
	#endregion

	public string sound;
	public NotificationManager.NotificationType type;
}

public class NotificationManager : DataManager<NotificationManager> {
	public enum NotificationType {None, Inactive, Timing, Gift}

	public Dictionary<NotificationType, List<NotificationData>> dictionary = new Dictionary<NotificationType, List<NotificationData>>();

	#region CSV/BinaryRead routines =================================================================
	protected override void OnLoadCSV() {
		// The lists must exist before any row is loaded, since OnLoadCSVItem indexes dictionary by
		// type and a missing key would throw.
		foreach (NotificationManager.NotificationType type in PYUtil.GetEnumArray<NotificationManager.NotificationType>()) {
			dictionary[type] = new List<NotificationData>();			
		}
		csvFilename = "Notifications";
	}

	/// <summary>
	/// Called when a CSV item is read from CSVValueManager
	/// </summary>
	protected override void OnLoadCSVItem(Dictionary<string,string> data) {
		//create new item and set all the properties from csv
		NotificationData item = AddItem<NotificationData>( GetString(data, DataConstants.DataType.ID.ToString()));
		item.title = GetString(data, DataConstants.DataType.TITLE.ToString());
		item.description = GetString(data, DataConstants.DataType.DESCRIPTION.ToString());
		item.sound = GetString(data, DataConstants.DataType.SOUND.ToString());
		item.type = GetTypeData<NotificationType>(data, DataConstants.DataType.TYPE.ToString());
		// Rows sharing a type are appended in reading order.
		dictionary [item.type].Add (item);
	}
	#endregion
}
