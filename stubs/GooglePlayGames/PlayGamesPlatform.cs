// Stand-in for Google Play Games for Unity (not available here): a Social platform that signs in the player of
// stubs/Soomla/social.json on a later frame, keeps reported scores and achievement progress in memory, ranks
// the player among the scores it keeps, and prints what its UIs would show.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.StandIn;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames.BasicApi
{
	public enum LeaderboardStart { PlayerCentered = 2 }

	public enum LeaderboardCollection { Public = 1 }

	public enum LeaderboardTimeSpan { Weekly = 2 }

	public class LeaderboardScoreData
	{
		public string Id;
		public IScore PlayerScore; // null when the player has no score on the board
	}
}

namespace GooglePlayGames
{
	public class PlayGamesScore : IScore
	{
		public long value { get; set; }
		public int rank { get; set; }
	}

	public class PlayGamesLocalUser : ILocalUser
	{
		public string id, userName;
		public bool authenticated { get; private set; }

		public void Authenticate (Action<bool> callback)
		{
			Engine.Later (() => {
				Soomla.Profile.UserProfile player = Soomla.Profile.SocialData.Player;
				id = player.ProfileId;
				userName = player.Username;
				authenticated = true;
				Debug.Log ("Google Play Games: signed in as " + userName);
				if (callback != null) callback (true);
			});
		}
	}

	public class PlayGamesPlatform : ISocialPlatform
	{
		public static PlayGamesPlatform Instance { get; private set; }

		readonly PlayGamesLocalUser user = new PlayGamesLocalUser ();
		// leaderboard id -> user id -> best score
		readonly Dictionary<string, Dictionary<string, long>> scores = new Dictionary<string, Dictionary<string, long>> ();
		// achievement id -> progress (0-100)
		readonly Dictionary<string, double> achievements = new Dictionary<string, double> ();

		public ILocalUser localUser { get { return user; } }

		// Makes UnityEngine.Social go to a newly started platform.
		public static PlayGamesPlatform Activate ()
		{
			Instance = new PlayGamesPlatform ();
			Social.Active = Instance;
			return Instance;
		}

		public void ReportProgress (string achievementID, double progress, Action<bool> callback)
		{
			bool ok = user.authenticated;
			if (ok) {
				double old;
				achievements.TryGetValue (achievementID, out old);
				achievements [achievementID] = Math.Max (old, progress);
			}
			Engine.Later (() => { if (callback != null) callback (ok); });
		}

		public void ReportScore (long score, string board, Action<bool> callback)
		{
			bool ok = user.authenticated;
			if (ok) {
				Dictionary<string, long> boardScores;
				if (!scores.TryGetValue (board, out boardScores)) scores [board] = boardScores = new Dictionary<string, long> ();
				long old;
				if (!boardScores.TryGetValue (user.id, out old) || score > old) boardScores [user.id] = score;
			}
			Engine.Later (() => { if (callback != null) callback (ok); });
		}

		PlayGamesScore PlayerScore (string board)
		{
			Dictionary<string, long> boardScores;
			long mine;
			if (!user.authenticated || !scores.TryGetValue (board, out boardScores) || !boardScores.TryGetValue (user.id, out mine)) return null;
			return new PlayGamesScore { value = mine, rank = 1 + boardScores.Values.Count (s => s > mine) };
		}

		/// <summary>
		/// Ignores start, rowCount, collection and timeSpan, and gives only the player's own score
		/// with no list of other players. The Google Play Games plug-in loads the requested page of
		/// the board's scores.
		/// </summary>
		public void LoadScores (string leaderboardId, LeaderboardStart start, int rowCount, LeaderboardCollection collection,
			LeaderboardTimeSpan timeSpan, Action<LeaderboardScoreData> callback)
		{
			var data = new LeaderboardScoreData { Id = leaderboardId, PlayerScore = PlayerScore (leaderboardId) };
			Engine.Later (() => callback (data));
		}

		/// <summary>
		/// Only writes the achievement progress to the log, where the plug-in opens its native
		/// achievements screen.
		/// </summary>
		public void ShowAchievementsUI ()
		{
			Debug.Log ("Google Play Games achievements: " + (achievements.Count == 0 ? "none" :
				string.Join (", ", achievements.Select (a => a.Key + " " + a.Value + "%"))));
		}

		/// <summary>
		/// Only logs the player's score and rank on each board, where the plug-in opens its native
		/// leaderboard screen.
		/// </summary>
		public void ShowLeaderboardUI ()
		{
			Debug.Log ("Google Play Games leaderboards: " + (scores.Count == 0 ? "none" :
				string.Join (", ", scores.Keys.Select (b => b + " " + (PlayerScore (b) == null ? "-" : PlayerScore (b).value + " (rank " + PlayerScore (b).rank + ")")))));
		}
	}
}
