// Stand-in for NGUI's UITweener, TweenAlpha, TweenColor, TweenPosition, TweenScale and TweenRotation (NGUI not available here): from→to over duration, each frame.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	/// <summary>
	/// NGUI also offers BounceIn and BounceOut and shapes the eased value with an animation curve;
	/// this stub has neither.
	/// </summary>
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut }

	public Method method = Method.Linear;
	public float delay = 0f;
	public float duration = 1f;
	public bool ignoreTimeScale = true;  // NGUI's default: tweens run in real time

	bool mStarted;
	float mStartTime, mFactor, mAmountPerDelta = 1f;

	float amountPerDelta {
		get {
			float a = duration > 0f ? 1f / duration : 1000f;
			return mAmountPerDelta < 0f ? -a : a;
		}
	}

	protected void Update ()
	{
		float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		float time = ignoreTimeScale ? Time.unscaledTime : Time.time;
		if (!mStarted) { mStarted = true; mStartTime = time + delay; }
		if (time < mStartTime) return;
		mFactor += amountPerDelta * delta;
		bool done = amountPerDelta > 0f ? mFactor >= 1f : mFactor <= 0f;
		mFactor = Mathf.Clamp01(mFactor);
		Sample(mFactor, done);
		// On finishing, the tween only turns itself off. NGUI's Once style does that too, but also
		// invokes its onFinished delegates, and its Loop and PingPong styles keep running. This
		// stub has no styles and no finish callbacks.
		if (done) enabled = false;
	}

	// Applies the eased value of factor (0 = from, 1 = to).
	public void Sample (float factor, bool isFinished)
	{
		float v = Mathf.Clamp01(factor);
		if (method == Method.EaseIn) v = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - v));
		else if (method == Method.EaseOut) v = Mathf.Sin(0.5f * Mathf.PI * v);
		else if (method == Method.EaseInOut) v = v - Mathf.Sin(v * Mathf.PI * 2f) / (Mathf.PI * 2f);
		OnUpdate(v, isFinished);
	}

	protected abstract void OnUpdate (float factor, bool isFinished);

	public void PlayForward () { Play(true); }
	public void PlayReverse () { Play(false); }

	public void Play (bool forward)
	{
		mAmountPerDelta = forward ? 1f : -1f;
		enabled = true;
		Sample(mFactor, false);
	}

	public void ResetToBeginning ()
	{
		mStarted = false;
		mFactor = mAmountPerDelta < 0f ? 1f : 0f;
		Sample(mFactor, false);
	}

	// Adds (or reuses) a T on go and starts it forward from 0; the caller sets from/to.
	public static T Begin<T> (GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		comp.mStarted = false;
		comp.duration = duration;
		comp.mFactor = 0f;
		comp.mAmountPerDelta = 1f;
		comp.enabled = true;
		return comp;
	}

	// Zero duration: jump to the end at once, as NGUI does.
	protected void FinishIfInstant ()
	{
		if (duration <= 0f) { Sample(1f, true); enabled = false; }
	}

	// The object's own T, else its SpriteRenderer, else the first T below it (NGUI's order).
	protected T Target<T> (out SpriteRenderer sr) where T : Component
	{
		T own = GetComponent<T>();
		sr = own == null ? GetComponent<SpriteRenderer>() : null;
		return own != null || sr != null ? own : GetComponentInChildren<T>();
	}
}

public class TweenAlpha : UITweener
{
	public float from = 1f, to = 1f;

	public float value {
		get {
			SpriteRenderer sr;
			UIRect r = Target<UIRect>(out sr);
			if (sr != null) return sr.color.a;
			return r != null ? r.alpha : 1f;
		}
		set {
			SpriteRenderer sr;
			UIRect r = Target<UIRect>(out sr);
			if (sr != null) { Color c = sr.color; c.a = value; sr.color = c; return; }
			if (r != null) r.alpha = value;
		}
	}

	protected override void OnUpdate (float f, bool isFinished) { value = from + (to - from) * f; }

	public static TweenAlpha Begin (GameObject go, float duration, float alpha)
	{
		TweenAlpha t = Begin<TweenAlpha>(go, duration);
		t.from = t.value;
		t.to = alpha;
		t.FinishIfInstant();
		return t;
	}
}

public class TweenColor : UITweener
{
	public Color from = Color.white, to = Color.white;

	public Color value {
		get {
			SpriteRenderer sr;
			UIWidget w = Target<UIWidget>(out sr);
			if (sr != null) return sr.color;
			return w != null ? w.color : Color.white;
		}
		set {
			SpriteRenderer sr;
			UIWidget w = Target<UIWidget>(out sr);
			if (sr != null) { sr.color = value; return; }
			if (w != null) w.color = value;
		}
	}

	protected override void OnUpdate (float f, bool isFinished) { value = Color.Lerp(from, to, f); }

	public static TweenColor Begin (GameObject go, float duration, Color color)
	{
		TweenColor t = Begin<TweenColor>(go, duration);
		t.from = t.value;
		t.to = color;
		t.FinishIfInstant();
		return t;
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from, to;
	public bool worldSpace = false;

	public Vector3 value {
		get { return worldSpace ? transform.position : transform.localPosition; }
		set { if (worldSpace) transform.position = value; else transform.localPosition = value; }
	}

	protected override void OnUpdate (float f, bool isFinished) { value = from + (to - from) * f; }

	public static TweenPosition Begin (GameObject go, float duration, Vector3 pos)
	{
		TweenPosition t = Begin<TweenPosition>(go, duration);
		t.from = t.value;
		t.to = pos;
		t.FinishIfInstant();
		return t;
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one, to = Vector3.one;

	public Vector3 value { get { return transform.localScale; } set { transform.localScale = value; } }

	protected override void OnUpdate (float f, bool isFinished) { value = from + (to - from) * f; }

	public static TweenScale Begin (GameObject go, float duration, Vector3 scale)
	{
		TweenScale t = Begin<TweenScale>(go, duration);
		t.from = t.value;
		t.to = scale;
		t.FinishIfInstant();
		return t;
	}
}

public class TweenRotation : UITweener
{
	public Vector3 from, to;  // euler angles, interpolated per axis as NGUI does

	public Quaternion value { get { return transform.localRotation; } set { transform.localRotation = value; } }

	protected override void OnUpdate (float f, bool isFinished) { value = Quaternion.Euler(from + (to - from) * f); }

	public static TweenRotation Begin (GameObject go, float duration, Quaternion rot)
	{
		TweenRotation t = Begin<TweenRotation>(go, duration);
		t.from = t.value.eulerAngles;
		t.to = rot.eulerAngles;
		t.FinishIfInstant();
		return t;
	}
}
