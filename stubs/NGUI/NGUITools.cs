// Stand-in for NGUI's NGUITools and NGUIMath (NGUI not available here): the helpers the game calls.
using UnityEngine;

public static class NGUITools
{
	// A camera that draws the layer: one with a UICamera first (as NGUI searches its UI cameras), then any.
	public static Camera FindCameraForLayer (int layer)
	{
		int mask = 1 << layer;
		Camera any = null;
		foreach (Camera cam in Object.FindObjectsOfType<Camera>()) {
			if ((cam.cullingMask & mask) == 0) continue;
			if (cam.GetComponent<UICamera>() != null) return cam;
			if (any == null) any = cam;
		}
		return any;
	}

	public static T FindInParents<T> (Transform trans) where T : Component
	{
		for (Transform t = trans; t != null; t = t.parent) {
			T comp = t.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}

	// NGUI caches each widget's parent panel; this stand-in looks parents up when needed, so there is nothing to refresh.
	public static void MarkParentAsChanged (GameObject go) { }

	static AudioSource mSource;

	// Plays the clip on a shared AudioSource (NGUI puts it beside the AudioListener); quiet clips are skipped as in NGUI.
	public static AudioSource PlaySound (AudioClip clip, float volume, float pitch)
	{
		if (clip == null || volume <= 0.01f) return null;
		if (mSource == null) {
			GameObject go = new GameObject("NGUI Sound");
			Object.DontDestroyOnLoad(go);
			mSource = go.AddComponent<AudioSource>();
		}
		mSource.clip = clip;
		mSource.volume = volume;
		mSource.pitch = pitch;
		mSource.Play();
		return mSource;
	}
}

public static class NGUIMath
{
	// The world point as seen by worldCam, placed at the same screen spot in uiCam's world, then made local to relativeTo's parent.
	public static Vector3 WorldToLocalPoint (Vector3 worldPos, Camera worldCam, Camera uiCam, Transform relativeTo)
	{
		worldPos = uiCam.ScreenToWorldPoint(worldCam.WorldToScreenPoint(worldPos));
		if (relativeTo == null || relativeTo.parent == null) return worldPos;
		return relativeTo.parent.InverseTransformPoint(worldPos);
	}
}
