/*
 * Shows the gift tip while there is still time left until the next gift and hides it once none is
 * left. The timer label is only updated after the tip has been shown.
 */
using UnityEngine;

public class UIGiftTip : ETCUITip
{
	protected override void OnUpdate()
	{
		int seconds = Singleton<ETCGiftManager>.instance.GetNextGiftSeconds();
		
		if(seconds > 0) {
			ShowTip();
		} else {
			HideTip();
		}
		
		if(didShow)
			SetTime("LabelTimer", seconds);
	}
}
