// Stand-in for the AdColony Unity plug-in (video ads; not available here): configured zones have a video ready
// on a later frame; showing one starts it, reports it watched (rewarded) after VideoSeconds, and the zone is ready again.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;

public static class AdColony
{
	public const float VideoSeconds = 5f; // how long a video plays (unscaled seconds)

	public static Action OnVideoStarted;
	public static Action<bool, string, int> OnV4VCResult;
	public static Action<bool, string> OnAdAvailabilityChange;

	static readonly HashSet<string> readyZones = new HashSet<string> ();

	static void SetReady (string zoneId, bool ready)
	{
		if (ready) readyZones.Add (zoneId); else readyZones.Remove (zoneId);
		if (OnAdAvailabilityChange != null) OnAdAvailabilityChange (ready, zoneId);
	}

	public static void Configure (string appVersion, string appId, params string[] zoneIds)
	{
		Debug.Log ("AdColony: configured app " + appId + " " + appVersion + " zones " + string.Join (",", zoneIds));
		foreach (string zone in zoneIds) Engine.Later (() => SetReady (zone, true));
	}

	public static bool IsV4VCAvailable (string zoneId)
	{
		return readyZones.Contains (zoneId);
	}

	// Plays the zone's video (the pop-up is not shown); the reward is 1 per watched video.
	public static bool ShowV4VC (bool showPopup, string zoneId)
	{
		if (!readyZones.Remove (zoneId)) return false;
		Engine.Later (() => {
			Debug.Log ("AdColony: video playing in zone " + zoneId);
			SetReady (zoneId, false);
			if (OnVideoStarted != null) OnVideoStarted ();
			Engine.Later (() => {
				Debug.Log ("AdColony: video watched in zone " + zoneId);
				if (OnV4VCResult != null) OnV4VCResult (true, zoneId, 1);
				SetReady (zoneId, true);
			}, VideoSeconds);
		});
		return true;
	}
}
