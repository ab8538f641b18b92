/*
 * A countdown overlay that shows a dark back panel, counts down on LabelFooter2, calls a finish
 * action at "GO", then fades its labels out and hides itself.
 */
using UnityEngine;
using System.Collections;
using System;

public class UICountdown : ETCUIObject {
	
	protected override void OnShow ()
	{
		base.OnShow ();
		
		// Recorded in the base class, so OnHide hides this panel again.
		ShowBackPanelCustom(GameLayerController.GameLayerMask.Default, new Color (0f, 0f, 0f, 180f / 255f), 0.3f, "Tutorial");
	}
	
	public void Countdown (int count, Action onFinish) {
		StartCoroutine(CountdownHelper(count, onFinish));
	}
	
	IEnumerator CountdownHelper (int count, Action onFinish) {
		AnimateFade("LabelFooter1",  true);
		AnimateFade("LabelFooter2",  true);

		// For count 3 this shows 3, 2, 1, GO with one second between them and no wait after GO;
		// numbers are not localized, but GO is.
		for (int i = count; i >= 0; i--) {
			Singleton<PYAnimationController>.instance.Bounce(GetObject("LabelFooter2"), 0.3f, 1.5f, 1f, 1);

			if (i == 0) {
				SetText("LabelFooter2", "GO");
			}
			else {
				SetText("LabelFooter2", i.ToString(), false);
			}
			
			if (i > 0) {
				yield return new WaitForSeconds(1f);
			}
		}

		// onFinish runs as soon as GO appears, before the 0.3 second pause and the fade-out.
		if (onFinish != null) {
			onFinish();
		}
		
		yield return new WaitForSeconds(0.3f);
		
		AnimateFade("LabelFooter1",  false);
		AnimateFade("LabelFooter2",  false);
		
		yield return new WaitForSeconds(0.3f);
		
		HideSelf();
	}
}
