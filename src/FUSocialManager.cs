/*
 * Wraps Soomla Profile for Facebook behind a lazily created single instance. Its first use runs
 * the private constructor, which initialises the profile module and hooks a private handler to
 * each ProfileEvents event it uses. Each handler drops the provider and, except for the contact
 * events, the payload, then forwards what is left to a matching public Action field when one is
 * set. Requests are always sent with an empty payload and, where the call accepts one, a null
 * reward.
 */
using System;
using System.Collections.Generic;
using Soomla.Profile;

public class FUSocialManager
{
	#region SINGLETON

	private static FUSocialManager _instance;

	/// <summary>
	/// The first read creates the manager and so initialises Soomla Profile; later reads return the
	/// same object.
	/// </summary>
	public static FUSocialManager Instance {
		get {
			if (_instance == null) {
				_instance = new FUSocialManager ();
			}
			return _instance;
		}
	}

	#endregion

	#region Soomla profile events mapping

	/// <summary>
	/// These are plain Action fields, not events, so a caller assigning with = replaces any earlier
	/// handler. Each forwarding handler checks for null before invoking.
	/// </summary>
	public Action 						OnSocialManagerInitialized;
	public Action<UserProfile, bool>	OnLoginFinished;
	public Action<string> 				OnLoginFailed ;

	public Action 						OnLogoutFinished;
	public Action<String> 				OnLogoutFailed;
	
	public Action<string, List<string>>	OnInviteFinished;
	public Action 						OnInviteCancelled;
	public Action<String> 				OnInviteFailed;
	
	public Action 						OnPostFinished;
	public Action 						OnPostCancelled;
	public Action<String> 				OnPostFailed;

	public Action<bool, string> 		OnGetFriendsStart;
	public Action<SocialPageData<UserProfile>, string>	OnGetFriendsFinished;
	public Action<String, bool, string>	OnGetFriendsFailed;

	#endregion

	private FUSocialManager ()
	{		
		SoomlaProfile.Initialize ();
		ProfileEvents.OnSoomlaProfileInitialized += OnThisSoomlaProfileInitialized;
		
		ProfileEvents.OnLoginFinished += OnThisLoginFinished;
		ProfileEvents.OnLoginFailed += OnThisLoginFailed;
		
		ProfileEvents.OnLogoutFinished += OnThisLogoutFinished;
		ProfileEvents.OnLogoutFailed += OnThisLogoutFailed;
		
		ProfileEvents.OnInviteFinished += OnThisInviteFinished;
		ProfileEvents.OnInviteCancelled += OnThisInviteCancelled;
		ProfileEvents.OnInviteFailed += OnThisInviteFailed;
		
		// Every social action type is reported through the Post callbacks; the action type
		// argument is ignored.
		ProfileEvents.OnSocialActionFinished += OnThisSocialActionFinished;
		ProfileEvents.OnSocialActionCancelled += OnThisSocialActionCancelled;
		ProfileEvents.OnSocialActionFailed += OnThisSocialActionFailed;
		
		ProfileEvents.OnGetContactsStarted += OnThisGetContactsStarted;
		ProfileEvents.OnGetContactsFinished += OnThisGetContactsFinished;
	 	ProfileEvents.OnGetContactsFailed += OnThisGetContactsFailed;
	}

	public void Login ()
	{
		// Login always targets Facebook, with an empty payload and no reward.
		SoomlaProfile.Login (Provider.FACEBOOK, "", null);
	}
	
	public void Logout ()
	{
		SoomlaProfile.Logout (Provider.FACEBOOK);
	}

	public void UpdateStory (string message, string name, string caption, string description, string link, string picUrl)
	{
		// Story fields are passed through unchanged; the payload is empty and there is no reward.
		SoomlaProfile.UpdateStory (Provider.FACEBOOK, message, name, caption, description, link, picUrl, "", null);
	}

	public void Invite (string message, string title)
	{
		SoomlaProfile.Invite (Provider.FACEBOOK, message, title, "", null);
	}

	/// <summary>
	/// Reports the Facebook login state only.
	/// </summary>
	public bool isLoggedIn ()
	{
		return SoomlaProfile.IsLoggedIn (Provider.FACEBOOK);
	}

	public void GetInGameFriends (bool fromStart)
	{
		// fromStart is passed through and comes back to the caller in the started and failed
		// callbacks.
		SoomlaProfile.GetContacts (Provider.FACEBOOK, fromStart, "");
	}

	#region ProfileEvents callback
	
	private void OnThisSoomlaProfileInitialized ()
	{
		if (OnSocialManagerInitialized != null) {
			OnSocialManagerInitialized ();
		}

		// Logs after subscribers have run, whether or not any were set.
		UnityEngine.Debug.Log ("FUSocialManager - OnThisSoomlaProfileInitialized");
	}
	
	private void OnThisLoginFinished (UserProfile profile, bool autoLogin, string payload)
	{
		if (OnLoginFinished != null) {
			// The payload is dropped; only the profile and the auto-login flag reach subscribers.
			OnLoginFinished (profile, autoLogin);
		}
	}

	private void OnThisLoginFailed (Provider provider, string payload, string error)
	{
		if (OnLoginFailed != null) {
			// Subscribers get only the error text, not the provider or payload.
			OnLoginFailed (error);
		}
	}
	
	private void OnThisLogoutFinished (Provider provider)
	{
		if (OnLogoutFinished != null) {
			OnLogoutFinished ();
		}
	}
	
	private void OnThisLogoutFailed (Provider provider, string error)
	{
		if (OnLogoutFailed != null) {
			OnLogoutFailed (error);
		}
	}
	
	private void OnThisInviteFinished (Provider provider, string requestId, List<string> invitedIDs, string payload)
	{
		if (OnInviteFinished != null) {
			// The request ID and the list of invited IDs are forwarded as they are.
			OnInviteFinished (requestId, invitedIDs);
		}
	}
	
	private void OnThisInviteCancelled (Provider provider, string payload)
	{
		if (OnInviteCancelled != null) {
			OnInviteCancelled ();
		}
	}
	
	private void OnThisInviteFailed (Provider provider, string payload, string error)
	{
		if (OnInviteFailed != null) {
			OnInviteFailed (error);
		}
	}
	
	private void OnThisSocialActionFinished (Provider p, SocialActionType type, string payload)
	{
		if (OnPostFinished != null) {
			OnPostFinished ();
		}
	}
	
	private void OnThisSocialActionCancelled (Provider p, SocialActionType type, string payload)
	{
		if (OnPostCancelled != null) {
			OnPostCancelled ();
		}
	}

	private void OnThisSocialActionFailed (Provider p, SocialActionType type, string payload, string error)
	{
		// Subscribers get only the error text.
		if (OnPostFailed != null) {
			OnPostFailed (error);
		}
	}

	private void OnThisGetContactsStarted (Provider p, bool fromStart, string payload)
	{
		if (OnGetFriendsStart != null) {
			// Unlike most other handlers, the contact handlers forward the payload, here together
			// with fromStart.
			OnGetFriendsStart (fromStart, payload);
		}
	}

	private void OnThisGetContactsFinished (Provider p, SocialPageData<UserProfile> contactsPage, string payload)
	{
		if (OnGetFriendsFinished != null) {
			// One page of contacts is forwarded for each finished event.
			OnGetFriendsFinished (contactsPage, payload);
		}
	}

	private void OnThisGetContactsFailed (Provider p, string error, bool fromStart, string payload)
	{
		if (OnGetFriendsFailed != null) {
			// The error, fromStart and payload are all forwarded.
			OnGetFriendsFailed (error, fromStart, payload);
		}
	}

	#endregion
}
