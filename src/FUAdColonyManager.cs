/*
 * Connects the AdColony SDK to the FUAdNetworkBase interface through one lazily created shared
 * instance. InitializeManager configures the SDK for a single zone and subscribes three SDK
 * events, whose handlers log and forward to the base class's callbacks when set. Nothing is
 * forwarded until InitializeManager has run.
 */
using UnityEngine;

public class FUAdColonyManager : FUAdNetworkBase {
	private static FUAdColonyManager _instance;
	public static FUAdColonyManager Instance
	{
		get
		{
			if (_instance == null) {
				_instance = new FUAdColonyManager();
			}
			return _instance;
		}
	}

	
//外部から呼び出し・----------------------------
	public override void InitializeManager() {
		AdColony.Configure(FUAdColonyAppVersion, FUAdColonyAppId, new string[] { FUAdColonyZoneId });
        AdColony.OnVideoStarted += OnVideoStarted;
		AdColony.OnV4VCResult += OnV4VCResult;
		AdColony.OnAdAvailabilityChange += OnAdAvailabilityChange;
	}

	public override string GetProviderName() {
		// Uses the first entry of FUAdNetworkName as this provider's name.
		return FUAdNetworkName [0];
	}
	
//eventイベント・--------------------------------
	void OnVideoStarted() {
		Debug.Log ("AdColony OnVideoStarted");
		if (OnFUVideoAdStarted != null) {
			OnFUVideoAdStarted ();
		}
	}

	void OnV4VCResult(bool success, string name, int amount) {
		Debug.Log("AdColony OnV4VCResult " + success.ToString() + " " + name + " " + amount.ToString());
		if (OnFUVideoAdEnded != null) {
			// Only the success flag is passed on; the reward name and amount are just logged.
			OnFUVideoAdEnded (success);
		}
	}
	
	void OnAdAvailabilityChange(bool avail, string zoneId) {
		Debug.Log("AdColony OnAdAvailabilityChange " + avail.ToString() + " " + zoneId);
		if (OnFUVideoAdAvailabilityChanged != null) {
			OnFUVideoAdAvailabilityChanged (avail);
		}
	}
	
	
	
//videoad--------------------------------
	public override bool PlayVideoAd() {
		if (IsVideoAdReady() == true) {
			// Returns true once the show is requested; the outcome arrives later through
			// OnV4VCResult.
			AdColony.ShowV4VC(false, FUAdColonyZoneId);
			return true;
		} else {
			return false;	
		}
	}
	
	public override bool IsVideoAdReady() {
		return AdColony.IsV4VCAvailable (FUAdColonyZoneId);
	}
}
