/*
 * Holds one achievement or leaderboard entry read from data; its title and description are stored
 * as set and passed through DescriptionString with the requirement each time they are read.
 */
using UnityEngine;

public class GameCenterData : UnlockableItem {
	
	public string id;
	public string icon;
	public bool isHidden;

	public GameValueManager.GameValueType type;
	public Requirement requirement;

	#region title
	[SerializeField]
	private string _title;
	public string title {
		get {
			return DataConstants.DescriptionString(_title, requirement);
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
			return DataConstants.DescriptionString(_description, requirement);
		}
		set {
			_description = value;
		}
	}
	#endregion
	
}
