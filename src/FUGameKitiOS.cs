using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;


/// <summary>
/// Every member is empty or returns false; only out-of-range achievement progress raises a
/// callback.
/// </summary>
public class FUGameKitiOS: FUGameKitBase
{
	public FUGameKitiOS()
	{
	}


	public override void AuthenticatePlayer () 
	{
    }

	public override bool isPlayerAuthenticated()
	{
		// Always false, so callers treat the player as signed out.
		return false;
	}

		
	/// <summary>
	/// Submits to the achievement reporter.
	/// </summary>
	/// <param name="identifier">Achievement Identifier.</param>
	/// <param name="progress">Progess should only be between 0 and 100.</param>
	public override void SubmitAchievement(string identifier, double progress)
	{
		//GameCenter acctepts progess of 0 - 100 for percentage competion
		if (progress > 100 || progress < 0)
		{
			if (OnAchievementSubmitted != null)
			{
				OnAchievementSubmitted(false);
			}
			return;
		}
		
	}

	/// <summary>
	/// Submits to the leaderboard reporter.
	/// </summary>
	/// <param name="identifier">Leaderboard Identifier.</param>
	/// <param name="score">Score.</param>
	public override void SubmitLeaderboard(string identifier, long score)
	{
		
	}
	
	/// <summary>
	/// Pupups the Achievements Panel.
	/// This panel contains the status for the user's achievements.
	/// </summary>
	public override void PopupAchievementsPanel ()
	{
	
	}
	
	/// <summary>
	/// Pupups the Leaderboards Panel.
	/// This panel contains the status for the user's leaderboards.
	/// </summary>
	public override void PopupLeaderboardPanel ()
	{	
		
	}
	
	/// <summary>
	/// Resets all achievement progress back to 0. Resets is iOS only.
	/// </summary>
	public override void ResetAchievements()
	{

	}
	
	/// <summary>
	/// Gets leaderboard ranking for current user of the asking leaderboard.
	/// </summary>
	/// <param name="leaderboardID">Leaderboard I.</param>
	public override void GetLeaderboardRanking(string leaderboardID)
	{
			
	}
}
