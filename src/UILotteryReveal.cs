/*
 * Shows the result of a lottery draw for one character. Setting the character fills the name label
 * and the toy sprite, and showing the panel runs a flash, a sound, a bounce and particles. Which
 * sound plays depends on didUnlock, so callers set it before showing the panel. Play selects the
 * character and returns to the main state. Share captures a framed copy of the character through
 * the screenshot layer and passes a localized caption to the share flow.
 */
using UnityEngine;
using System.Collections;

public class UILotteryReveal : ETCUIObject {

	[SerializeField]
	private ETCCharacterData _character;
	public ETCCharacterData character {
		get { return _character; }
		// The value must be non-null, because the name label and toy are refreshed from it at
		// once.
		set {
			_character = value;
			SetText("LabelName", character.title);
			GetObject("SpriteToy").GetComponent<ETCClawMachineToy>().SetCharacter(character, 1);
		}
	}

	public bool didUnlock;

	protected override void OnShow () {
		base.OnShow();

		ShowBackPanel();
		ChangeGamePanelState(UIGamePanel.ButtonState.None, UIGamePanel.CoinCounterState.Main);
		// Enabled only when no coins remain to go, so another draw can be started straight from
		// the reveal.
		SetButtonEnabled("ButtonLottery", Singleton<ETCGameController>.instance.GetCoinsToGoForLottery() <= 0);
		StartCoroutine("RevealHelper");
	}

	private IEnumerator RevealHelper () {
		Singleton<PYFlash>.instance.Flash(Color.white, 0.1f, 0.25f, 1f);
		// The flash starts first; the sound, bounce and particles follow 0.1 seconds later.
		yield return new WaitForSeconds(0.1f);
		Singleton<GameAudioController>.instance.GetSoundEffect(didUnlock ? "sfx_character_unlocked" : "sfx_claw_empty").Play();
		AnimateBounce("SpriteToy", 3, 1f, 1.5f, 1f, 0.6f);
		Singleton<ETCGameController>.instance.DisplayParticle("Daily_star_burst", Singleton<GameLayerController>.instance.GetLayer(GameLayerController.GameLayerMask.UI).gameObject, Vector3.zero, Vector3.zero);
	}

	public void OnButtonPlay () {
		if (character != null) {
			Singleton<GameValueManager>.instance.SelectCharacter(character.index);
		}
		Singleton<ETCGameController>.instance.SetState(ETCGameController.GameState.Main);
	}

	public void OnButtonLottery () {
		Singleton<ETCUIController>.instance.Show<UILottery>();
	}

	public void OnButtonShare () {
		// The framed reveal object is built before the capture so the screenshot camera sees it,
		// and it is destroyed once the texture comes back.
		ScreenShotLotteryReveal reveal = Singleton<ETCUIController>.instance.InstantiateUIObject("UITools/ScreenShotLotteryReveal").GetComponent<ScreenShotLotteryReveal>();
		reveal.SetCharacter(character, 1);
		Singleton<PYScreenShotController>.instance.TakeScreenShot(
			Singleton<GameLayerController>.instance.GetLayer(GameLayerController.GameLayerMask.ScreenShot).cam,
			Vector3.zero,
			ETCConstants.ScreenShotSize,
			delegate (Texture2D tex) {
				Destroy(reveal.gameObject);

				AnalyticsManager.Instance.LogShareScreenshot(AnalyticsManager.ScreenshotLocation.LotteryReveal);
				string caption = Localization.Get("SHARING_CHAR_UNLOCK").Replace("{CHARACTER NAME}", Localization.Get(character.title));
				Singleton<ETCGameController>.instance.ShareLastScreenshot(caption);
			}
		);
	}
}
