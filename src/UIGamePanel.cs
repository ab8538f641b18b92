/*
 * Keeps the shared top panel in step with the current screen. Its button state shows one named
 * button object, or none, and decides whether the coin counters are visible. The previous state is
 * kept so Back can restore it. The coin label follows CurrencyManager: on each coin change it
 * scrolls to the new balance and pulses the counter animators.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIGamePanel : ETCUIObject
{
	public enum ButtonState
	{
		None, 
		Home, 
		Best, 
		Back, 
		Close
	}
	
	public enum CoinCounterState
	{
		None,
		Main,
		Game
	}
	
	private ButtonState prevState;
	private ButtonState _state;
	/// <summary>
	/// Assigning the state always reruns UpdateState, even when the value is unchanged.
	/// </summary>
	private ButtonState state {
		get { 
			return _state;
		} set { 
			_state = value; 
			UpdateState ();
		}
	}
	
	private List<Animator> animators = new List<Animator>();
	private float animateCoinCounterDuration = 0.167f;
	
	/// <summary>
	/// With savePreviousState false the stored previous state is left alone, so a temporary state
	/// can be set without changing what Back returns to.
	/// </summary>
	public void SetButtonState (ButtonState s, bool savePreviousState = true)
	{
		if (savePreviousState) {
			prevState = state;
		}

		state = s;
	}
	
	/// <summary>
	/// UpdateState also toggles CoinCounters from the button state, so a later button state change
	/// can override what this call set.
	/// </summary>
	public void SetCoinCounterState (CoinCounterState s)
	{
		switch(s) {
			case CoinCounterState.None:
				HideCoinCounter();
				break;
			case CoinCounterState.Main:
				ShowMainCoinCounter();
				break;
			case CoinCounterState.Game:
				ShowGameCoinCounter();
				break;
		}
	}
	
	/// <summary>
	/// Back restores the saved state only when it is past None, and it does not update prevState,
	/// so calling it again leaves the same state in place.
	/// </summary>
	public void Back ()
	{
		if ((int)prevState > 0) {
			state = prevState;
		}
	}
	
	protected override void OnPreload()
	{
		base.OnPreload();

		animators.Add(GetObject("ButtonCoinCounter").GetComponent<Animator>());
		// LabelCoin has an Animator added at runtime, and both animators get the same controller
		// loaded from Resources.
		animators.Add(GetObject("LabelCoin").AddComponent<Animator>());
		
		foreach(Animator animator in animators) {
			animator.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>("Animations/CoinCounterAnimation");
		}
		
		SetLabelValueType("LabelCurrentCoin", GameValueManager.GameValueType.CURRENT_COINS);
		SetLabelValueType("LabelBestScore", GameValueManager.GameValueType.STATS_BEST_SCORE);
		
		SetValue("LabelCoin", (float) Singleton<CurrencyManager>.instance.GetCurrency(CurrencyManager.CurrencyType.COIN));
		Singleton<CurrencyManager>.instance.OnCurrencyChanged += OnCurrencyChanged;
	}
	
	/// <summary>
	/// The helper is stopped and restarted so a quick run of coin changes keeps IsPressed set,
	/// instead of an older run clearing it early.
	/// </summary>
	private void AnimateCoinCounter()
	{
		StopCoroutine("AnimateCoinCounterHelper");
		StartCoroutine("AnimateCoinCounterHelper");
	}
	
	private IEnumerator AnimateCoinCounterHelper()
	{
		foreach(Animator animator in animators) {
			animator.SetBool("IsPressed", true);
		}
		
		yield return new WaitForSeconds(animateCoinCounterDuration);

		foreach(Animator animator in animators) {
			animator.SetBool("IsPressed", false);
		}		
	}
	
	private void OnCurrencyChanged (CurrencyManager.CurrencyType t, double v)
	{
		switch(t) {
			case CurrencyManager.CurrencyType.COIN:
				AnimateCoinCounter();
			
				double amount = Singleton<CurrencyManager>.instance.GetCurrency(CurrencyManager.CurrencyType.COIN);
				// v is used as the size of the change: a balance of 120 after gaining 20 scrolls
				// the label from 100 up to 120.
				SetLabelScrollValue("LabelCoin", (float) amount, (float) (amount - v));
				break;
		}
	}
	
	private void UpdateState ()
	{
		// Disable all states
		foreach (ButtonState s in PYUtil.GetEnumArray<ButtonState>()) {
			if ((int)s > (int)ButtonState.None) {
				GameObject g = GetObject (s.ToString ());
				g.SetActive (false);
			}
		}
		
		// Activate state
		if ((int)state > 0) {
			GetObject (state.ToString ()).SetActive (true);
		}
		
		Refresh ();		
		
		// Home, Back and Close hide the coin counters; None and Best show them.
		switch(state) {
			case ButtonState.Home:
			case ButtonState.Back:
			case ButtonState.Close:
				GetObject("CoinCounters").SetActive(false);
				break;
			default:
				GetObject("CoinCounters").SetActive(true);
				break; 
		}
	}
	
	private void HideCoinCounter()
	{
		GetObject("CoinCounters").SetActive(false);
	}
	
	private void ShowMainCoinCounter()
	{
		GetObject("CoinCounters").SetActive(true);
		GetObject("MainCoinCounter").SetActive(true);
		GetObject("GameCoinCounter").SetActive(false);
	}
	
	private void ShowGameCoinCounter()
	{
		GetObject("CoinCounters").SetActive(true);
		GetObject("MainCoinCounter").SetActive(false);
		GetObject("GameCoinCounter").SetActive(true);
	}
	
	public void OnButtonHome ()
	{
		Singleton<ETCGameController>.instance.Home();
	}
	
	public void OnButtonBack ()
	{
		Singleton<PYUIController>.instance.HideCurrent("layerDefault");
		Back();
	}
	
	public void OnButtonClose ()
	{
		Singleton<ETCGameController>.instance.Back ();
	}
	
	public void OnButtonCoinCounter()
	{
		
	}
}
