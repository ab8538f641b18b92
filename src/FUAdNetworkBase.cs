using System;

/// <summary>
/// Base of the video ad networks (FUAdColonyManager): their settings, and the events a network
/// raises for FUAdManager. The ids are placeholders to be filled in from the network's dashboard.
/// </summary>
public class FUAdNetworkBase {
	public string FUAdColonyAppVersion = "1.0";
	public string FUAdColonyAppId = "ADCOLONY_APP_ID_PLACEHOLDER";
	public string FUAdColonyZoneId = "ADCOLONY_ZONE_ID_PLACEHOLDER";
	public string[] FUAdNetworkName = { "AdColony" };

	public Action OnFUVideoAdStarted;
	/// <summary> True when the video was watched to the end. </summary>
	public Action<bool> OnFUVideoAdEnded;
	public Action<bool> OnFUVideoAdAvailabilityChanged;

	public virtual void InitializeManager() {
	}

	public virtual string GetProviderName() {
		return string.Empty;
	}

	/// <summary> Starts a video; false when none is ready. </summary>
	public virtual bool PlayVideoAd() {
		return false;
	}

	public virtual bool IsVideoAdReady() {
		return false;
	}
}
