/*
 * Each time gameplay is shown, sets the shared panel to the Best button with the in-game coin
 * counter.
 */
using UnityEngine;

public class UIGamePlay : ETCUIObject
{
	protected override void OnShow()
	{
		base.OnShow();
		
		ChangeGamePanelState(UIGamePanel.ButtonState.Best, UIGamePanel.CoinCounterState.Game);
	}
}
