/*
 * Unity component acting as a single shared front for one game-services backend. Instance reuses a
 * manager found in the scene, or else creates a persistent GameObject carrying one. Awake builds
 * the Google Play backend and hooks private handlers to its four callbacks. Each handler forwards
 * the result to the matching public callback here and logs it, so callers subscribe on the manager
 * rather than on the backend. The public methods pass calls on to the backend after a null check.
 */
using System;
using UnityEngine;


public class FUGameKitManager : MonoBehaviour
{
	/// <summary>
	/// Reports whether an instance is already cached, without creating one as Instance does.
	/// </summary>
	public static bool isActive
	{
		get 
		{
			return (_instance != null);
		}
	}

	public static FUGameKitManager Instance
	{
		get
		{	
			if(_instance == null) 
			{	
				// A manager already in the scene is reused as it is; DontDestroyOnLoad is applied
				// only to one created below.
				_instance = GameObject.FindObjectOfType(typeof(FUGameKitManager)) as FUGameKitManager;
				if(_instance == null)
				{
					GameObject go = new GameObject("FUGameKitManager");
					GameObject.DontDestroyOnLoad(go);
					_instance = go.AddComponent<FUGameKitManager>();
				}
			}

			return _instance;
		}
	}

	private static FUGameKitManager _instance = null;

	private FUGameKitBase gameKit;
	/// <summary>
	/// Updated only by the authentication callback and read only by ResetAchievements, whereas
	/// IsPlayerAuthenticated asks the backend directly.
	/// </summary>
	private bool _isAuthenticated;
	
	#region Delegates

	public Action<bool>  OnAuthenticationFinished;
	public Action<bool> OnAchievementSubmitted;
	public Action<bool> OnLeaderboardSubmitted;
	public Action<string, int> OnGotLeaderboardRanking;

	#endregion Delegates

	void Awake()
	{
		// Android: GooglePlay
		gameKit = new FUGameKitGooglePlay();

		// These handlers must be attached before any backend call, because the backend invokes its
		// fields only when they are set.
		gameKit.OnAuthenticationFinished += OnLocalAuthenticationFinished;
		gameKit.OnAchievementSubmitted   += OnLocalAchievementSubmitted;
		gameKit.OnLeaderboardSubmitted   += OnLocalLeaderboardSubmitted;
		gameKit.OnGotLeaderboardRanking  += OnLocalGotLeaderboardRanking;
	}

	/// <summary>
	/// Unlike the other public methods this has no gameKit null check, so it relies on Awake having
	/// run.
	/// </summary>
	public bool IsPlayerAuthenticated()
	{
		return gameKit.isPlayerAuthenticated ();
	}

	private void OnLocalAuthenticationFinished(bool success)
	{
		_isAuthenticated = success;

		if (OnAuthenticationFinished != null)
		{
			OnAuthenticationFinished(success);
		}

		Debug.Log ("OnAuthenticationFinished: " + success);
    }

	private void OnLocalAchievementSubmitted(bool success)
	{
		if (OnAchievementSubmitted != null)
		{
			OnAchievementSubmitted(success);
		}

		Debug.Log ("OnAchievementSubmitted: " + success);
	}

	private void OnLocalLeaderboardSubmitted(bool success)
	{
		if (OnLeaderboardSubmitted != null)
		{
			OnLeaderboardSubmitted(success);
		}

		Debug.Log ("OnLeaderboardSubmitted: " + success);
	}

	private void OnLocalGotLeaderboardRanking(string leaderboardID, int rank)
	{
		if (OnGotLeaderboardRanking != null)
		{
			OnGotLeaderboardRanking(leaderboardID, rank);
		}

		Debug.Log ("OnGotLeaderboardRanking: " + "id:" + leaderboardID +  "   rank:" + rank);
	}


	public void AuthenticatePlayer()
	{
		if (gameKit != null)
		{
			gameKit.AuthenticatePlayer ();		
		}
	}

	public void SubmitAchievement(string identifier, double progress)
	{
		if (gameKit != null)
		{
			gameKit.SubmitAchievement (identifier, progress);		
		}
	}

	public void SubmitLeaderboard(string identifier, long score)
	{
		if (gameKit != null)
		{
			gameKit.SubmitLeaderboard (identifier, score);		
		}
	}

	public void PopupAchievementsPanel()
	{
		if (gameKit != null)
		{
			gameKit.PopupAchievementsPanel ();
		}
	}

	public void PopupLeaderboardPanel()
	{
		if (gameKit != null)
		{
			gameKit.PopupLeaderboardPanel ();
		}
	}

	public void ResetAchievements()
	{
		// Gated on the last authentication result rather than on gameKit being set.
		if (_isAuthenticated)
		{
			gameKit.ResetAchievements ();
		}
	}

	public void GetLeaderboardRanking(string leaderboardID)
	{
		if (gameKit != null)
		{
			gameKit.GetLeaderboardRanking (leaderboardID);
		}
	}
}
