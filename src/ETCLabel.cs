/*
 * Drives a UILabel that can show plain or localized text, a time, or a game value that counts up
 * or down to its new number. A value change only sets newValue and isDirty. Update then applies it
 * while the object is active, either as a time string or as a scroll starting from currentValue.
 * Text passed to SetText that is a localization key is remembered so Localize can translate it
 * again.
 */
using UnityEngine;
using System.Collections;

public class ETCLabel : MonoBehaviour
{
	private bool isDirty;
	
	private bool isTimeLabel;
	
	private float currentValue;
	private float newValue;
	private bool _isValueLabel;
	private GameValueManager.GameValueType valueType;
	
	public UILabel label;
	
	bool isValueLabel {
		get {
			return _isValueLabel;
		}
		set { 
			if (_isValueLabel != value) {
				_isValueLabel = value;
			}
		}
	}
	
	void Awake ()
	{
		if (label == null) {
			label = GetComponent<UILabel> ();
		}
	}
	
	void Update ()
	{
		// A change made while the object is inactive waits here and is shown on the next active
		// frame.
		if (isDirty && isValueLabel && gameObject.activeInHierarchy) {
			UpdateValueLabel ();
		}
	}
	
	void UpdateValueLabel ()
	{
		if (isTimeLabel) {
			SetTime ((int)newValue); 
		} else {
			OnScrollValue (newValue, currentValue, 0.3f);
		}
		
		currentValue = newValue;
		isDirty = false;
	}
	
	string rawText;
	
	void OnScrollValue (float value, float startValue = 0f, float duration = 0.3f)
	{
		StartCoroutine (ScrollValueHelper (label, value, startValue, duration));
	}
	
	IEnumerator ScrollValueHelper (UILabel label, float value, float startValue, float duration)
	{
		// A gap of 1 or less skips the animation and writes only the final integer. For example,
		// 10 to 100 over 0.3 s takes about 18 frames at 60 fps.
		if (Mathf.Abs (value - startValue) > 1f) {
			float t = 0f;
			float v = startValue;
			float currentValue = v;
			while (t < 1f) {
				// Unscaled time keeps the count moving while timeScale is 0.
				float deltaTime = Time.unscaledDeltaTime;
				t = Mathf.Clamp01 (t + deltaTime / duration);
				v = Mathf.Lerp (startValue, value, t);
				if (currentValue != v) {
					currentValue = v;
					SetText (((int)currentValue).ToString (), false);
				}
				yield return null;
			}
		}
		SetText (((int)value).ToString (), false);
	}

	public void ScrollValue (float value, float startValue = 0f, float duration = 0.3f)
	{
		isValueLabel = true;
		currentValue = startValue;
		newValue = value;
		isDirty = true;
	}

	public void SetValueType (GameValueManager.GameValueType type, bool isTimeValue = false)
	{
		isValueLabel = true;
		valueType = type;
		currentValue = newValue = Singleton<GameValueManager>.instance.GetValue (type);
		isTimeLabel = isTimeValue;
		// The handler reacts only to the requested type and leaves the display to Update.
		Singleton<GameValueManager>.instance.OnValueChanged += delegate (GameValueManager.GameValueType t, float v) {
			if (t == type) {
				newValue = v;
				isDirty = true;
			}
		};
		isDirty = true;
	}

	public void SetValue (float value)
	{
		currentValue = newValue = value;
		SetText (value.ToString ("F0"), false);
	}
	
	public void SetTime (int timeInSeconds)
	{
		isTimeLabel = true;
		string result = string.Empty;
		string hours = Localization.Get ("HOURS");
		string min = Localization.Get ("MIN");
		string sec = Localization.Get ("SEC");
		// From 3600 s up, the format uses placeholders 0 and 1 for hours and minutes. Below that
		// it uses 1 and 2 for minutes and seconds.
		if (timeInSeconds >= 3600) {
			result = PYMath.TimeString (timeInSeconds, "{0:D2}" + hours + " {1:D2}" + min);
		} else { 
			result = PYMath.TimeString (timeInSeconds, "{1:D2}" + min + " {2:D2}" + sec);
		}
		SetText (result, false);
	}

	public void SetText (string text, bool localize = true)
	{

		if (string.IsNullOrEmpty (text)) {
			label.text = string.Empty;
		} else if (localize && Localization.dictionary.ContainsKey (text)) {
			rawText = text;
			label.text = Localization.Get (text);
		} else {
			label.text = text;
		}
		
	}

	public void Localize ()
	{
			if (!string.IsNullOrEmpty (rawText)) {
					SetText (rawText);
			}
	}
}
