/*
 * The social screen: achievement and leaderboard buttons for the platform game service, plus a
 * sliding friends panel that shows either a login prompt or a friends ranking list. The ranking
 * list is rebuilt in Update whenever isDirty is set. isDirty starts true and is set again by the
 * profile manager's callback. Setting isFriendLoggedIn or isFriendPanelDisplayed updates the
 * visible views at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class UILeaderboard : ETCUIObject
{
	public enum LeaderboardType {
		None,
		Achievement,
		Leaderboard,
		Friends
	}

	private List<UIButton> buttons = new List<UIButton>();
	private GameObject you = null;
	private PYScrollView scrollView;
	private bool isDirty = true;

	private LeaderboardType _type;
	/// <summary>
	/// Assigning type only stores the value; nothing else on this screen reacts to it.
	/// </summary>
	public LeaderboardType type {
		get {
			return _type;
		} set {
			if(_type != value) {
				_type = value;
			}
		}
	}
	
	public void OnButtonAchievement()
	{
		type = LeaderboardType.Achievement;
		// On the first tap the flag is set and authentication starts instead of opening the panel.
		// Later taps open the panel, because the flag is already set.
		if(Singleton<GameValueManager>.instance.GetBool(GameValueManager.GameValueType.IS_LOGGEDIN_PLAY_SERVICES)) {
			FUGameKitManager.Instance.PopupAchievementsPanel();
		} else {
			Singleton<GameValueManager>.instance.SetBool(GameValueManager.GameValueType.IS_LOGGEDIN_PLAY_SERVICES, true);
			FUGameKitManager.Instance.AuthenticatePlayer();
		}
	}

	public void OnButtonLeaderboard()
	{
		AnalyticsManager.Instance.LogEnterLeaderboard();
		
		type = LeaderboardType.Leaderboard;
		if(Singleton<GameValueManager>.instance.GetBool(GameValueManager.GameValueType.IS_LOGGEDIN_PLAY_SERVICES)) {
			FUGameKitManager.Instance.PopupLeaderboardPanel();
		} else {
			Singleton<GameValueManager>.instance.SetBool(GameValueManager.GameValueType.IS_LOGGEDIN_PLAY_SERVICES, true);
			FUGameKitManager.Instance.AuthenticatePlayer();
		}
	}
	
	public void OnButtonFriends()
	{
		type = LeaderboardType.Friends;
	}

	protected override void OnPreload() 
	{
		base.OnPreload();
		
		scrollView = GetObject("FriendScrollView").GetComponent<PYScrollView>();
		
		SetValue("LabelFriendInviteReward", Singleton<GameValueManager>.instance.GetValue("FRIEND_INVITE_REWARD"));

		buttons.Add(GetButton("ButtonAchievement").button);
		buttons.Add(GetButton("ButtonFriends").button);
		buttons.Add(GetButton("ButtonLeaderboard").button);		
		
		// Removing each button's tween target and animator stops the tab buttons from animating on
		// press.
		foreach(UIButton button in buttons) {
			button.tweenTarget = null;
			RemoveAnimator(button.name);
		}
		
		// Assigning false runs the setter, so the login view and the closed panel are set up
		// before any list is built.
		isFriendLoggedIn = false;
		type = LeaderboardType.Friends;
		
		Singleton<LBProfileManager>.instance.OnShouldUpdateLeaderboardUI += OnShouldUpdateLeaderboardUI;
		
		FUSocialManager.Instance.OnInviteFinished += delegate(string requestId, List<string> friendIds) {
			if(friendIds != null && friendIds.Count > 0) {
				AnalyticsManager.Instance.LogInviteFriends();
				UIFacebookInviteReward popup = Singleton<ETCUIController>.instance.Show<UIFacebookInviteReward>();
				// The reward is paid for each friend invited: with FRIEND_INVITE_REWARD at 50,
				// inviting 3 friends gives 150. An empty or null list shows no pop-up.
				popup.reward = Singleton<GameValueManager>.instance.GetValue("FRIEND_INVITE_REWARD") * friendIds.Count;
			}
		};
	}
	
	protected override void OnShow()
	{
		base.OnShow();
		
		ShowBackPanelCustom(GameLayerController.GameLayerMask.UI, new Color(0.007843138f, 0.1882353F, 0.30980393F, 0.97F), 0.3f);
		ChangeGamePanelState(UIGamePanel.ButtonState.Back);
		
		Singleton<LBProfileManager>.instance.FriendScoreFetchFromLeaderboard();
	}
	
	private void Update()
	{
		// The callback only sets the flag, and the rebuild runs here, once per frame at most,
		// however many callbacks arrived.
		if(isDirty) {
			UpdateLeaderboard();
			isDirty = false;
		}
	}
	
	private void OnShouldUpdateLeaderboardUI()
	{
		isDirty = true;
		
		print("Update Leaderboard callback");
	}
	
	/// <summary>
	/// Centring waits for the end of the frame so the newly added rows have been laid out.
	/// </summary>
	private IEnumerator ScrollToYouHelper()
	{
		yield return new WaitForEndOfFrame();
		scrollView.CenterOn(you);
	}
	
	private void UpdateLeaderboard()
	{
		isFriendLoggedIn = FUSocialManager.Instance.isLoggedIn();
		
		print("Update Leaderboard " + isFriendLoggedIn);
		// When not logged in, the friends panel is opened to show the login prompt, and the list
		// is left as it was.
		if(!isFriendLoggedIn) {
			isFriendPanelDisplayed = true;
			return;
		}
		
		scrollView.Clear();
		
		List<LBPlayerInfo> lbPlayers = Singleton<LBProfileManager>.instance.GetLBPlayers();
		if(lbPlayers != null) {
			for(int i=0; i<lbPlayers.Count; i++) {
				LBPlayerInfo item = lbPlayers[i];
				// Rows follow the order of the list returned, so the rank shown is the list
				// position plus one.
				GameObject instantiatedGameObject = Singleton<ETCUIController>.instance.InstantiateUIObject("UITools/UILeaderboardItem", null, false);
                UILeaderboardItem instantiatedObject = instantiatedGameObject.GetComponent<UILeaderboardItem>();
                instantiatedObject.Preload();
                scrollView.AddItem(instantiatedObject.gameObject);
				
				instantiatedObject.SetItem(item, i+1);
				
				if(item.isMyself) { 
					// The single highlight texture is moved into the player's own row, and that
					// row is remembered as the one to centre on.
					GetObject("TextureHighlight").transform.SetParent(instantiatedObject.transform, false);
					you = instantiatedObject.gameObject;
				}
			}
		}
		
		StartCoroutine("ScrollToYouHelper");
		// Hides the touch blocker that OnButtonFriendLogin raised for up to 7 seconds.
		Singleton<GameLayerController>.instance.GetLayer(GameLayerController.GameLayerMask.TouchBlocker).gameObject.GetComponentInChildren<TouchBlocker>().Hide();
	}
	
	private LBPlayerInfo GetRandomPlayer(bool isMyself = false)
	{
		return new LBPlayerInfo() {
			name = "Blah",
			score = UnityEngine.Random.Range(1, 100),
			image = "pathname",
			isMyself = isMyself
		};
	}
	
	protected override void OnHide()
	{
		base.OnHide();	
		
		// The friends panel is closed on hide, so it reopens closed.
		isFriendPanelDisplayed = false;
	}
	
	public void OnButtonFriendInvite()
	{
		FUSocialManager.Instance.Invite("Gelatinous globs to be glooped - join me in Glob Trotters!", "Invite friends to play Glob Trotters!");
	}
	
	public void OnButtonFriendLogin()
	{
		AnalyticsManager.Instance.LogConnectFacebook();
		
		FUSocialManager.Instance.Login();
		Singleton<GameLayerController>.instance.GetLayer(GameLayerController.GameLayerMask.TouchBlocker).gameObject.GetComponentInChildren<TouchBlocker>().Show(7f);
	}
	
	public void OnButtonFriendPanel()
	{
		isFriendPanelDisplayed = !isFriendPanelDisplayed;
	}
	
	
	private bool _isFriendLoggedIn;
	private bool isFriendLoggedIn {
		get {
			return _isFriendLoggedIn;
		} set {
			_isFriendLoggedIn = value;
			
			if(!_isFriendLoggedIn) {
				GetObject("FriendScrollView").SetActive(false);
				GetObject("FriendLogin").SetActive(true);
				GetObject("FriendInvite").SetActive(false);
				
				GetObject("GridFriendInvite").GetComponent<UIGrid>().Reposition();
				UpdateFriendPanel();
			} else {
				GetObject("FriendScrollView").SetActive(true);
				GetObject("FriendLogin").SetActive(false);
				GetObject("FriendInvite").SetActive(true);
				
				GetObject("GridFriendInvite").GetComponent<UIGrid>().Reposition();
				UpdateFriendPanel();
			}
		}
	}
	
	private bool _isFriendPanelDisplayed;
	private bool isFriendPanelDisplayed {
		get {
			return _isFriendPanelDisplayed;
		} set {
			_isFriendPanelDisplayed = value;
			UpdateFriendPanel();
		}
	}
	
	private void UpdateFriendPanel()
	{
		TweenRotation.Begin(GetObject("SpriteToggle"), 0.3f, Quaternion.Euler(new Vector3(0f, 0f, isFriendPanelDisplayed ? 180f : 0f))).method = UITweener.Method.EaseInOut;
		
		if(!isFriendPanelDisplayed) {
			GetObject("FriendPanel").GetComponent<TweenPosition>().PlayReverse();
		} else {
			TweenPosition tween = GetObject("FriendPanel").GetComponent<TweenPosition>();
			// The open position is y 1280 when logged in and 1515 when the login prompt is shown.
			// The toggle sprite turns 180 degrees while the panel is open.
			tween.to = new Vector3(0f, isFriendLoggedIn ? 1280f : 1515f, 0f);
			tween.PlayForward();
		}
	}
}
