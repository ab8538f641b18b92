/*
 * Connects the abstract game-services interface to Google Play Games through Unity's Social API.
 * The constructor activates the Play Games platform so that later Social calls go to Google Play.
 * Most operations check that the player is signed in first. Results come back asynchronously
 * through the base class's callback fields, and each is invoked only when someone has set it. When
 * the player is not signed in, achievement and leaderboard submits return without firing any
 * callback, while a ranking request still reports -1.
 */
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class FUGameKitGooglePlay: FUGameKitBase
{
	public FUGameKitGooglePlay()
	{
		// Activate makes Play Games the active Social platform, so Social.localUser and
		// Social.Report* reach Google Play; it has to run before AuthenticatePlayer.
		PlayGamesPlatform.Activate();
	}

	public override void AuthenticatePlayer () 
	{
		Social.localUser.Authenticate((bool success) => 
			{
				if (OnAuthenticationFinished != null)
				{
					OnAuthenticationFinished(success);
				}
			});
	}

	public override bool isPlayerAuthenticated()
	{
		return Social.localUser.authenticated;
	}

	public override void SubmitAchievement (string identifier, double progress) 
	{
	
		// When the player is not signed in, the call returns without firing
		// OnAchievementSubmitted, so listeners receive no result at all.
		if (!isPlayerAuthenticated()) 
		{
			return;
		}
			
		//Google play only acctepts progess of 0 - 100
		if (progress > 100 || progress < 0)
		{
			// Out-of-range progress, such as 120 or -5, is reported as a failure at once without
			// contacting the service.
			if (OnAchievementSubmitted != null)
			{
				OnAchievementSubmitted(false);
			}
			return;
		}


		Social.ReportProgress (identifier, progress, 
			(bool success) => 
			{
				if (OnAchievementSubmitted != null)
				{
					OnAchievementSubmitted(success);
				}
			});


	}

	public override void SubmitLeaderboard (string identifier, long score)
	{
		if (!isPlayerAuthenticated()) 
		{
			return;
		}

		Social.ReportScore (score, identifier,
			(bool success) => 
			{
				if (OnLeaderboardSubmitted != null)
				{
					OnLeaderboardSubmitted(success);
				}
			});
	}

	public override void PopupAchievementsPanel ()
	{
		if (!isPlayerAuthenticated()) 
		{
			return;
		}
		
		Social.ShowAchievementsUI ();
	}

	public override void PopupLeaderboardPanel ()
	{	
		if (!isPlayerAuthenticated()) 
		{
			return;
		}

		Social.ShowLeaderboardUI ();
	}

	public override void ResetAchievements()
	{
		// Nothing is reset here and no callback fires.
		Debug.Log ("ResetAchievements are only available for iOS ");
	}

	public override void GetLeaderboardRanking(string leaderboardID)
	{
		// -1 is what listeners receive when the player is not signed in or the loaded data carries
		// no PlayerScore.
		int rank = -1;

		if (isPlayerAuthenticated())
		{
			// Asks for a player-centered window of 3 public weekly scores; only the player's own
			// rank is taken from the result.
			PlayGamesPlatform.Instance.LoadScores (leaderboardID, LeaderboardStart.PlayerCentered, 3, LeaderboardCollection.Public, LeaderboardTimeSpan.Weekly, delegate (LeaderboardScoreData data) 
				{

					if (data.PlayerScore != null)
					{
						rank = data.PlayerScore.rank;
					}

					if (OnGotLeaderboardRanking != null)
					{
						OnGotLeaderboardRanking(leaderboardID, rank);
					}
				});
		}
		else
		{
			if (OnGotLeaderboardRanking != null)
			{
				OnGotLeaderboardRanking(leaderboardID, rank);
			}
		}
	}
}
