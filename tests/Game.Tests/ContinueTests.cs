/*
 * Checks the continue offer shown on death. Watching its ad to the end resumes the run after a
 * countdown with the score kept, for up to two continues a run. An ad closed early ends the run,
 * and the next run gets its continues back.
 */
using UnityEngine;
using Xunit;
using V = GameValueManager.GameValueType;

namespace Game.Tests
{
	public class ContinueTests
	{
		[Fact]
		public void AWatchedAdResumesTheRunAfterACountdownUpToTheContinueLimit()
		{
			using (var game = Autopilot.Veteran())
			{
				var values = Singleton<GameValueManager>.instance;
				game.Run("click ButtonStart", "wait 0.5");
				Autopilot.PlayTo(game, 2);
				// Two passes use both continues the run allows; in each one the player dies,
				// watches the ad and then scores two more points.
				for (int continues = 0; continues < 2; continues++)
				{
					Autopilot.Die(game);
					var text = game.Run("wait 0.2", "screen");
					Assert.Contains("[UIGameContinue]", text);
					Assert.Contains("ButtonContinue [enabled]", text);
					// The one-second dismiss countdown is stretched to OFFER_DISMISS_TIME_CONTINUE seconds.
					Assert.Equal(0.2f, Time.timeScale, 3);
					int score = values.GetInt(V.CURRENT_SCORE);

					// Five and a half seconds cover the ad. The resume countdown then shows 3,
					// while the state is already GamePlay.
					text = game.Run("click ButtonContinue", "wait 5.5", "screen");
					Assert.Contains("video watched", text);
					Assert.Contains("[UICountdown]", text);
					Assert.Contains("LabelFooter2: 3", text);
					Assert.Contains("state: GamePlay", text);
					// A further 3.5 seconds let the countdown finish, after which the score must
					// be unchanged.
					text = game.Run("wait 3.5", "screen");
					Assert.DoesNotContain("[UICountdown]", text);
					Assert.Equal(score, values.GetInt(V.CURRENT_SCORE));

					// The run goes on from that score.
					Autopilot.PlayTo(game, score + 2);
					Assert.Equal(score + 2, values.GetInt(V.CURRENT_SCORE));
				}

				// OFFER_LIMIT_GAMECONTINUE (2) continues used: no offer, game over after a second.
				Autopilot.Die(game);
				var last = game.Run("wait 0.2", "screen");
				Assert.Contains("[UIGameContinue]", last);
				Assert.DoesNotContain("ButtonContinue", last);
				Assert.Contains("state: GameOver", game.Run("wait 1.5", "screen"));
			}
		}

		[Fact]
		public void AnAdNotWatchedToTheEndEndsTheRunAndTheNextRunHasEveryContinue()
		{
			using (var game = Autopilot.Veteran())
			{
				game.Run("click ButtonStart", "wait 0.5");
				Autopilot.Die(game);
				// Nine seconds cover the first ad and its countdown, so this run has used one
				// continue.
				game.Run("wait 0.2", "click ButtonContinue", "wait 9");
				Autopilot.Die(game);
				game.Run("wait 0.2", "click ButtonContinue");
				Assert.Equal(ETCGameController.GameState.GameContinue, Autopilot.State);
				// The ad network reports the video closed early.
				AdColony.OnV4VCResult(false, FUAdColonyManager.Instance.FUAdColonyZoneId, 0);
				var text = game.Run("wait 6", "screen");
				Assert.Contains("state: GameOver", text);
				Assert.DoesNotContain("[UICountdown]", text);

				// The next run starts with the full OFFER_LIMIT_GAMECONTINUE allowance again.
				game.Run("click ButtonPlayAgain", "wait 0.5");
				Autopilot.Die(game);
				game.Run("wait 0.2", "click ButtonContinue", "wait 9");
				Autopilot.Die(game);
				// The offer still stands after one continue in this run, so the earlier run's
				// continues were not carried over.
				Assert.Contains("ButtonContinue [enabled]", game.Run("wait 0.2", "screen"));
			}
		}
	}
}
