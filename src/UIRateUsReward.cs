using UnityEngine;

/// <summary>
/// Reward shown after rating, always offering the character at index 11.
/// </summary>
public class UIRateUsReward : ETCPopUp {

	public ETCCharacterData character {
		get { return Singleton<ETCCharacterManager>.instance.GetCharacter(11); }
	}
	
	public void OnButtonPlay () {
		Singleton<GameValueManager>.instance.SelectCharacter(character.index);
		Singleton<ETCGameController>.instance.SetState(ETCGameController.GameState.Main);
	}

	public void OnButtonShare () {
		// Builds the framed character object for the screenshot layer and destroys it when the
		// capture comes back.
		ScreenShotLotteryReveal reveal = Singleton<ETCUIController>.instance.InstantiateUIObject("UITools/ScreenShotLotteryReveal").GetComponent<ScreenShotLotteryReveal>();
		reveal.SetCharacter(character, 1);
		Singleton<PYScreenShotController>.instance.TakeScreenShot(
			Singleton<GameLayerController>.instance.GetLayer(GameLayerController.GameLayerMask.ScreenShot).cam,
			Vector3.zero,
			ETCConstants.ScreenShotSize,
			delegate (Texture2D tex) {
				Destroy(reveal.gameObject);

				AnalyticsManager.Instance.LogShareScreenshot(AnalyticsManager.ScreenshotLocation.RateReward);
				// The caption names the unlocked character, as the lottery reveal's share does.
				Singleton<ETCGameController>.instance.ShareLastScreenshot(Localization.Get("SHARING_CHAR_UNLOCK").Replace("{CHARACTER NAME}", Localization.Get(character.title)));
			}
		);
	}
	
	public void OnButtonExit () {
		HideSelf();
	}
}
