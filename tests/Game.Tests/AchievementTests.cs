/*
 * Runs whole game sessions from scripted input and checks when achievements unlock and what Play
 * Games receives. Each test opens a session and signs in through the leaderboard screen where it
 * needs to. It then plays rounds, adds game values or unlocks characters. Unlock state is read
 * from the GameCenterManager items, and submissions are read from the text that game.Run returns.
 */
using UnityEngine;
using Xunit;
using V = GameValueManager.GameValueType;

namespace Game.Tests
{
	public class AchievementTests
	{
		/// <summary>
		/// A missing id gives null, so reading isUnlocked afterwards throws. An item of another
		/// class makes the cast throw.
		/// </summary>
		static GameCenterData Achievement(string id)
		{
			return (GameCenterData)Singleton<GameCenterManager>.instance.GetItem(id);
		}

		// Play Games sign-in from the leaderboard screen's achievements button, then back to the menu.
		static void SignIn(GameSession game)
		{
			// Fails the test unless the authentication callback reports success.
			Assert.Contains("OnAuthenticationFinished: True", game.Run("click ButtonLeaderboard", "wait 1", "click ButtonAchievement", "wait 1"));
			// Goes back to the menu so the caller's next clicks start from there.
			game.Run("click UIGamePanel/ButtonBack", "wait 1");
		}

		[Fact]
		public void ShapesHitUnlockTheirAchievementAndPlayGamesGetsItWithTheStats()
		{
			using (var game = Autopilot.Veteran())
			{
				SignIn(game);
				// A fixed seed makes PlayTo reach the same game states on every run, so the 24 and
				// 25 checks below stay stable.
				Random.InitState(8);
				game.Run("click ButtonStart", "wait 0.5");
				Autopilot.PlayTo(game, 24);
				// Together with the check after PlayTo 25, this pins the unlock to exactly 25:
				// locked at 24, unlocked at 25.
				Assert.False(Achievement("ACH_SHAPES").isUnlocked);
				Autopilot.PlayTo(game, 25);
				Assert.True(Achievement("ACH_SHAPES").isUnlocked);
				Autopilot.Die(game);

				// Game over asks Play Games for the global rank; saving submits the stat leaderboards.
				Assert.Contains("OnGotLeaderboardRanking: id:CgkI_leaderboard_1", game.Run("wait 6"));
				game.Run("pause", "resume", "wait 0.5");
				var text = game.Run("click UIGameOver/ButtonLeaderboard", "wait 1", "click UILeaderboard/ButtonAchievement", "click UILeaderboard/ButtonLeaderboard");
				Assert.Contains("Google Play Games achievements: CgkI_ach_shapes 100%", text);
				Assert.Contains("CgkI_leaderboard_1 25 (rank 1)", text);
				Assert.Contains("CgkI_leaderboard_games 1 (rank 1)", text);
				Assert.Contains("CgkI_leaderboard_total 25 (rank 1)", text);
			}
		}

		[Fact]
		public void RequirementsUnlockWhenMetAcrossARestartAndOnlyASignedInPlayerSubmits()
		{
			using (var game = new GameSession())
			{
				var values = Singleton<GameValueManager>.instance;
				// Signed out: the game value achievement unlocks, nothing is submitted.
				values.AddValue(V.LOTTERY_PLAYS, 1f);
				Assert.True(Achievement("ACH_LOTTERY").isUnlocked);
				values.AddValue(V.STATS_GAMES, 1f);
				values.AddValue(V.STATS_GAMES, 1f);
				// Two games are not enough. After the restart, one more game unlocks it, which
				// shows that the count of 2 survived the restart.
				Assert.False(Achievement("ACH_PLAYS").isUnlocked);
				Assert.DoesNotContain("OnAchievementSubmitted", game.Run("wait 0.5"));

				game.Restart();
				SignIn(game);
				values = Singleton<GameValueManager>.instance;
				Assert.True(Achievement("ACH_LOTTERY").isUnlocked);
				Assert.False(Achievement("ACH_PLAYS").isUnlocked);
				values.AddValue(V.STATS_GAMES, 1f);
				Assert.True(Achievement("ACH_PLAYS").isUnlocked);
				Assert.Contains("OnAchievementSubmitted: True", game.Run("wait 0.5"));

				var characters = Singleton<ETCCharacterManager>.instance;
				// ACH_STAR needs both characters, so unlocking only 10 leaves it locked.
				characters.GetCharacter(10).Unlock();
				Assert.False(Achievement("ACH_STAR").isUnlocked);
				characters.GetCharacter(11).Unlock();
				Assert.True(Achievement("ACH_STAR").isUnlocked);

				var shown = game.Run("wait 0.5", "click ButtonLeaderboard", "wait 1", "click UILeaderboard/ButtonAchievement");
				// Only the two achievements unlocked while signed in are listed, in this order.
				Assert.Contains("Google Play Games achievements: CgkI_ach_plays 100%, CgkI_ach_star 100%", shown);
			}
		}
	}
}
