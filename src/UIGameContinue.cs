/*
 * Offers an ad-funded continue when a run ends, and otherwise counts down to game over. OnShow
 * shows the Continue button only when an offer exists, continueCount is below the limit, the
 * current score reaches the threshold and an ad is ready. It then starts a countdown that Update
 * drains and draws on the progress sprite. continueCount goes up by one for each watched continue
 * ad and back to zero on every path that ends the game.
 */
using UnityEngine;

public class UIGameContinue : ETCUIObject
{	
	public ETCOffer offer;
	
	private float dismissTime;
	private float dismissCounter;
	private bool shouldDismiss;
	
	private UISprite spriteProgress;
	
	private int continueCount;

	protected override void OnPreload()
	{
		base.OnPreload();

		spriteProgress = GetObject("ProgressForeground").GetComponent<UISprite>();
	}
	
	/// <summary>
	/// The prompt hides before the ad plays. A watched ad with an offer activates its bonus and
	/// counts one continue; a skipped ad or a missing offer ends the game.
	/// </summary>
	public void OnButtonContinue()
	{	
		HideSelf();
		
		Singleton<ETCGameController>.instance.ShowAd(delegate(bool watched) {
			AnalyticsManager.Instance.LogAdOffer(AnalyticsManager.AdLocation.Continues);
			
			if(offer != null && watched) {
				offer.bonus.Activate();
				continueCount++;
			} else {
				continueCount = 0;
				Singleton<ETCGameController>.instance.GameOver();
			}
		});
	}

	protected override void OnShow()
	{
		base.OnShow();
		
		offer = Singleton<ETCOfferManager>.instance.GetOffer(ETCGameController.GameState.GameContinue);
		bool enableContinue = offer != null 
					&& continueCount < (int) Singleton<GameValueManager>.instance.GetValue("OFFER_LIMIT_GAMECONTINUE")
                    && Singleton<GameValueManager>.instance.GetInt(GameValueManager.GameValueType.CURRENT_SCORE) >= (int) Singleton<GameValueManager>.instance.GetValue("OFFER_SCORE_GAMECONTINUE")
					&& FUAdManager.Instance.IsReadyForAdRotation();
		
		GetObject("Continue").SetActive(enableContinue);
		
		// The countdown is always one scaled second, so Time.timeScale sets its real length. With
		// OFFER_DISMISS_TIME_CONTINUE at 5, timeScale is 0.2 and the bar empties in 5 real
		// seconds; without a continue it runs at normal speed and ends after 1 second.
		float duration = 1f;
		float timeScale = duration / Singleton<GameValueManager>.instance.GetValue("OFFER_DISMISS_TIME_CONTINUE");
		DismissAfterTime(duration);
		
		if(enableContinue) {
			Time.timeScale = timeScale;
		} else {
			Time.timeScale = 1f;
		}
	}
	
	private void DismissAfterTime(float dt)
	{
		this.dismissTime = dt;
		this.dismissCounter = dt;
		this.shouldDismiss = true; 
	}

	private void Update()
	{
		if(shouldDismiss) {
			// Time.deltaTime is scaled by Time.timeScale, which is what lets OnShow stretch the
			// countdown; fillAmount falls from 1 toward 0 as the counter drops.
			dismissCounter -= Time.deltaTime;
			
			if(dismissCounter < 0) {
				continueCount = 0;
				shouldDismiss = false;
				
				HideSelf();
				
				Singleton<ETCGameController>.instance.GameOver();
			}
			
			spriteProgress.fillAmount = dismissCounter/dismissTime;
		}
	}
}
