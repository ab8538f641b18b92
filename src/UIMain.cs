/*
 * Main menu screen. On preload it ties the gift button to the gift manager's ready and claimed
 * events, attaches the gift and lottery tips, and syncs the volume and gift buttons. Showing the
 * screen resets the player and planet and turns on smooth grid animation; hiding it turns that off
 * and collapses the grid. The toggle expands or collapses the button grid, and the other handlers
 * open panels or change game state.
 */
using UnityEngine;

public class UIMain : ETCUIObject {

	/// <summary>
	/// Alternates between 1 and 2, so each AnimateGift call swaps the gift button between its two
	/// sprite frames.
	/// </summary>
	private int giftSpriteIndex = 1;

	private UIGrid grid;

	private bool _isGridEnabled;
	private bool isGridEnabled {
		get { return _isGridEnabled; }
		set {
			_isGridEnabled = value;
			// When expanded the grid spaces its items 110 units apart, with the sign setting the
			// direction. Zero stacks them all at one position, which collapses the menu.
			grid.cellHeight = isGridEnabled ? -110f : 0f;
			Quaternion toggleRotation = Quaternion.Euler(new Vector3(0f, 0f, isGridEnabled ? 180f : 0f));
			TweenRotation tween = TweenRotation.Begin(GetObject("SpriteToggle"), 0.3f, toggleRotation);
			tween.method = UITweener.Method.EaseInOut;
			grid.Reposition();
		}
	}

	protected override void OnPreload () {
		base.OnPreload();

		grid = GetObject("grid").GetComponent<UIGrid>();

		Singleton<ETCGiftManager>.instance.OnGiftReady += delegate(ETCGiftData g) {
			SetButtonEnabled("ButtonGift", true);
		};

		Singleton<ETCGiftManager>.instance.OnGiftClaimed += delegate(ETCGiftData g) {
			SetButtonEnabled("ButtonGift", false);
		};

		// Instantiate tips
		Singleton<ETCUIController>.instance.InstantiateUIObject("UITools/GiftTip", GetObject("ButtonGift"));
		Singleton<ETCUIController>.instance.InstantiateUIObject("UITools/LotteryTip", GetObject("ButtonCharacterSelect"));

		UpdateVolumeButton();
		// The starting state comes from whether a gift is held now, because the ready and claimed
		// events only report later changes.
		bool isButtonEnabled = Singleton<ETCGiftManager>.instance.gift != null;
		SetButtonEnabled("ButtonGift", isButtonEnabled);
	}

	private void AnimateGift () {
		if (Singleton<ETCGiftManager>.instance.gift != null) {
			SetSprite("ButtonGift", "btn_daily_gift_" + giftSpriteIndex);
			giftSpriteIndex = (giftSpriteIndex == 2) ? 1 : 2;
		}
	}


	protected override void OnShow () {
		Singleton<ETCGameController>.instance.ResetPlayerAndPlanet(true);
		ChangeGamePanelState(UIGamePanel.ButtonState.Best, UIGamePanel.CoinCounterState.Main);
		grid.animateSmoothly = true;
		base.OnShow();
	}

	protected override void OnHide () {
		grid.animateSmoothly = false;
		// Smooth animation is already off at this point, so the collapse is applied immediately
		// rather than animated.
		isGridEnabled = false;
		base.OnHide();
	}

	public void OnButtonStart () {
		Singleton<ETCGameController>.instance.GameRestart();
	}

	public void OnButtonCharacterSelect () {
		Singleton<ETCGameController>.instance.SetState(ETCGameController.GameState.CharacterSelect);
	}

	public void OnButtonGift () {
		Singleton<ETCUIController>.instance.Show<UIGiftOpen>();
	}

	public void OnButtonToggle () {
		isGridEnabled = !isGridEnabled;
	}

	public void OnButtonVolume () {
		// Both flags get the inverse of the current sound flag, so music follows sound even if the
		// two had differed.
		bool muted = Singleton<GameValueManager>.instance.GetBool(GameValueManager.GameValueType.SOUND_VOLUME);
		Singleton<GameValueManager>.instance.SetBool(GameValueManager.GameValueType.SOUND_VOLUME, !muted);
		Singleton<GameValueManager>.instance.SetBool(GameValueManager.GameValueType.MUSIC_VOLUME, !muted);
		UpdateVolumeButton();
	}

	private void UpdateVolumeButton () {
		bool muted = Singleton<GameValueManager>.instance.GetBool(GameValueManager.GameValueType.SOUND_VOLUME);
		SetButtonToggled("ButtonVolume", muted);
	}

	public void OnButtonStats () {
		Singleton<ETCUIController>.instance.Show<UIStats>();
	}

	public void OnButtonSettings () {
		Singleton<ETCUIController>.instance.Show<UIOptions>();
	}

	public void OnButtonRateUs () {
		bool isCurrentVersionRated = FUSingleton<FUUtilityManager>.instance.IsCurrentVersionRated();
		if (!isCurrentVersionRated) {
			Singleton<ETCUIController>.instance.Show<UIRateUs>();
		} else {
			FUSingleton<FUUtilityManager>.instance.RateUsInStore("com.obnorio.ETCLiteAll");
		}
	}

	public void OnButtonLeaderboard () {
		Singleton<ETCUIController>.instance.Show<UILeaderboard>();
	}
}
