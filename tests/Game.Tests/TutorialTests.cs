/*
 * Plays the first run, which is the tutorial. After the first shape, the hold step nearly stops
 * time. Releasing early counts a tutorial death and starts the tutorial again. Holding and then
 * letting go when told completes it, marks it done and carries on as a normal run.
 */
using UnityEngine;
using Xunit;
using V = GameValueManager.GameValueType;

namespace Game.Tests
{
	public class TutorialTests
	{
		[Fact]
		public void TheFirstRunIsTheTutorialItRestartsOnDeathAndHandsOnToANormalRun()
		{
			using (var game = new GameSession())
			{
				var values = Singleton<GameValueManager>.instance;
				// The slash path picks the ButtonPlay under ETCPlanetUI.
				var text = game.Run("click ETCPlanetUI/ButtonPlay", "wait 1.5", "screen");
				Assert.Contains("Start Tutorial", text);
				Assert.Contains("[UITutorial]", text);
				Assert.Contains("LabelInstruction: Match the shapes ahead", text);
				Assert.Contains("LabelFooter2: 2", text);

				// The first shape brings the hold step: time nearly stops until the player holds.
				text = game.Run("wait 4.5", "screen");
				Assert.Contains("execute T_HOLD", text);
				Assert.Contains("LabelHand: HOLD", text);
				Assert.True(Time.timeScale < 0.05f);

				// Letting go before the triangle arrives is a death: the tutorial starts again.
				text = game.Run("press", "release");
				// Run returns the log of its own commands, so this shows that the early release
				// restarted the tutorial.
				Assert.Contains("Start Tutorial", text);
				Assert.Equal(1, values.GetInt(V.TUTORIAL_DEATHS));
				Assert.Equal(ETCGameController.GameState.GamePlay, Autopilot.State);

				Assert.Contains("execute T_HOLD", game.Run("wait 7"));
				// Pressing during the hold step completes it and brings the time scale back to 1.
				Assert.Contains("complete T_HOLD", game.Run("press"));
				Assert.Equal(1f, Time.timeScale);
				text = game.Run("wait 3", "screen");
				Assert.Contains("execute T_LETGO", text);
				Assert.Contains("LabelHand: LET GO", text);
				Assert.True(Time.timeScale < 0.05f);

				text = game.Run("release");
				// Waits at most 30 steps of 0.1 s (3 s), adding up the output, since the
				// completion message may come in any step.
				for (int i = 0; i < 30 && !text.Contains("Complete Tutorial"); i++)
					text += game.Run("wait 0.1");
				Assert.Contains("Complete Tutorial", text);
				Assert.DoesNotContain("[UITutorial]", game.Run("screen"));
				Assert.True(values.GetBool(V.IS_TUTORIAL_COMPLETE));
				Assert.Equal(ETCGameController.GameState.GamePlay, Autopilot.State);
				// The spawner now runs at normal-run speed.
				Assert.Equal(120f, Singleton<ETCGameController>.instance.planet.spawner.speed);
				// Completing the tutorial keeps the death count.
				Assert.Equal(1, values.GetInt(V.TUTORIAL_DEATHS));
			}
		}
	}
}
