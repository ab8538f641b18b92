/*
 * Test screen component that shows each frame whether the player is signed in. Its button handlers
 * call the game-kit manager with fixed identifiers and values.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class GKUIController : MonoBehaviour 
{
    public Text		text;

	private FUGameKitManager gk;

	#region UNITY

	//-------------------------------------------

	void Start()
	{
		// Reading Instance creates the manager when the scene has none, so Update always has one
		// to query.
		gk = FUGameKitManager.Instance;
	}

	void Update()
	{
		if (gk.IsPlayerAuthenticated())
		{
			text.text = "IS Authed: YES";
		}
		else
		{
			text.text = "IS Authed: NO";
		}
			
	}
	#endregion

	#region UI CALLBACK
	//-------------------------------------------

	public void AuthenticatePlayer()
	{
		gk.AuthenticatePlayer ();
	}

	public void SubmitAchievement()
	{
		// 80 lies inside the 0 to 100 range the backend accepts.
		gk.SubmitAchievement ("prestige", 80);
	}

		
	public void SubmitLeaderboard()
	{
		gk.SubmitLeaderboard ("highest_level", 1111);
	}

	public void SubmitAchievementUI()
	{
		gk.PopupAchievementsPanel ();
	}


	public void SubmitLeaderboardUI()
	{
		gk.PopupLeaderboardPanel ();
	}

	#endregion

}
