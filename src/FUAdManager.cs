using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plays video ads from its networks and reports when one ends.
/// </summary>
public class FUAdManager {
	private static FUAdManager _instance;
	/// <summary> The first access initializes every network. </summary>
	public static FUAdManager Instance {
		get {
			if (_instance == null) {
				_instance = new FUAdManager();
			}
			return _instance;
		}
	}

	public delegate void FUVideoAdEndedDelegate(bool watched);
	public event FUVideoAdEndedDelegate OnFUVideoAdEnded;

	List<FUAdNetworkBase> networks = new List<FUAdNetworkBase>();

	FUAdManager() {
		networks.Add(FUAdColonyManager.Instance);
		foreach (FUAdNetworkBase network in networks) {
			network.InitializeManager();
			network.OnFUVideoAdEnded += VideoAdEnded;
		}
	}

	void VideoAdEnded(bool watched) {
		if (OnFUVideoAdEnded != null) {
			OnFUVideoAdEnded(watched);
		}
	}

	public bool IsReadyForAdRotation() {
		foreach (FUAdNetworkBase network in networks) {
			if (network.IsVideoAdReady())
				return true;
		}
		return false;
	}

	/// <summary> Plays a video on the first network that has one ready; nothing when none has. </summary>
	public void ShowAdRoation() {
		foreach (FUAdNetworkBase network in networks) {
			if (network.PlayVideoAd()) {
				Debug.Log("FUAdManager: video from " + network.GetProviderName());
				return;
			}
		}
	}

	/// <summary> The networks give videos only, so an interstitial is a video. </summary>
	public void ShowInterstitialAd() {
		ShowAdRoation();
	}
}
