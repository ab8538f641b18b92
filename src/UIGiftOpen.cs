/*
 * Plays the gift-opening sequence. OnShow resets the dismiss flag and shows the closed box with
 * its appear sound and a looping shake sound. Tapping the gift plays a timed run that reveals and
 * claims the coins, then lets a touch anywhere close the screen and finally closes it itself.
 * After it closes, the notification prompt is offered once if it was never asked.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIGiftOpen : ETCUIObject
{
    private float dismissTime = 2f;
    private float dismissWaitTime = 0.3f;

	private bool canDismiss;
	
	private Animator centerAnimator;
	private Animator bottomAnimator;
	
	private bool shouldShowNotification;
	
	private PYAudioPlayer sfxShake;
	
	protected override void OnPreload()
	{
		base.OnPreload();
		
		bottomAnimator = GetObject("GiftBottomAnchor").GetComponent<Animator>();
		centerAnimator = GetObject("GiftCentreAnchor").GetComponent<Animator>();
	}

	/// <summary>
	/// canDismiss is reset on every show, so a touch cannot close the screen before the reveal.
	/// </summary>
	protected override void OnShow()
	{
		base.OnShow();
		
		canDismiss = false;
		shouldShowNotification = true;
		
		SetButtonEnabled("ButtonGift", true);
		ShowBackPanel();
		ShowOpen();
	}

	protected override void OnHide() 
	{ 
		base.OnHide();
		bottomAnimator.enabled = false;
	}

	/// <summary>
	/// The button is disabled as soon as it is tapped, so the opening sequence cannot start twice.
	/// </summary>
	public void OnButtonGift()
	{
		centerAnimator.SetBool("IsPressed", true);
		SetButtonEnabled("ButtonGift", false);
		StartCoroutine("OnButtonGiftHelper");
	}
	
	/// <summary>
	/// sfxShake comes from ShowOpen, which OnShow runs first. Timeline after the tap: a flash at
	/// 1.4 seconds, the reveal 0.1 seconds later, touch dismissal allowed 0.3 seconds after that,
	/// and an automatic close 2 seconds after the reveal.
	/// </summary>
	private IEnumerator OnButtonGiftHelper()
	{
		sfxShake.Stop(0f);
		Singleton<GameAudioController>.instance.GetSoundEffect("sfx_box_open").Play();
		
		yield return new WaitForSeconds(1.4f);
		Singleton<PYFlash>.instance.Flash(Color.white, 0.1f, 0.25f, 1f);
		
		yield return new WaitForSeconds(0.1f);
		ShowReveal();
		
		yield return new WaitForSeconds(dismissWaitTime);
		canDismiss = true;
		
		yield return new WaitForSeconds(dismissTime - dismissWaitTime);
		HideSelf();
		ShowNotification();
	}
	

	protected override void OnTouchAnywhere()
	{
		if(canDismiss) {
			HideSelf();
		}
	}
	
	private void ShowNotification()
	{
		// The prompted flag is set before the pop-up is shown, so the notification pop-up is
		// offered at most once.
		if(shouldShowNotification && !Singleton<GameValueManager>.instance.GetBool(GameValueManager.GameValueType.IS_NOTIFICATION_PROMPTED)) {
			Singleton<GameValueManager>.instance.SetBool(GameValueManager.GameValueType.IS_NOTIFICATION_PROMPTED, true);
			Singleton<ETCUIController>.instance.Show<UIGiftNotification>();
		}
	}
	
	private void ShowOpen()
	{
		GetObject("Open").SetActive(true);
		GetObject("Reveal").SetActive(false);
		
		bottomAnimator.enabled = true;
		
		Singleton<GameAudioController>.instance.GetSoundEffect("sfx_box_appear").Play();
		sfxShake = Singleton<GameAudioController>.instance.GetSoundEffect("sfx_box_shake", false);
		sfxShake.PlayLoop();
	}
	
	private void ShowReveal()
	{
		GetObject("Open").SetActive(false);
		GetObject("Reveal").SetActive(true);

		// The coin value is read before ClaimGift, so the label shows the gift that is being
		// claimed.
		AnimateBounce("RevealGift", 3);
		SetLabelScrollValue("LabelRevealGiftCoin", Singleton<ETCGiftManager>.instance.gift.bonus.value);
		
		Singleton<ETCGiftManager>.instance.ClaimGift();
		
		Singleton<ETCGameController>.instance.DisplayParticle("Daily_star_burst", Singleton<GameLayerController>.instance.GetLayer(GameLayerController.GameLayerMask.UI).gameObject);
	}
	
	private void Update()
	{
		SetTime("LabelTimer", Singleton<ETCGiftManager>.instance.GetNextGiftSeconds());
	}
}
