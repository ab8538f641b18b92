// Stand-in for NGUI's UIButtonColor, UIButton, UIPlaySound, UIProgressBar and EventDelegate (NGUI not available here): clicks arrive as the OnClick message.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	public GameObject tweenTarget;
	public Color disabledColor = Color.grey;

	[NonSerialized] protected bool mInitDone;
	[NonSerialized] Color mDefaultColor = Color.white;

	// As NGUI: the target defaults to this object, and its widget's colour is the default colour.
	protected virtual void OnInit ()
	{
		mInitDone = true;
		if (tweenTarget == null) tweenTarget = gameObject;
		UIWidget w = tweenTarget.GetComponent<UIWidget>();
		if (w != null) mDefaultColor = w.color;
	}

	public Color defaultColor {
		get { if (!mInitDone) OnInit(); return mDefaultColor; }
		set { if (!mInitDone) OnInit(); mDefaultColor = value; }
	}

	// Shows the enabled or disabled tint on the target's widget (NGUI tweens it; here it is set at once).
	protected void ShowState (bool enabledState)
	{
		if (!mInitDone) OnInit();
		UIWidget w = tweenTarget != null ? tweenTarget.GetComponent<UIWidget>() : null;
		if (w != null) w.color = enabledState ? mDefaultColor : disabledColor;
	}
}

public class UIButton : UIButtonColor
{
	public List<EventDelegate> onClick = new List<EventDelegate>();
	[SerializeField] string mNormalSprite;

	protected override void OnInit ()
	{
		base.OnInit();
		UISprite s = GetComponent<UISprite>();
		if (string.IsNullOrEmpty(mNormalSprite) && s != null) mNormalSprite = s.spriteName;
	}

	public string normalSprite {
		get { if (!mInitDone) OnInit(); return mNormalSprite; }
		set {
			if (!mInitDone) OnInit();
			mNormalSprite = value;
			UISprite s = GetComponent<UISprite>();
			if (s != null && !string.IsNullOrEmpty(value)) s.spriteName = value;
		}
	}

	// As NGUI: a button is enabled while the component and its collider are; disabling turns the collider off.
	public bool isEnabled {
		get {
			if (!enabled) return false;
			Collider c = GetComponent<Collider>();
			return c == null || c.enabled;
		}
		set {
			if (isEnabled == value) return;
			Collider c = GetComponent<Collider>();
			if (c != null) c.enabled = value; else enabled = value;
			ShowState(value);
		}
	}

	void OnClick ()
	{
		if (isEnabled) EventDelegate.Execute(onClick);
	}
}

public class UIPlaySound : MonoBehaviour
{
	public AudioClip audioClip;
	public float volume = 1f;
	public float pitch = 1f;

	void OnClick ()
	{
		UIButton b = GetComponent<UIButton>();
		if (enabled && (b == null || b.isEnabled)) NGUITools.PlaySound(audioClip, volume, pitch);
	}
}

public class UIProgressBar : MonoBehaviour
{
	[SerializeField] float mValue = 1f;
	public float value { get { return mValue; } set { mValue = Mathf.Clamp01(value); } }
}

public class EventDelegate
{
	public delegate void Callback ();

	MonoBehaviour mTarget;
	string mMethodName;
	Callback mCallback;
	bool mRaw, mResolved;

	public EventDelegate (Callback call) { mCallback = call; mRaw = true; }
	public EventDelegate (MonoBehaviour target, string methodName) { mTarget = target; mMethodName = methodName; }

	// Resolves the target's parameterless method by name (any access, base classes too) on first use.
	public bool Execute ()
	{
		if (!mRaw && !mResolved && mTarget != null) {
			mResolved = true;
			for (Type t = mTarget.GetType(); t != null && mCallback == null; t = t.BaseType) {
				MethodInfo m = t.GetMethod(mMethodName ?? "", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				if (m != null && m.ReturnType == typeof(void)) mCallback = (Callback)Delegate.CreateDelegate(typeof(Callback), mTarget, m);
			}
			if (mCallback == null) Debug.LogError("Could not find method '" + mMethodName + "' on " + mTarget.GetType());
		}
		if (mCallback == null) return false;
		mCallback();
		return true;
	}

	// A delegate bound to a destroyed or disabled behaviour is skipped, as in NGUI.
	bool isEnabled { get { return mRaw ? mCallback != null : mTarget != null && mTarget.enabled; } }

	public static void Execute (List<EventDelegate> list)
	{
		if (list == null) return;
		for (int i = 0; i < list.Count; i++) {
			EventDelegate d = list[i];
			if (d != null && d.isEnabled) d.Execute();
		}
	}

	public static EventDelegate Add (List<EventDelegate> list, Callback callback)
	{
		EventDelegate d = new EventDelegate(callback);
		Add(list, d);
		return d;
	}

	// As NGUI, the same target and method (or the same callback) is not added twice.
	public static void Add (List<EventDelegate> list, EventDelegate ev)
	{
		foreach (EventDelegate d in list)
			if (d.mRaw == ev.mRaw && (ev.mRaw ? d.mCallback == ev.mCallback : d.mTarget == ev.mTarget && d.mMethodName == ev.mMethodName)) return;
		list.Add(ev);
	}
}
