/*
 * Runs the results screen. It sets the shared game panel, may show an interstitial, plays a
 * new-best badge on request, and fills in the rank area and the bottom ad-or-gift slider.
 * UpdateRank shows a box for each signed-in service and asks for the leaderboard ranking, which
 * comes back through OnGotLeaderboardRanking. When both services are signed in, FadeRank and
 * FadeRankHelper call each other so the two boxes take turns. Assigning offer refreshes the
 * slider, so the ad callback that clears it also takes the ad entry away.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIGameOver : ETCUIObject
{
	private ETCOffer _offer;
	public ETCOffer offer {
		get {
			return _offer;
		}
		
		// Each assignment rebuilds the bottom slider, which keeps the Ad entry in step with
		// whether an offer is still available.
		set {
			_offer = value;
			UpdateBottomSlider();
		}
	}

	private bool isFriendLoggedIn;
	private bool isLeaderboardLoggedIn;
	private bool isShowingRank;
	
	protected override void OnPreload()
	{
		base.OnPreload();
		
		Singleton<ETCUIController>.instance.InstantiateUIObject("UITools/LotteryTip", GetObject("ButtonCharacterSelect"), true);

		SetLabelValueType("LabelYourBestScore", GameValueManager.GameValueType.STATS_BEST_SCORE);
		SetLabelValueType("LabelScore", GameValueManager.GameValueType.CURRENT_SCORE);
		SetLabelValueType("LabelCollectedCoin", GameValueManager.GameValueType.CURRENT_COINS);
		
		FUGameKitManager.Instance.OnGotLeaderboardRanking += OnGotLeaderboardRanking;
	}

	protected override void OnShow()
	{
		base.OnShow();
		
		ChangeGamePanelState(UIGamePanel.ButtonState.Best, UIGamePanel.CoinCounterState.Main);
		ShowBackPanel();
		UpdateBottomSlider();
		UpdateRank();
		
		GetObject("NewBest").SetActive(false);
		
		// The interstitial needs three things: the offer manager enables it for GameOver, an ad is
		// ready, and strictly more games have been played than INTERSTITIAL_GAMES_GAMEOVER. With
		// the setting at 3, the fourth game is the first to show one.
		if(Singleton<ETCOfferManager>.instance.GetInterstitial(ETCGameController.GameState.GameOver) && FUAdManager.Instance.IsReadyForAdRotation()) {
			if(Singleton<GameValueManager>.instance.GetValue(GameValueManager.GameValueType.STATS_GAMES) > Singleton<GameValueManager>.instance.GetValue("INTERSTITIAL_GAMES_GAMEOVER")) {
				FUAdManager.Instance.ShowInterstitialAd();
			}
		}
	}
	
	public void ShowHighScore()
	{
        StartCoroutine("ShowNewBest");
	}
	
	/// <summary>
	/// The badge first snaps, with zero duration, to transparent at five times its size. After 0.7
	/// seconds it tweens to opaque at normal size over 0.2 seconds, and only once that tween has
	/// finished does the root shake.
	/// </summary>
	private IEnumerator ShowNewBest()
	{
		float dt = 0.2f;
		
		GameObject newBest = GetObject("NewBest");
		TweenAlpha.Begin(newBest, 0f, 0f);
		TweenScale.Begin(newBest, 0f, Vector3.one * 5f);
		
		yield return new WaitForSeconds(0.7f);
		
		newBest.SetActive(true);
		TweenAlpha.Begin(newBest, dt, 1f);
		TweenScale.Begin(newBest, dt, Vector3.one);
		
		yield return new WaitForSeconds(dt);
		Singleton<PYAnimationController>.instance.Shake(Singleton<ETCGameController>.instance.root, 2f, 0.3f);
	}
	
	private void UpdateRank()
	{
		isLeaderboardLoggedIn = FUGameKitManager.Instance.IsPlayerAuthenticated();
		isFriendLoggedIn = FUSocialManager.Instance.isLoggedIn();
		
		// isShowingRank starts true only when the leaderboard is signed in, so the global rank box
		// is the one shown first.
		isShowingRank = isLeaderboardLoggedIn;
		
		GetObject("FriendBest").SetActive(isFriendLoggedIn);
		GetObject("GlobalRank").SetActive(isLeaderboardLoggedIn);
		
		if(isLeaderboardLoggedIn) {
			GameCenterData gcData = (GameCenterData) Singleton<GameCenterManager>.instance.GetItem("LEADERBOARD_1");
			FUGameKitManager.Instance.GetLeaderboardRanking(gcData.id);
		}
		
		if(isFriendLoggedIn) {
			LBPlayerInfo friendsBest = Singleton<LBProfileManager>.instance.GetFriendsBest();
			if(friendsBest != null) {
				SetLabelScrollValue("LabelFriendBestScore", friendsBest.score);
			}
		}
		
		FadeRank();
		
		// The whole rank row hides when neither service is signed in; the grid is repositioned so
		// the visible boxes close up.
		GetObject("Rank").SetActive(isLeaderboardLoggedIn || isFriendLoggedIn);
		GetObject("GridRank").GetComponent<UIGrid>().Reposition();
	}
	
	/// <summary>
	/// Snaps both boxes with zero-length tweens: isShowingRank true shows GlobalRank and hides
	/// FriendBest, and false does the opposite. With both services signed in, the flag is flipped
	/// so the helper fades toward the other box.
	/// </summary>
	private void FadeRank()
	{
		foreach(UILabel label in PYUtil.GetComponents<UILabel>(GetObject("FriendBest"))) {
			TweenAlpha.Begin(label.gameObject, 0f, isShowingRank ? 0f : 1f).method = UITweener.Method.EaseInOut;
		}
	
		foreach(UILabel label in PYUtil.GetComponents<UILabel>(GetObject("GlobalRank"))) {
			TweenAlpha.Begin(label.gameObject, 0f, isShowingRank ? 1f : 0f).method = UITweener.Method.EaseInOut;
		}
		
		if(isLeaderboardLoggedIn && isFriendLoggedIn) {
			// Change state
			isShowingRank = !isShowingRank;
			
			StartCoroutine("FadeRankHelper");
		}
	}

	/// <summary>
	/// One swap cycle: hold for 3 seconds, fade out the box on screen over 1 second, wait 0.5
	/// seconds, fade in the other over 1 second, wait 1 second, then call FadeRank. That call snaps
	/// the alphas to the new state and starts the next swap, about 5.5 seconds per swap.
	/// </summary>
	private IEnumerator FadeRankHelper()
	{
		float dt1 = 1f;
		float dt2 = 0.5f;
		float dt3 = 3f;
		
		yield return new WaitForSeconds(dt3);
		
		// Crossfade out
		foreach(UILabel label in PYUtil.GetComponents<UILabel>(GetObject(isShowingRank ? "FriendBest" : "GlobalRank"))) {
			TweenAlpha.Begin(label.gameObject, dt1, 0f).method = UITweener.Method.EaseInOut;
		}
		
		// Wait a bit
		yield return new WaitForSeconds(dt2);
		
		// Crossfade in
		foreach(UILabel label in PYUtil.GetComponents<UILabel>(GetObject(isShowingRank ? "GlobalRank" : "FriendBest"))) {
			TweenAlpha.Begin(label.gameObject, dt1, 1f).method = UITweener.Method.EaseInOut;
		}
		
		// Continue rotation
		yield return new WaitForSeconds(dt1);
		
		Invoke("FadeRank", 0f);
	}
	
	private void OnGotLeaderboardRanking(string id, int rank)
	{
		// A rank of -1 leaves the label as it was.
		if(rank != -1) {
			SetText("LabelGlobalRankScore", string.Format("#{0}", rank));
		}
	}
	
	// Sliders
	private void UpdateBottomSlider()
	{
		// The ad entry wins over the gift entry when both are available. With neither, the whole
		// Slider2 row is hidden.
		bool enableAd = offer != null && FUAdManager.Instance.IsReadyForAdRotation();
		bool enableGift = Singleton<ETCGiftManager>.instance.gift != null;
		bool enableSlider = enableAd || enableGift;

		GetObject("Slider2").SetActive(enableSlider);

		if(enableSlider) {
			if(enableAd) {
				GetObject("Ad").SetActive(true);
				GetObject("Gift").SetActive(false);
				SetValue("LabelAdCoin", offer.bonus.value);
			} else if(enableGift) {
				GetObject("Ad").SetActive(false);
				GetObject("Gift").SetActive(true);
			}
		}
		
		GetObject("GridSliders").GetComponent<UIGrid>().Reposition();		
	}
	
	// Buttons
	public void OnButtonRestart()
	{
		Singleton<ETCGameController>.instance.GameRestart();
	}
	
	public void OnButtonCharacterSelect()
	{
		Singleton<ETCGameController>.instance.SetState(ETCGameController.GameState.CharacterSelect);
	}
	
	public void OnButtonPlayAgain()
	{
		Singleton<ETCGameController>.instance.GameRestart();
	}
	
	public void OnButtonPlayAds()
	{
		Singleton<ETCGameController>.instance.ShowAd(delegate(bool watched) {
			AnalyticsManager.Instance.LogAdOffer(AnalyticsManager.AdLocation.ResultScreen);
			
			if(offer != null && watched) {
				offer.bonus.Activate();
			}
			// offer is cleared whether or not the ad was watched, so the bonus can be claimed at
			// most once per offer; the setter then refreshes the slider.
			offer = null;
		});
	}
	
	public void OnButtonShare()
	{
		AnalyticsManager.Instance.LogShareScreenshot(AnalyticsManager.ScreenshotLocation.DeathScreen);
		Singleton<ETCGameController>.instance.ShareLastScreenshot("SHARING_SCORE");
	}
	
	public void OnButtonHome()
	{
		Singleton<ETCGameController>.instance.Home();
	}
	
	public void OnButtonLeaderboard()
	{
		Singleton<ETCUIController>.instance.Show<UILeaderboard>();
	}
	
	public void OnButtonGift()
	{
		Singleton<ETCUIController>.instance.Show<UIGiftOpen>();
	}
}
