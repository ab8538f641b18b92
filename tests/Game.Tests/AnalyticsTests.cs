/*
 * Plays scripted sessions through GameSession and checks the design events recorded in
 * GA_Wrapper.Events, each a string "design <name>" with an optional value. The first test covers a
 * tutorial, then a run with one continue, a game over, and the result screen's ad and share. The
 * second walks the menus against a local leaderboard server. A fixed seed makes the run repeat the
 * same way each time.
 */
using GameAnalyticsSDK;
using Xunit;
using V = GameValueManager.GameValueType;

namespace Game.Tests
{
	public class AnalyticsTests
	{
		[Fact]
		public void ARunReportsTheTutorialTheScoreTheGameTheAdsAndTheShare()
		{
			using (var game = new GameSession())
			{
				// Letting go too early in the tutorial is a tutorial death.
				game.Run("click ButtonStart", "wait 6", "press", "release");
				Assert.Contains("design Tutorial:Play 1", GA_Wrapper.Events);
			}
			using (var game = Autopilot.Veteran())
			{
				// Seeding Unity's random generator makes the spawns, and so PlayTo and Die, play
				// out identically on every run.
				UnityEngine.Random.InitState(8);
				game.Run("click ButtonStart", "wait 0.5");
				Autopilot.PlayTo(game, 3);
				Autopilot.Die(game);
				game.Run("wait 1", "click ButtonContinue", "wait 6");
				Assert.Contains("design Ad:Offer:Continues", GA_Wrapper.Events);
				Autopilot.PlayTo(game, 5);
				Autopilot.Die(game);
				// The second death's continue offer is left unanswered, and seven seconds let it
				// lapse into GameOver.
				game.Run("wait 7");
				Assert.Equal(ETCGameController.GameState.GameOver, Autopilot.State);
				int score = Singleton<GameValueManager>.instance.GetInt(V.CURRENT_SCORE);
				Assert.True(score >= 5);
				// The score event carries the final score, so a run that ends on 5 must log
				// "design Game:Score 5".
				Assert.Contains("design Game:Score " + score, GA_Wrapper.Events);
				Assert.Contains("design Game:Play 1", GA_Wrapper.Events);

				game.Run("click UIGameOver/ButtonPlayAds", "wait 6", "click UIGameOver/ButtonShare", "wait 1");
				Assert.Contains("design Ad:Offer:ResultScreen", GA_Wrapper.Events);
				Assert.Contains("design Screenshot:Share:DeathScreen", GA_Wrapper.Events);
			}
		}

		[Fact]
		public void MenuActionsReportGiftsMusicLotteryCharactersLeaderboardAndFacebook()
		{
			// The gift, leaderboard and Facebook calls go to a LeaderboardServer on a free local
			// port that exists only for this test.
			GameSession.WithServer(port =>
			{
				using (var game = new GameSession())
				{
					SavingTests.ClaimGift(game);
					game.Run("click ButtonToggle", "click ButtonVolume");
					Assert.Contains("design Gift:Claim 1", GA_Wrapper.Events);
					Assert.Contains("design Settings:Music:Off", GA_Wrapper.Events);

					game.Run("click ButtonCheats", "click ButtonCoin", "click ButtonCheats");
					game.Run("click ButtonCharacterSelect", "wait 2", "click ButtonLottery", "wait 1", "click ButtonDraw", "wait 8");
					// The drawn character is read back from the reveal screen, because the select
					// event names whichever character was won.
					var won = Singleton<ETCUIController>.instance.Get<UILotteryReveal>().character;
					game.Run("click UILotteryReveal/ButtonShare", "wait 3", "click UILotteryReveal/ButtonPlay", "wait 2");
					Assert.Contains("design Lottery:Play 1", GA_Wrapper.Events);
					Assert.Contains("design Character:Unlock 2", GA_Wrapper.Events);
					Assert.Contains("design Screenshot:Share:LotteryReveal", GA_Wrapper.Events);
					Assert.Contains("design Character:Select:" + won.name, GA_Wrapper.Events);

					game.Run("click ButtonLeaderboard", "wait 1", "click UILeaderboard/ButtonLeaderboard", "click ButtonFriendLogin", "wait 3", "click ButtonFriendInvite", "wait 1");
					Assert.Contains("design Leaderboard:Enter", GA_Wrapper.Events);
					Assert.Contains("design Facebook:Connect", GA_Wrapper.Events);
					Assert.Contains("design Facebook:Invite", GA_Wrapper.Events);
				}
			});
		}
	}
}
