using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plays video ads from its networks in turn and reports when one ends.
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
	// The network after the one that played last goes first next time.
	int next;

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

	/// <summary> Plays a video on the next network in turn that has one ready; nothing when none has. </summary>
	public void ShowAdRoation() {
		for (int n = 0; n < networks.Count; n++) {
			FUAdNetworkBase network = networks[(next + n) % networks.Count];
			if (network.PlayVideoAd()) {
				Debug.Log("FUAdManager: video from " + network.GetProviderName());
				next = (next + n + 1) % networks.Count;
				return;
			}
		}
	}

	/// <summary> The networks give videos only, so an interstitial is the next video in turn. </summary>
	public void ShowInterstitialAd() {
		ShowAdRoation();
	}
}
