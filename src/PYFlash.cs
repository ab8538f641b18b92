using UnityEngine;
using System.Collections;

/// <summary> Controls the opacity of the flash </summary>
[RequireComponent(typeof(UITexture))]
public class PYFlash : Singleton<PYFlash> {

	private UITexture tex;

	public override void Awake() {
		base.Awake ();
		
		tex = GetComponent<UITexture> ();
		// Hidden until a flash starts.
		tex.enabled = false;
	}

	#region METHODS ========================================================================================
	public void Flash(Color color, float fadeInDuration = 0.1f, float fadeOutDuration = 0.5f, float opacity = 1) {
		// A new flash replaces one still running, so the earlier one cannot cut it short.
		StopAllCoroutines ();
		StartCoroutine (FlashHelper (color, fadeInDuration, fadeOutDuration, opacity));
	}

	IEnumerator FlashHelper(Color color, float fadeInDuration, float fadeOutDuration, float opacity) {

		//set color
		tex.color = color;
		// Always fades in from fully transparent, whatever alpha was left before.
		tex.alpha = 0;
		tex.enabled = true;

		TweenAlpha.Begin (gameObject, fadeInDuration, opacity);

		// Waiting the same duration as the tween lets the fade-out start as the fade-in ends.
		yield return new WaitForSeconds(fadeInDuration);

		TweenAlpha.Begin (gameObject, fadeOutDuration, 0);

		yield return new WaitForSeconds(fadeOutDuration);

		// Disabled again once the fade-out has had time to finish.
		tex.enabled = false;
	}

	#endregion
}
