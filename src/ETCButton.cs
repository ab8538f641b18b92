/*
 * Handles a button's press animation, its toggled look and its enabled look. Awake gathers the
 * components and saves the label's starting color. A click plays a timed press animation.
 * SetButtonToggled and SetButtonEnabled build a sprite name from the button's current normal
 * sprite and switch to it only if the atlas has that sprite.
 */
using UnityEngine;
using System.Collections;

public class ETCButton : MonoBehaviour
{
	public Animator animator;
	public UISprite sprite;
	public UIButton button;
	public UILabel label;

	/// <summary>
	/// Label color saved in Awake and put back when the button is enabled again.
	/// </summary>
	Color labelColor;

	void Awake ()
	{
		animator = gameObject.GetComponent <Animator> ();
		// A button without an Animator gets one, driven by a controller loaded from Resources.
		if (animator == null) {
			animator = gameObject.AddComponent <Animator> ();
			animator.runtimeAnimatorController = Resources.Load <RuntimeAnimatorController> ("Animations/ButtonAnimation");
		}
		sprite = GetComponent <UISprite> ();
		button = GetComponent <UIButton> ();
		label = GetComponentInChildren <UILabel> ();
		if (label != null) {
			labelColor = label.color;
		}
	}
	
	IEnumerator ButtonAnimationHelper ()
	{
		// IsPressed stays true for 0.417 s and is then cleared.
		animator.SetBool ("IsPressed", true);
		yield return new WaitForSeconds (0.417f);
		animator.SetBool ("IsPressed", false);
	}
	
	void OnClick ()
	{
		if (animator != null && gameObject.activeInHierarchy) {
			StartCoroutine ("ButtonAnimationHelper");
		}
	}

	public void SetButtonToggled (bool isToggled)
	{
		if (!isToggled) {
			// The _on or _off suffix is removed first, so "sound_on" becomes "sound_off" rather
			// than "sound_on_off".
			TrySetSprite (button.normalSprite.Replace ("_off", string.Empty).Replace ("_on", string.Empty) + "_off");
		} else {
			TrySetSprite (button.normalSprite.Replace ("_off", string.Empty).Replace ("_on", string.Empty) + "_on");
		}
	}

	public void SetButtonEnabled (bool isEnabled)
	{
		if (!isEnabled) {
			TrySetSprite (button.normalSprite.Replace ("_disabled", string.Empty) + "_disabled");
			if (label != null) {
				label.color = new Color (169f / 255f, 172f / 255f, 167f / 255f);
			}
		} else {
			TrySetSprite (button.normalSprite.Replace ("_disabled", string.Empty));
			if (label != null) {
				label.color = labelColor;
			}
		}
		button.isEnabled = isEnabled;
	}
	
	public void SetButtonSprite (string spriteName)
	{
		button.normalSprite = spriteName;
	}

	void TrySetSprite (string spriteName)
	{
		// If the atlas lacks the name, the current sprite stays.
		if (sprite.atlas.GetSprite (spriteName) != null) {
			SetButtonSprite (spriteName);
		}
	}
}
