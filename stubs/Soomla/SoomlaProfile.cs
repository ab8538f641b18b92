// Stand-in for Soomla Profile's Facebook provider and Soomla core (not available here): the player and the
// friends come from social.json (embedded beside this file), their picture addresses under GAME_SERVER_URL
// (the leaderboard server stand-in answers them); every answer comes on a later frame; the signed-in state is
// kept in PlayerPrefs, as the Facebook session outlives a restart.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;
using UnityEngine;
using UnityEngine.StandIn;

namespace Soomla
{
	// Soomla core: the reward type that Login, Invite and UpdateStory take (the game passes null).
	public class Reward
	{
	}
}

namespace Soomla.Profile
{
	public enum Provider { FACEBOOK }

	public enum SocialActionType { UPDATE_STORY }

	public class UserProfile
	{
		public string ProfileId, FirstName, LastName, Username, AvatarLink;
	}

	public class SocialPageData<T>
	{
		public List<T> PageData;
		public int PageNumber;
		public bool HasMore;
	}

	public static class ProfileEvents
	{
		public static event Action OnSoomlaProfileInitialized;
		public static event Action<UserProfile, bool, string> OnLoginFinished;
		public static event Action<Provider, string, string> OnLoginFailed;
		public static event Action<Provider> OnLogoutFinished;
		public static event Action<Provider, string> OnLogoutFailed;
		public static event Action<Provider, string, List<string>, string> OnInviteFinished;
		public static event Action<Provider, string> OnInviteCancelled;
		public static event Action<Provider, string, string> OnInviteFailed;
		public static event Action<Provider, SocialActionType, string> OnSocialActionFinished;
		public static event Action<Provider, SocialActionType, string> OnSocialActionCancelled;
		public static event Action<Provider, SocialActionType, string, string> OnSocialActionFailed;
		public static event Action<Provider, bool, string> OnGetContactsStarted;
		public static event Action<Provider, SocialPageData<UserProfile>, string> OnGetContactsFinished;
		public static event Action<Provider, string, bool, string> OnGetContactsFailed;

		/// <summary>
		/// Raisers exist only for the finished events and for contacts started, so the failed and
		/// cancelled events declared above never fire here. Soomla raises those when a request
		/// fails or is cancelled, and it also has Started events for login, logout, invite and
		/// story posting, which this stub lacks.
		/// </summary>
		internal static void Initialized () { if (OnSoomlaProfileInitialized != null) OnSoomlaProfileInitialized (); }
		internal static void LoginFinished (UserProfile p, string payload) { if (OnLoginFinished != null) OnLoginFinished (p, false, payload); }
		internal static void LogoutFinished (Provider p) { if (OnLogoutFinished != null) OnLogoutFinished (p); }
		internal static void InviteFinished (Provider p, string requestId, List<string> ids, string payload) { if (OnInviteFinished != null) OnInviteFinished (p, requestId, ids, payload); }
		internal static void SocialActionFinished (Provider p, SocialActionType t, string payload) { if (OnSocialActionFinished != null) OnSocialActionFinished (p, t, payload); }
		internal static void ContactsStarted (Provider p, bool fromStart, string payload) { if (OnGetContactsStarted != null) OnGetContactsStarted (p, fromStart, payload); }
		internal static void ContactsFinished (Provider p, SocialPageData<UserProfile> page, string payload) { if (OnGetContactsFinished != null) OnGetContactsFinished (p, page, payload); }
	}

	// The player and friends of social.json.
	internal static class SocialData
	{
		static UserProfile player;
		static List<UserProfile> friends;

		public static UserProfile Player { get { Load (); return player; } }
		public static List<UserProfile> Friends { get { Load (); return friends; } }

		static void Load ()
		{
			using (var stream = Assembly.GetExecutingAssembly ().GetManifestResourceStream ("Soomla.social.json"))
			using (JsonDocument doc = JsonDocument.Parse (stream)) {
				player = Read (doc.RootElement.GetProperty ("player"));
				friends = new List<UserProfile> ();
				foreach (JsonElement f in doc.RootElement.GetProperty ("friends").EnumerateArray ()) friends.Add (Read (f));
			}
		}

		static UserProfile Read (JsonElement e)
		{
			return new UserProfile {
				ProfileId = e.GetProperty ("id").GetString (),
				FirstName = e.GetProperty ("firstName").GetString (),
				LastName = e.GetProperty ("lastName").GetString (),
				Username = e.GetProperty ("username").GetString (),
				AvatarLink = Environment.GetEnvironmentVariable ("GAME_SERVER_URL") + e.GetProperty ("avatar").GetString ()
			};
		}
	}

	public static class SoomlaProfile
	{
		public const int ContactsPageSize = 3; // friends per GetContacts page
		static int nextPage;
		static int inviteCount;

		static string LoggedInKey (Provider provider)
		{
			return "soomla.profile." + provider + ".loggedIn";
		}

		public static void Initialize ()
		{
			Engine.Later (ProfileEvents.Initialized);
		}

		public static bool IsLoggedIn (Provider provider)
		{
			return PlayerPrefs.GetInt (LoggedInKey (provider), 0) == 1;
		}

		/// <summary>
		/// The reward is ignored here and in Invite and UpdateStory, whereas Soomla grants it when
		/// the action succeeds. Login here never fails and needs no dialog; it just marks the
		/// provider signed in one frame later.
		/// </summary>
		public static void Login (Provider provider, string payload, Reward reward)
		{
			Engine.Later (() => {
				PlayerPrefs.SetInt (LoggedInKey (provider), 1);
				Debug.Log ("Soomla Profile: " + SocialData.Player.Username + " signed in to " + provider);
				ProfileEvents.LoginFinished (SocialData.Player, payload);
			});
		}

		public static void Logout (Provider provider)
		{
			Engine.Later (() => {
				PlayerPrefs.SetInt (LoggedInKey (provider), 0);
				ProfileEvents.LogoutFinished (provider);
			});
		}

		// Started on the next frame, the page of friends on the one after; fromStart begins again at page 1.
		public static void GetContacts (Provider provider, bool fromStart, string payload)
		{
			if (fromStart) nextPage = 0;
			int page = nextPage++;
			List<UserProfile> all = SocialData.Friends;
			int first = Math.Min (page * ContactsPageSize, all.Count);
			var data = new SocialPageData<UserProfile> {
				PageData = all.GetRange (first, Math.Min (ContactsPageSize, all.Count - first)),
				PageNumber = page + 1,
				HasMore = first + ContactsPageSize < all.Count
			};
			Engine.Later (() => {
				ProfileEvents.ContactsStarted (provider, fromStart, payload);
				Engine.Later (() => ProfileEvents.ContactsFinished (provider, data, payload));
			});
		}

		// The invite dialog sends the request to every friend.
		public static void Invite (Provider provider, string inviteMessage, string dialogTitle, string payload, Reward reward)
		{
			List<string> ids = SocialData.Friends.ConvertAll (f => f.ProfileId);
			string requestId = "request" + (++inviteCount);
			Debug.Log ("Soomla Profile: invite \"" + inviteMessage + "\" (" + dialogTitle + ") sent to " + string.Join (",", ids));
			Engine.Later (() => ProfileEvents.InviteFinished (provider, requestId, ids, payload));
		}

		public static void UpdateStory (Provider provider, string message, string name, string caption, string description,
			string link, string pictureUrl, string payload, Reward reward)
		{
			Debug.Log ("Soomla Profile: story posted: " + message + " | " + name + " | " + caption + " | " + description + " | " + link + " | " + pictureUrl);
			Engine.Later (() => ProfileEvents.SocialActionFinished (provider, SocialActionType.UPDATE_STORY, payload));
		}
	}
}
