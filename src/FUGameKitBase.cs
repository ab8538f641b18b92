using System;

/// <summary>
/// Platform adapter contract; each result is reported through the matching action field, which may
/// be left null.
/// </summary>
public abstract class FUGameKitBase
{
	public Action<bool>  OnAuthenticationFinished;
	public Action<bool> OnAchievementSubmitted;
	public Action<bool> OnLeaderboardSubmitted;
	/// <summary>
	/// Receives the leaderboard id and the player's rank, with -1 when no rank was obtained.
	/// </summary>
	public Action<string, int> OnGotLeaderboardRanking;

	public abstract void AuthenticatePlayer ();

	/// <summary>
	/// Determines whether this Player on the device is authenticated.
	/// </summary>
	/// <returns><c>true</c> if this device is authenticated; otherwise, <c>false</c>.</returns>
	public abstract bool isPlayerAuthenticated();

	/// <summary>
	/// Submits to the achievement reporter.
	/// </summary>
	/// <param name="identifier">Achievement Identifier.</param>
	/// <param name="progress">Progess should only be between 0 and 100.</param>
	public abstract void SubmitAchievement(string identifier, double progress);

	/// <summary>
	/// Submits to the leaderboard reporter.
	/// </summary>
	/// <param name="identifier">Leaderboard Identifier.</param>
	/// <param name="score">Score.</param>
	public abstract void SubmitLeaderboard(string identifier, long score);

	/// <summary>
	/// Pupups the Achievements Panel.
	/// This panel contains the status for the user's achievements.
	/// </summary>
	public abstract void PopupAchievementsPanel ();

	/// <summary>
	/// Pupups the Leaderboards Panel.
	/// This panel contains the status for the user's leaderboards.
	/// </summary>
	public abstract void PopupLeaderboardPanel ();

	/// <summary>
	/// Resets all achievement progress back to 0. Resets is iOS only.
	/// </summary>
	public abstract void ResetAchievements();

	/// <summary>
	/// Gets leaderboard ranking for current user of the asking leaderboard.
	/// </summary>
	/// <param name="leaderboardID">Leaderboard I.</param>
	public abstract void GetLeaderboardRanking(string leaderboardID);
}
