/*
 * Popup that turns off the game panel while it is open and animates in and out. Showing scales it
 * up from almost nothing and fades its widgets in. Hiding fades them out, shrinks it and
 * deactivates it after 0.3 s.
 */
using UnityEngine;
using System.Collections;

public class ETCPopUp : ETCUIObject
{
	protected override void OnShow ()
	{
		base.OnShow ();
		
		Singleton<PYUIController>.instance.SetEnabled (false, "UIGamePanel");
		
		gameObject.SetActive (true);
		
		StopCoroutine ("ShowHelper");
		StopCoroutine ("HideHelper");
		StartCoroutine ("ShowHelper");
	}
	

	protected override void OnHide ()
	{
		base.OnHide ();

		Singleton<PYUIController>.instance.SetEnabled (true, "UIGamePanel");
		
		// The object is made active so the hide coroutine can start, since coroutines do not run
		// on an inactive object.
		gameObject.SetActive (true);
		
		// Stopping both helpers keeps a late hide from deactivating a popup that was just shown
		// again.
		StopCoroutine ("ShowHelper");
		StopCoroutine ("HideHelper");
		StartCoroutine ("HideHelper");
	}

	IEnumerator ShowHelper ()
	{
		float animationDuration = 0.3f;
		transform.localScale = Vector3.one * 0.01f;
		
		// Scale is set before this wait so the popup starts small.
		yield return new WaitForEndOfFrame (); // to resize background panel to fit correctly
		
		foreach (UIWidget widget in GetComponentsInChildren<UIWidget>()) {
			TweenAlpha.Begin (widget.gameObject, animationDuration / 2f, 1f);
		}
		
		Singleton<PYAnimationController>.instance.Bounce (gameObject, animationDuration, 1.1f, 1f, 1, default(Color), default(Color));
	}
	
	IEnumerator HideHelper ()
	{
		float animationDuration = 0.3f;
		
		foreach (UIWidget widget in GetComponentsInChildren<UIWidget>()) {
			TweenAlpha.Begin (widget.gameObject, animationDuration / 2f, 0f);
		}
		
		Singleton<PYAnimationController>.instance.Bounce (gameObject, animationDuration, 1.1f, 0.01f, 1, default(Color), default(Color));
		
		yield return new WaitForSeconds (animationDuration);
		gameObject.SetActive (false);
	}
}
