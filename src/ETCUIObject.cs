/*
 * A base for NGUI screens that indexes its UI parts by object name during preload and then drives
 * them by name. OnPreload walks each Transform that PYUtil.GetComponents returns for this object
 * and stores its buttons, labels, progress bars, sprites and objects in per-type dictionaries.
 * Buttons and labels are also wrapped in ETCButton and ETCLabel, and tweens are collected and
 * reset. The protected Set/Get helpers only look up those dictionaries, so they work only after
 * OnPreload has run. OnShow plays tagged tweens, and OnHide resets tweens and buttons and hides
 * every back panel this screen opened.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ETCUIObject : PYUIObject
{
	/// <summary>
	/// Callback run by ScaleChild after the container is made but before the child is moved into
	/// it, so the caller can offset the extra scale on the child.
	/// </summary>
	protected delegate void delegateOnScaleChild (GameObject child, float scale);

	/// <summary>
	/// False until the first ChangeGamePanelState call on this instance; it makes the second
	/// argument of SetButtonState true only for that first call.
	/// </summary>
	bool didChangeGamePanelState;

	/// <summary>
	/// Keys are GameObject names, so two parts with the same name leave only the last one found in
	/// each dictionary.
	/// </summary>
	Dictionary<string, UISprite> dictionarySprite = new Dictionary<string, UISprite>();
	Dictionary<string, UIProgressBar> dictionaryProgress = new Dictionary<string, UIProgressBar>();
	Dictionary<string, UILabel> dictionaryLabels = new Dictionary<string, UILabel>();
	Dictionary<string, UIButton> dictionaryButtons = new Dictionary<string, UIButton>();
	
	Dictionary<string, GameObject> dictionaryObjects = new Dictionary<string, GameObject>();

	Dictionary<string, ETCLabel> dictionaryETCLabels = new Dictionary<string, ETCLabel>();
	Dictionary<string, ETCButton> dictionaryETCButtons = new Dictionary<string, ETCButton>();
	
	/// <summary>
	/// Every tween found at preload, in walk order; OnShow plays only the tagged ones, while
	/// Refresh resets all of them.
	/// </summary>
	List<UITweener> listTween = new List<UITweener>();

	/// <summary>
	/// Layers whose back panels this screen has shown and not yet hidden.
	/// </summary>
	List<GameLayerController.GameLayerMask> panelLayers = new List<GameLayerController.GameLayerMask>();
	
	public void Localize () {
		foreach (ETCLabel label in dictionaryETCLabels.Values) {
			label.Localize();
		}
	}
	
	/// <summary>
	/// Wires the click to a method named "On" plus the button's name on this object, so a button
	/// named ButtonSelect calls OnButtonSelect.
	/// </summary>
	protected void ProcessButton (UIButton btn) {
		EventDelegate.Add(btn.onClick, new EventDelegate(this, "On" + btn.name));
		
		ETCButton etcButton = btn.gameObject.AddComponent<ETCButton>();
		dictionaryETCButtons[btn.name] = etcButton;

		// Setting the disabled colour to the default colour means a disabled button keeps its
		// normal tint.
		btn.disabledColor = btn.defaultColor;
		
		UIPlaySound sound = btn.gameObject.GetComponent<UIPlaySound>();
		
		// A sound is added only when the button has none, so a UIPlaySound already set on the
		// button is kept.
		if (sound == null) {
			sound = btn.gameObject.AddComponent<UIPlaySound>();
			Singleton<GameAudioController>.instance.GetUIAudio(sound, "sfx_button_1");
		}
	}

	/// <summary>
	/// Wraps a label in an ETCLabel keyed by name and scales it 2x inside a container while halving
	/// its font and, if unanchored, its size.
	/// </summary>
	protected void ProcessLabel (UILabel label) {
		label.keepCrispWhenShrunk = UILabel.Crispness.Never;
		label.depth = 20;

		ETCLabel etcLabel = label.gameObject.AddComponent<ETCLabel>();
		dictionaryETCLabels[label.name] = etcLabel;

		etcLabel.label = label;
		etcLabel.SetText(label.text);
		
		ScaleChild(label.gameObject, 2, delegate(GameObject child, float scale) {
			// Integer division: a font size of 30 becomes 15 and shows at 30 through the 2x
			// container, while 31 also becomes 15.
			label.fontSize = label.fontSize / (int) scale;

			if (!label.isAnchored) {
				label.width = label.width / (int) scale;
				label.height = label.height / (int) scale;
			}
		});
	}

	/// <summary>
	/// Puts the child inside a new "Container" at the child's old position with scale multiplied by
	/// scale, then resets the child to zero position and unit scale. With localScale 1 and scale 2,
	/// the child ends up drawn at twice its old size.
	/// </summary>
	protected void ScaleChild (GameObject child, float scale = 2f, delegateOnScaleChild OnScaleChild = null) {
		Transform t = child.transform;

		GameObject container = new GameObject("Container");
		container.transform.SetParent(t.parent);
		container.transform.localScale = t.localScale * scale;
		container.transform.localPosition = t.localPosition;

		if (OnScaleChild != null) {
			OnScaleChild(child, scale);
		}
		
		t.SetParent(container.transform);
		t.localPosition = Vector3.zero;
		t.localScale = Vector3.one;

		// The child changed parent, so NGUI is told to rebuild its parent links.
		NGUITools.MarkParentAsChanged(child);
	}
	
	protected void ProcessSprite (UISprite sprite) {
	}

	protected void ProcessProgress (UIProgressBar progress) {

	}
	
	protected override void OnPreload ()
	{
		// A part with several components is handled once for each; for example, a child with both
		// UIButton and UILabel is stored in both dictionaries.
		foreach (var child in PYUtil.GetComponents<Transform> (gameObject)) {
			var label = child.GetComponent<UILabel> ();
			var button = child.GetComponent<UIButton> ();
			var progress = child.GetComponent<UIProgressBar> ();
			var sprite = child.GetComponent<UISprite> ();
			var tweener = child.GetComponent<UITweener> ();
			var uiGrid = child.GetComponent<UIGrid>();
			
			if (button != null) {
				dictionaryButtons[child.name] = button;
				ProcessButton(button);
			}
			
			if (label != null) {
				dictionaryLabels[child.name] = label;
				ProcessLabel(label);
			}
			
			if (progress != null) {
				dictionaryProgress[child.name] = progress;
				ProcessProgress(progress);
			}
			
			if (sprite != null) {
				dictionarySprite[child.name] = sprite;
				ProcessSprite(sprite);
			}
			
			if (tweener != null) {
				listTween.Add(tweener);
				// Tweens start from their first frame so OnShow can play them forward.
				tweener.ResetToBeginning();
			}
			
			if (uiGrid != null) {
				uiGrid.gameObject.AddComponent<ETCGrid>();
			}
			
			// Every visited object is stored here, even one with none of the components above, so
			// GetObject can find it.
			dictionaryObjects[child.name] = child.gameObject;
		}

		// Each touch start anywhere calls the virtual OnTouchAnywhere.
		Singleton<PYTapController>.instance.OnTouchStart += delegate  {
			OnTouchAnywhere();
		};
		
		// The base preload runs after indexing, so code after base.OnPreload in a subclass can use
		// the name lookups.
		base.OnPreload ();
	}
	
	protected override void OnShow ()
	{
		base.OnShow ();

		foreach (var tweener in listTween) {
			// Only tweens tagged "TweenOnShow" play when the screen appears.
			if (tweener.CompareTag("TweenOnShow")) {
				tweener.PlayForward();
			}
		}
	}

	protected override void OnHide ()
	{
		Refresh();

		HideBackPanel();

		base.OnHide ();
	}

	/// <summary>
	/// Plays each tween forward, resets it to the start and disables it, then restores each button
	/// to unit scale with a pixel-perfect sprite.
	/// </summary>
	protected void Refresh () {
		foreach (var tweener in listTween) {
			tweener.PlayForward();
			tweener.ResetToBeginning();
			tweener.enabled = false;
		}

		foreach (var etcButton in dictionaryETCButtons.Values) {
			if (etcButton.sprite != null) {
				etcButton.sprite.MakePixelPerfect();
			}

			etcButton.transform.localScale = Vector3.one;
		}
	}

	protected void ShowBackPanelCustom (GameLayerController.GameLayerMask layer = GameLayerController.GameLayerMask.UI, Color color = default(Color), float duration = 0.3f, string sortingLayerName = null) {
		Singleton<ETCPanelController>.instance.GetPanel(layer).Show(color, duration, sortingLayerName);
		// Each layer is recorded so HideBackPanel can hide it; a layer shown twice is hidden twice,
		// and the record is emptied on hiding.
		panelLayers.Add(layer);
	}

	protected void ChangeGamePanelState (UIGamePanel.ButtonState state, UIGamePanel.CoinCounterState ccState) {
		ChangeGamePanelState(state);
		Singleton<ETCUIController>.instance.Get<UIGamePanel>().SetCoinCounterState(ccState);
	}
	
	/// <summary>
	/// Reaches UIGamePanel through ETCUIController and marks that this screen has changed its state
	/// once.
	/// </summary>
	protected void ChangeGamePanelState (UIGamePanel.ButtonState state) {
		Singleton<ETCUIController>.instance.Get<UIGamePanel>().SetButtonState(state, !didChangeGamePanelState);
		didChangeGamePanelState = true;
	}

	protected void ShowBackPanel () {
		ShowBackPanelCustom(GameLayerController.GameLayerMask.UI, new Color (32f / 255f, 9f / 255f, 103f / 255f, 0.85f));
	}

	/// <summary>
	/// Hides each recorded back panel over 0.3 seconds, then empties the record so a later hide
	/// does nothing.
	/// </summary>
	protected void HideBackPanel () {
		foreach (var layer in panelLayers) {
			Singleton<ETCPanelController>.instance.GetPanel(layer).Hide(0.3f);
		}
		panelLayers.Clear();
	}
	
	protected virtual void OnTouchAnywhere () {

	}

	/// <summary>
	/// Fading out always goes to alpha 0, so alpha is used only when fading in.
	/// </summary>
	protected TweenAlpha AnimateFade (string objectName, bool fadeIn = true, float duration = 0.3f, float alpha = 1f) {
		if (fadeIn) {
			return TweenAlpha.Begin(GetObject(objectName), duration, alpha);
		}
		else {
			return TweenAlpha.Begin(GetObject(objectName), duration, 0f);
		}
	}

	protected void AnimateFadeOutIn (string objectName, Action onFadeOut = null, float dtFadeOut = 0.2f, float duration = 0f, float dtFadeIn = 0.2f) {
		StartCoroutine(AnimateFadeOutInHelper(objectName, onFadeOut, dtFadeOut, duration, dtFadeIn));
	}

	/// <summary>
	/// Fades out, calls onFadeOut, waits duration, then fades in.
	/// </summary>
	IEnumerator AnimateFadeOutInHelper (string objectName, Action onFadeOut, float dtFadeOut, float duration, float dtFadeIn) {
		AnimateFade(objectName, false, dtFadeOut);
		
		// WaitForSeconds counts scaled time, so dividing by Time.timeScale keeps waits in real
		// seconds: at timeScale 0.5, 0.2 becomes 0.4 scaled seconds, which is 0.2 real seconds.
		yield return new WaitForSeconds(dtFadeOut / Time.timeScale);

		if (onFadeOut != null) {
			onFadeOut();
		}

		yield return new WaitForSeconds(duration / Time.timeScale);

		AnimateFade(objectName, true, dtFadeIn);
	}

	protected PYAnimation AnimateBounce (GameObject obj, int bounces = 3, float startScale = 1f, float pivotScale = 1.3f, float endScale = 1f, float duration = 0.6f) {
		// The start scale is set before the bounce begins, so the bounce starts from a known size.
		obj.transform.localScale = Vector3.one * startScale;

		return Singleton<PYAnimationController>.instance.Bounce(obj, duration, pivotScale, endScale, bounces);
	}

	protected PYAnimation AnimateBounce (string objectName, int bounces = 3, float startScale = 1f, float pivotScale = 1.3f, float endScale = 1f, float duration = 0.6f) {
		return AnimateBounce(GetObject(objectName), bounces, startScale, pivotScale, endScale, duration);
	}

	/// <summary>
	/// Logs an error and returns null for an unknown name; the setters below use the dictionary
	/// indexer and throw KeyNotFoundException instead.
	/// </summary>
	protected GameObject GetObject (string objectName) {
		if (dictionaryObjects.ContainsKey(objectName)) {
			return dictionaryObjects[objectName];
		}
		else {
			Debug.LogError(objectName + " Not Found in " + name);
		}

		return null;
	}

	protected void SetValue (string labelName, float value) {
		dictionaryETCLabels[labelName].SetValue(value);
	}

	/// <summary>
	/// Text is localized unless localize is false.
	/// </summary>
	protected void SetText (string labelName, string text, bool localize = true) {
		dictionaryETCLabels[labelName].SetText(text, localize);
	}

	protected void SetTime (string labelName, int timeInSeconds) {
		dictionaryETCLabels[labelName].SetTime(timeInSeconds);
	}

	protected void SetSprite (string objectName, string spriteName) {
		dictionarySprite[objectName].spriteName = spriteName;
	}
	
	protected void SetButtonEnabled (string objectName, bool enabled) {
		dictionaryETCButtons[objectName].SetButtonEnabled(enabled);
	}
	
	protected void SetButtonToggled (string objectName, bool toggled) {
		dictionaryETCButtons[objectName].SetButtonToggled(toggled);
	}

	protected void SetButtonSprite (string objectName, string spriteName) {
		dictionaryETCButtons[objectName].SetButtonSprite(spriteName);
	}
	
	protected void SetLabelValueType (string objectName, GameValueManager.GameValueType type, bool isTimeValue = false) {
		dictionaryETCLabels[objectName].SetValueType(type, isTimeValue);
	}

	protected void SetLabelScrollValue (string objectName, float value, float startValue = 0f, float duration = 0.3f) {
		dictionaryETCLabels[objectName].ScrollValue(value, startValue, duration);
	}

	protected void SetProgress (string progressBarName, float value) {
		var progress = dictionaryProgress[progressBarName];

		progress.value = value;
	}

	protected ETCButton GetButton (string objectName) {
		return dictionaryETCButtons[objectName];
	}

	protected ETCLabel GetLabel (string objectName) {
		return dictionaryETCLabels[objectName];
	}
	
	protected void RemoveAnimator (string objectName) {
		Destroy(GetObject(objectName).GetComponent<Animator>());
	}

	protected void HideSelf () {
		Singleton<PYUIController>.instance.HideAny(gameObject);
	}
}
