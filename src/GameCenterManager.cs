/*
 * Loads achievement and leaderboard entries from two CSV files into GameCenterData items and wires
 * their events. Achievement unlocks raise OnAchievementUnlocked and are submitted to
 * FUGameKitManager. Leaderboard entries raise OnLeaderboardStatChanged either when their tracked
 * game value changes or when their requirement completes. Any item with a requirement unlocks
 * itself when that requirement completes. Saving stores each unlocked flag and submits the current
 * value of typed entries as a leaderboard score, while restoring reloads the flag and unlocks
 * items whose requirement is already complete.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

/// <summary> Simple Achievements system </summary>
public class GameCenterManager : DataManager<GameCenterManager> {
	public delegate void delegateOnAchievementUnlocked(GameCenterData item);
	public delegate void delegateOnLeaderboardStatChanged(GameCenterData item);
	
	public delegateOnAchievementUnlocked OnAchievementUnlocked;
	public delegateOnLeaderboardStatChanged OnLeaderboardStatChanged;

	protected override void OnLoadCSV ()
	{
		Dictionary<string, string>[] achievements = CSVController.instance.ReadCSVFile("GCAchievements");
		for (int n = 0; n < achievements.Length; ++n) {
			Dictionary<string, string> data = achievements [n];
			var item = CreateItemFromData (data);
			// The handler ignores its argument and closes over item, so each achievement reports
			// itself.
			item.OnUnlock += delegate(UnlockableItem theItem) {
				OnAchievementUnlockedHelper(item);
			};
		}

		Dictionary<string, string>[] leaderboards = CSVController.instance.ReadCSVFile("GCLeaderboard");
		for (int n = 0; n < leaderboards.Length; ++n) {
			Dictionary<string, string> data = leaderboards [n];
			var item = CreateItemFromData (data);
			// Entries without a requirement are driven by GameValueManager; those typed NC track
			// no value and get no handler.
			if (item.requirement == null) {
				//leaderboard
				if (item.type != GameValueManager.GameValueType.NC) {
					// One handler per entry is added to the shared OnValueChanged event, and each
					// one filters on its own type.
					GameValueManager.instance.OnValueChanged += delegate(GameValueManager.GameValueType t, float v) {
						if (t == item.type) {
							OnLeaderboardStatChangedHelper(item);
						}
					};
				}

			} else {
				item.requirement.OnComplete += delegate(Requirement req) {
					OnLeaderboardStatChangedHelper(item);					
				};
			}
		}
	}

	GameCenterData CreateItemFromData(Dictionary<string,string> data) {
		var item = this.AddItem<GameCenterData>(GetString(data, DataConstants.DataType.ID.ToString()));
		
		item.title = GetString(data, DataConstants.DataType.TITLE.ToString());
		item.description = GetString(data, DataConstants.DataType.DESCRIPTION.ToString());
		item.icon = GetString(data, DataConstants.DataType.ICON.ToString());
		
		item.type = GetTypeData<GameValueManager.GameValueType>(data, DataConstants.DataType.TYPE.ToString());
		item.id = GetString(data, "ID_ANDROID");
		// IS_HIDDEN counts as hidden only when it is above 0.
		item.isHidden = GetInt(data, "IS_HIDDEN") > 0;
		item.requirement = RequirementManager.instance.GetRequirement(data);
		// Completing the requirement unlocks the item, from the first start on.
		if (item.requirement != null)
			item.requirement.OnComplete += delegate(Requirement theRequirement) {
				item.Unlock ();
			};
		return item;
	}

	void OnAchievementUnlockedHelper(GameCenterData item) {
		if (OnAchievementUnlocked != null)
			OnAchievementUnlocked (item);

		FUGameKitManager.Instance.SubmitAchievement (item.id, 100);
	}

	void OnLeaderboardStatChangedHelper(GameCenterData item) {
		if (OnLeaderboardStatChanged != null)
			OnLeaderboardStatChanged (item);
	}
	#region save


	protected override void OnSaveItem (MonoBehaviour i, ref JSONNode jItem)	{
		var item = (GameCenterData)i;
		jItem["UNLOCKED"] = BoolString(item.isUnlocked);
		
		if (item.type != GameValueManager.GameValueType.NC) {
			// The float value is truncated toward zero, so 12.9 is submitted as 12.
			FUGameKitManager.Instance.SubmitLeaderboard (item.id, (long)GameValueManager.instance.GetValue(item.type));
		}
	}

	protected override void OnRestoreItem (MonoBehaviour i, ref JSONNode jItem)
	{
		var item = (GameCenterData)i;
		item.isUnlocked = jItem["UNLOCKED"].AsBool;

		if (item.requirement != null) {
			if (item.requirement.isComplete)
				item.Unlock();
		}
	}

	#endregion
}
