using System.Linq;
using UnityEngine;
using Xunit;
using V = GameValueManager.GameValueType;

namespace Game.Tests
{
	// Plays as a person would: reads the player's shape and the shapes ahead from `screen`, then presses or releases.
	static class Autopilot
	{
		/// <summary>One tenth of a second of play: matching the next shape, or the other one when mismatch.</summary>
		public static string Step(GameSession session, bool mismatch = false)
		{
			// "player: square | ahead: triangle 70°, square+coin 100°" (nearest first)
			var line = session.Run("screen").Split('\n').FirstOrDefault(l => l.StartsWith("player: "));
			if (line != null)
			{
				var parts = line.Substring("player: ".Length).Split(" | ahead: ");
				var next = parts[1].Split(' ', '+')[0];
				if (next != "" && (next == parts[0]) == mismatch)
					return session.Run(parts[0] == "square" ? "press" : "release");
			}
			return session.Run("wait 0.1");
		}

		/// <summary>Plays matching shapes until the score reaches the target (or the run ends).</summary>
		public static void PlayTo(GameSession session, int score)
		{
			var values = Singleton<GameValueManager>.instance;
			for (int i = 0; i < 600 && values.GetInt(V.CURRENT_SCORE) < score && State == ETCGameController.GameState.GamePlay; i++)
				Step(session);
		}

		/// <summary>Meets the next shape in the other form: the player dies.</summary>
		public static void Die(GameSession session)
		{
			for (int i = 0; i < 300 && State == ETCGameController.GameState.GamePlay; i++)
				Step(session, true);
		}

		public static ETCGameController.GameState State
		{
			get { return Singleton<ETCGameController>.instance.state; }
		}

		/// <summary>A session whose tutorial is done, so ButtonStart starts a normal run.</summary>
		public static GameSession Veteran()
		{
			var session = new GameSession();
			Singleton<GameValueManager>.instance.SetBool(V.IS_TUTORIAL_COMPLETE, true);
			return session;
		}
	}

	public class RunTests
	{
		[Fact]
		public void ARunScoresMatchesBanksItsCoinsAndEndsInGameOverAfterAMismatch()
		{
			using (var game = Autopilot.Veteran())
			{
				var values = Singleton<GameValueManager>.instance;
				var coins = Singleton<CurrencyManager>.instance;
				int coinShapesPassed = 0;
				Singleton<ETCGameController>.instance.player.OnHitShape += (fail, shape) => { if (!fail && shape.isCoin) coinShapesPassed++; };

				Random.InitState(8);
				game.Run("click ButtonStart", "wait 0.5");
				Assert.Equal(ETCGameController.GameState.GamePlay, Autopilot.State);
				Assert.Matches(@"\nplayer: square \| ahead: (square|triangle)(\+coin)? \d+°(, (square|triangle)(\+coin)? \d+°)*\n", game.Run("wait 1", "screen"));
				game.Run("press");
				Assert.Equal(ETCConstants.ShapeType.Triangle, Singleton<ETCGameController>.instance.player.type);
				game.Run("release");
				Assert.Equal(ETCConstants.ShapeType.Square, Singleton<ETCGameController>.instance.player.type);

				Autopilot.PlayTo(game, 8);
				int score = values.GetInt(V.CURRENT_SCORE);
				Assert.Equal(ETCGameController.GameState.GamePlay, Autopilot.State);
				Assert.Equal(8, score);
				Assert.Equal(score, values.GetInt(V.STATS_SQUARE) + values.GetInt(V.STATS_TRIANGLE));
				Assert.True(coinShapesPassed > 0);
				Assert.Equal(coinShapesPassed, values.GetInt(V.CURRENT_COINS));
				Assert.Equal(20, coins.GetCurrency(CurrencyManager.CurrencyType.COIN));

				Autopilot.Die(game);
				var text = game.Run("wait 0.5", "screen");
				Assert.Contains("state: GameContinue", text);
				Assert.Contains("[UIGameContinue]", text);
				Assert.Equal(score, values.GetInt(V.CURRENT_SCORE));

				text = game.Run("wait 6", "screen");
				// The death screenshot, a region round the player.
				var shot = Singleton<PYScreenShotController>.instance.lastScreenshot;
				Assert.NotNull(shot);
				Assert.Equal(896, shot.width);
				Assert.Contains("state: GameOver", text);
				Assert.Contains("LabelScore: " + score, text);
				Assert.Contains("LabelYourBestScore: " + score, text);
				Assert.Contains("LabelCollectedCoin: " + coinShapesPassed, text);
				Assert.Contains("LabelNewBest: NEW BEST!", text);
				Assert.Equal(20 + coinShapesPassed, coins.GetCurrency(CurrencyManager.CurrencyType.COIN));
				Assert.Equal(1, values.GetInt(V.STATS_GAMES));
				Assert.Equal(score, values.GetInt(V.STATS_BEST_SCORE));
				Assert.Equal(score, Singleton<LBProfileManager>.instance.profile.rank["Default"]);
			}
		}
	}
}
