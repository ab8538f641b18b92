/*
 * Keeps the player's leaderboard profile and friends in step between the social login, two local
 * binary files and a leaderboard server. Awake sets the file paths, makes sure the avatar folder
 * exists, and configures a formatter limited to the save-data types before loading. Start
 * subscribes to the social manager and schedules repeated friend-score fetches and one
 * push-registration attempt. A social login creates or updates the profile, then friend pages are
 * merged until the last one, when friends no longer listed are dropped, data is saved and a
 * leaderboard login is sent. HandleResponseFromLeaderboard parses server replies, updates the
 * profile or friend scores, fires the UI callbacks and saves.
 */
using UnityEngine;
using System;
using System.IO;
using System.IO.Compression;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Linq;
using Soomla.Profile;
using SimpleJSON;

public class LBProfileManager: Singleton<LBProfileManager> 
{
	/// <summary>
	/// PlayerPrefs key; any stored value above 0 counts as registered.
	/// </summary>
	public const string IS_REGISTERED_NOTIFICATION = "IS_REGISTERED_NOTIFICATION";
	
	//-------------------------------------
	public LeaderboardClient clientManager; 	

	[HideInInspector] 	// cause it will be assigned during load functon
	public LBProfile profile;

	/// <summary>
	/// Keyed by social profile ID, which equals each LBFriend's fb_id; the key set is what
	/// GetFriendList sends to the server.
	/// </summary>
	private Dictionary<string,LBFriend> friends = new Dictionary<string, LBFriend>();
	/// <summary>
	/// Collects the IDs seen across the friend pages of one fetch; after the last page, friends
	/// missing from it are removed.
	/// </summary>
	private List<string> friendIDList = new List<string>();

	private string profileDatPath;
	private string friendDatPath;

	/// <summary>
	/// Shared by Load and Save; its binder has to be set before Load runs, which Awake ensures.
	/// </summary>
	private BinaryFormatter  formatter;
	#region Delegate

	public delegate void FacebookUserSwitchedDelegate(float score);
	public FacebookUserSwitchedDelegate OnFacebookUserSwitched;

	public delegate void ShouldUpdateLeaderboardUIDelegate();
	public ShouldUpdateLeaderboardUIDelegate OnShouldUpdateLeaderboardUI;
	#endregion Delegate

	// Only lets the saved profile and friend types be read back from disk.
	private class SaveDataBinder : SerializationBinder
	{
		public override Type BindToType(string assemblyName, string typeName)
		{
			// An unresolvable or disallowed type aborts deserialization with an exception, which
			// Load catches and logs.
			Type type = Type.GetType(typeName + ", " + assemblyName);

			if (type == null || !IsAllowed(type))
			{
				throw new SerializationException("Unexpected type in save data: " + typeName);
			}

			return type;
		}

		private static bool IsAllowed(Type type)
		{
			if (type.IsArray)
			{
				// Arrays are judged by their element type, nested arrays recursively.
				return IsAllowed(type.GetElementType());
			}

			if (type == typeof(string) || type.IsPrimitive || type == typeof(LBProfile) || type == typeof(LBFriend) || type == typeof(LBUser))
			{
				return true;
			}

			// Core-library generic collections pass only when every type argument passes; for
			// example, Dictionary<string, float> passes because float is primitive.
			if (type.Namespace == "System.Collections.Generic" && type.Assembly == typeof(object).Assembly)
			{
				if (type.IsGenericType)
				{
					foreach (Type argument in type.GetGenericArguments())
					{
						if (!IsAllowed(argument))
						{
							return false;
						}
					}
				}
				return true;
			}

			return false;
		}
	}

	#region UNITY CALLBACK

	public override void Awake() 
	{
		base.Awake ();

		profileDatPath = Application.persistentDataPath + "/" + LeaderboardConstants.PROFILE_DAT_NAME;
		friendDatPath = Application.persistentDataPath + "/" + LeaderboardConstants.FRIENDS_DAT_NAME;

		string avatarFolderPath = Application.persistentDataPath + "/" + LeaderboardConstants.AVATARS_FOLDER;
		// The folder must exist before avatar downloads write files into it.
		bool  isAvatarFolderExist = Directory.Exists(avatarFolderPath);
		if (!isAvatarFolderExist)
		{
			Directory.CreateDirectory(avatarFolderPath);
		}
		formatter = new BinaryFormatter();
		formatter.Binder = new SaveDataBinder();
		// Runs after the binder is assigned, so loading is already restricted to the allowed
		// types.
		Load();
	}

	void Start () 
	{
		FUSocialManager socialMgr = FUSocialManager.Instance;
		socialMgr.OnLoginFinished += OnLoginFromFacebook;
		// The login handler requests friends, and the friends handler sends the leaderboard login
		// after the last page; the timed fetch starts at 0 seconds and repeats every 600.
		socialMgr.OnGetFriendsFinished += OnGetFriendsFromFacebook;

		// fetch freidnds data every 10 minute
		InvokeRepeating("FriendScoreFetchFromLeaderboard", 0.0f, 600.0f);

		// try register Notification
		Invoke("TryRegisterPushNotification", 3.0f);
	}
	#endregion UNITY CALLBACK

	public bool IsRegisteredNotification()
	{
		int val = PlayerPrefs.GetInt(IS_REGISTERED_NOTIFICATION, 0);

		// A missing key yields 0, so a fresh install counts as not registered.
		return (val > 0) ? true : false;
	}

	public bool IsFacebookEnabled()
	{
		return FUSocialManager.Instance.isLoggedIn();
    }

	//load data at begining
	public void Load()
	{
		// Each file is checked separately; a missing file leaves profile null or friends as the
		// current dictionary.
		bool profileDatExist = File.Exists(profileDatPath);
		bool friendDatExist = File.Exists(friendDatPath);

		try
		{
			if (profileDatExist)
			{
				using (FileStream profileFile = new FileStream(profileDatPath, FileMode.Open, FileAccess.Read))
				{
					// One try covers both reads, so a failure on the profile file also skips
					// loading the friends file.
					profile = (LBProfile)formatter.Deserialize(profileFile);
				}
			}

			if (friendDatExist)
			{
				using (FileStream friendFile = new FileStream(friendDatPath, FileMode.Open, FileAccess.Read))
				{
					friends = (Dictionary<string, LBFriend>)formatter.Deserialize(friendFile);
				}
			}
		}
		catch(Exception e)
		{
			Debug.Log("LBProfileManager Load Exception: " +  e);
		}
	}


	// User manually save to file. Ex: loading screen.
	public void Save()
	{
		try
		{
			if (profile != null)
			{
				// FileMode.Create overwrites the whole file on each save.
				FileStream profileFile = new FileStream(profileDatPath, FileMode.Create, FileAccess.Write);
				formatter.Serialize(profileFile, profile);
				profileFile.Close();
			}
			

			if (friends != null)
			{
				FileStream friendFile = new FileStream(friendDatPath, FileMode.Create, FileAccess.Write);
				formatter.Serialize(friendFile, friends);
				friendFile.Close();
			}
		}
		catch(Exception e)
		{
			Debug.Log("LBProfileManager Save Exception: " +  e);
		}
	}

	public void Reset()
	{

	}

	//Return all players including current user in leaderboard, sorted by default rank(INGAME_NO.1 for now)
	public List<LBPlayerInfo> GetLBPlayers()
	{
		return GetLBPlayerList(true);
	}

	// Return current user's best friend in leaderboard
	public LBPlayerInfo GetFriendsBest()
	{
		List<LBPlayerInfo> friendsList = GetLBPlayerList(false);
		// GetLBPlayerList returns null rather than an empty list, so a non-null list always has an
		// entry, and after the descending sort the first one holds the highest score.
		if(friendsList == null)
		{
			return null;
		}
		return friendsList[0];
	}

	//Return current user's friends only, sorted by default rank(INGAME_NO.1 for now)
	private List<LBPlayerInfo> GetLBPlayerList(bool includeSelf)
	{
		List<LBPlayerInfo> list = null;

		if (IsFacebookEnabled())
		{
			list = new List<LBPlayerInfo>();

			if (includeSelf)
			{
				// Needs profile to be non-null whenever the social login is active.
				list.Add( new LBPlayerInfo(profile, true) );
			}

			foreach(KeyValuePair<string, LBFriend> item in friends)
			{                  
				list.Add( new LBPlayerInfo(item.Value, false) );;
			}
	
			if (list.Count > 0)
			{
				// OrderByDescending is stable, so on equal scores the player stays ahead of
				// friends and friends keep dictionary order.
				list = list.OrderByDescending(item => item.score).ToList();
			}
			else
			{
				// An empty result becomes null, which callers must check for.
				list = null;
			}
		}

		return list;
	}


	// ============= leaderboard related ==============
	public void LoginToLeaderboard()
	{
		if (IsFacebookEnabled())
		{
			// Friend IDs and scores are sent as comma-joined strings built by GetFriendList and
			// GetRankScores.
			clientManager.Login(profile.fb_id, profile.displayName, profile.imageURL, profile.GetRankScores(), GetFriendList());
		}
	}

	public void SubmitToLeaderboard(float score, LeaderboardConstants.LBCategory category = LeaderboardConstants.LBCategory.Default)
	{	
		string categoryName = category.ToString();
		bool isScoreChanged = false;

		if (profile.rank == null)
		{
			profile.rank = new Dictionary<string, float>();
		}

		// Scores only go up: with 50 stored, submitting 40 keeps 50 and sends nothing, while 60 is
		// stored and sent; a category's first score is always stored.
		if (profile.rank.ContainsKey(categoryName))
		{
			float oldScore = profile.rank[categoryName];

			if (oldScore < score) 
			{
				profile.rank[categoryName] = score;
				isScoreChanged = true;
			}
		}
		else 
		{
			profile.rank[categoryName] = score;
			isScoreChanged = true;
		}

		// submit player score
		if (IsFacebookEnabled() && isScoreChanged)
		{
			string pushMessage = string.Empty;
			string friendsList = GetFriendList();

			if (IsRegisteredNotification())
			{
				pushMessage = Localization.Get("NOTIFICATION_FRIEND_SCORE");
				// Fills the template's name and score placeholders; the message stays empty while
				// push is unregistered.
				pushMessage = pushMessage.Replace("{friend name}", (profile.firstName + " " + profile.lastName)).Replace("{score}", score.ToString());
			}

			clientManager.Submit(profile.authToken, score, category, friendsList, pushMessage);
		}

	}

	public void FriendScoreFetchFromLeaderboard()
	{
		if (IsFacebookEnabled())
		{
			// Called on the repeating timer set in Start, so nothing is sent while logged out.
			clientManager.FriendScore(profile.authToken, GetFriendList());
		}
	}

	//===================================
	private string GetFriendList()
	{
		string friendList = string.Empty;

		// For example, keys "a" and "b" give "a,b"; no friends gives an empty string.
		foreach(string id in friends.Keys)
		{
			friendList += id + ",";
		}

		if (friendList.Length > 0)
		{
			friendList = friendList.Remove(friendList.Length - 1);
		}

		return friendList;
	}

	// ============= facebook related ==============
	//  for facebook login instantantaneously
	private void OnLoginFromFacebook(UserProfile fbProfile, bool autoLogin)
	{		
		// create/update profile
		if (profile == null)
		{
			profile = new LBProfile(fbProfile);
		}
		else
		{
			profile.UpdateProfile(fbProfile);
		}

		// if image path has changed, or local image not exist, then re-download image
		if (profile.shouldDownloadAvatar)
		{
			// The flag is cleared before the download starts, so the next login downloads again
			// only if UpdateProfile sets it.
			profile.shouldDownloadAvatar = false;
			DownloadAvatar(profile.imageURL, profile.imagePath);
		}

		// save locally
		Save();

		// start fetching friends
		FUSocialManager.Instance.GetInGameFriends(true);
		// Starts an empty ID collection for this round of friend pages.
		friendIDList = new List<string>();
	}

	// for facebook login instantantaneously
	private void OnGetFriendsFromFacebook(SocialPageData<UserProfile> contactsPage, string payload)
	{
		// build friend list
		foreach(UserProfile fbFriendProfile in contactsPage.PageData)
		{
			// Each friend on the page is recorded so the final filter keeps it.
			friendIDList.Add(fbFriendProfile.ProfileId);

			LBFriend friend;

			if (!friends.ContainsKey(fbFriendProfile.ProfileId))
			{
				friend = new LBFriend(fbFriendProfile);
				// Stored under friend.fb_id, which LBUser takes from ProfileId, the same key used
				// for lookup.
				friends.Add(friend.fb_id, friend);
			}
			else
			{
				friend = friends[fbFriendProfile.ProfileId];
				friend.UpdateProfile(fbFriendProfile);
			}

			if (friend.shouldDownloadAvatar)
			{
				friend.shouldDownloadAvatar = false;
				DownloadAvatar(friend.imageURL, friend.imagePath);
			}
		}

		if (contactsPage.HasMore)
		{
			// Requests the next page, which calls this handler again.
			FUSocialManager.Instance.GetInGameFriends(false);
		}
		else
		{
			// Fetch again. Cause there may be friends who have stop playing game.
			friends = friends.Where(i => friendIDList.Contains(i.Key)).ToDictionary(i => i.Key, i => i.Value);
			// Saves and logs in with the pruned list, so the server sees only current friends.
			Save();

			LoginToLeaderboard();
		}

		Debug.Log("OnGetFriendsFromFacebook - ListCount:" + contactsPage.PageData.Count + " PageNumber:" + contactsPage.PageNumber+ " HasMore:" + contactsPage.HasMore);
	}

	public void TryRegisterPushNotification()
	{
		bool isNotificationNotRegister = !IsRegisteredNotification();
		bool isFBEnabled = IsFacebookEnabled();
		bool isDeviceTokenExist = !string.IsNullOrEmpty(FUSingleton<FUUtilityManager>.instance.GetDeviceToken());

		// All three conditions must hold, so a call before login or before a device token exists
		// does nothing and waits for the next attempt.
		if (isNotificationNotRegister && isFBEnabled && isDeviceTokenExist)
		{
			clientManager.RegisterPushNotification(profile.fb_id, FUSingleton<FUUtilityManager>.instance.GetDeviceToken());
		}
	}

	public void HandleResponseFromLeaderboard(string responseString)
	{
		Debug.Log("responseString length:" + (responseString != null ? responseString.Length : 0));
		// The RESPONSE field names the request type and selects the branch below.
		JSONNode response = JSON.Parse(responseString);

		string responseType = response[LeaderboardConstants.RESPONSE].Value;
		if (responseType == LeaderboardConstants.LOGIN)
		{
			// for setup profile data
			profile.HandleResponseLogin(response);
			// update friends' score
			UpdateFriendScoreWithJSON(response[LeaderboardConstants.DATA][LeaderboardConstants.FRIENDSCORE]);
			// register ios push notification
			TryRegisterPushNotification();

			if (OnFacebookUserSwitched != null)
			{
				// Rank was just rebuilt from the response; a player the server holds no Default score
				// for gets 0.
				float defaultScore;
				profile.rank.TryGetValue(LeaderboardConstants.LBCategory.Default.ToString(), out defaultScore);
				OnFacebookUserSwitched(defaultScore);
			}

			if (OnShouldUpdateLeaderboardUI != null)
			{
				OnShouldUpdateLeaderboardUI();
			}

		}
		else if (responseType == LeaderboardConstants.SUBMIT)
		{
			profile.HandleResponseSubmit(response);
		}
		else if (responseType == LeaderboardConstants.FRIENDSCORE)
		{
			UpdateFriendsRankFromLeaderboard(response);

			if (OnShouldUpdateLeaderboardUI != null)
			{
				OnShouldUpdateLeaderboardUI();
			}
		}
		else
		{
			Debug.LogError("LBProfileManager - unknown response");
		}

		// Saves for every response type, including unknown ones.
		Save();
	}

	private void UpdateFriendsRankFromLeaderboard(JSONNode response)
	{
		if (response[LeaderboardConstants.CODE].Value == LeaderboardConstants.SERVER_OK)
		{
			JSONNode friendScore = response[LeaderboardConstants.DATA][LeaderboardConstants.FRIENDSCORE];

			UpdateFriendScoreWithJSON(friendScore);
		}
	}

	private void UpdateFriendScoreWithJSON(JSONNode friendScore)
	{
		// Each entry sets one category score for one friend, overwriting the old value; IDs not in
		// friends are ignored.
		for (int i = 0; i < friendScore.Count; ++i)
		{
			JSONNode friendData = friendScore[i];
			string fbID     = friendData[LeaderboardConstants.FB_ID].Value;
			string category = friendData[LeaderboardConstants.CATEGORY].Value;
			float  score    = friendData[LeaderboardConstants.SCORE].AsFloat;

			if (friends.ContainsKey(fbID))
			{
				LBFriend f = friends[fbID];
				f.UpdateRank(category, score);
			}
		}
	}

	private void DownloadAvatar(string url, string path)
	{
		WWW www = new WWW(url);
		// The download runs as a coroutine on this component, so it stops if the component's
		// object is destroyed.
		StartCoroutine(WaitForDownloading(www, path));
	}

	private IEnumerator WaitForDownloading(WWW www, string path)
	{
		// Yielding the request resumes only after it completes, successfully or not.
		yield return www;

		// check for errors
		if (www.error == null)
		{
			// Overwrites any existing file; on failure nothing is retried, since
			// shouldDownloadAvatar was already cleared.
			File.WriteAllBytes(path, www.bytes);
			Debug.Log("WaitForDownloading success");
		}
		else 
		{
			Debug.Log("WaitForDownloading failed");
		}
	}

	// ============== test function ==============
	public void PrintFriends()
	{
		Debug.Log("================ begin ================");
		// Debug helper that logs each friend through LBFriend.ToString.
		Debug.Log("PrintFriends count:" + friends.Count);

		foreach (KeyValuePair<string, LBFriend> item in friends)
		{                  
			Debug.Log(item.Value);
		}
		Debug.Log("================ end ================");
	}
}
