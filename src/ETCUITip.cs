/*
 * A tip screen that shows and hides one or more objects with a bounce, or at once before the first
 * frame. isReady stays false until the first Update, and until then ShowTip and HideTip always
 * run, applying scale and active state without animation. After that, ShowTip runs only when
 * hidden and HideTip only when shown, with didShow tracking the state.
 */
using UnityEngine;

public class ETCUITip : ETCUIObject {
	protected bool didShow;
	protected bool isReady;

	void Update () {
		OnUpdate();
		isReady = true;
	}

	protected virtual void OnUpdate () {

	}

	protected void ShowTip () {
		// Before the first Update this runs even if didShow is already true, so the start-up state
		// is always applied.
		if (!didShow || !isReady) {
			didShow = true;

			OnShowTip();
		}
	}
	
	protected void HideTip () {
		if (didShow || !isReady) {
			didShow = false;

			OnHideTip();
		}
	}

	protected virtual void OnShowTip () {
		ShowObject(GetObject("SpriteTip"));
	}

	protected virtual void OnHideTip () {
		HideObject(GetObject("SpriteTip"));
	}
	
	/// <summary>
	/// Returns 0.3, the length of the bounce used once ready.
	/// </summary>
	protected float ShowObject (GameObject obj) {
		if (!isReady) {
			obj.SetActive(true);
			obj.transform.localScale = Vector3.one * 1f;
		}
		else {
			obj.SetActive(true);
			Singleton<PYAnimationController>.instance.Bounce(obj, 0.3f, 1.3f, 1f, 2);
		}

		return 0.3f;
	}
	
	protected float HideObject (GameObject obj) {
		if (!isReady) {
			obj.transform.localScale = Vector3.one * 0.01f;
			obj.SetActive(false);
		}
		else {
			// The object is deactivated only when the shrinking bounce finishes, so it stays
			// visible while it shrinks.
			Singleton<PYAnimationController>.instance.Bounce(obj, 0.3f, 1.3f, 0.01f, 2).onFinish = delegate  {
					obj.SetActive(false);
			};
		}

		return 0.3f;
	}
}
