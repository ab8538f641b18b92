/*
 * Brings a veteran session to game over at a set score, then checks the result screen. The ad
 * bonus pays twice the run's coins and gives way to the gift button. Sharing saves the death
 * screenshot and hands it on. Each navigation button opens the screen it names.
 */
using System.IO;
using UnityEngine;
using Xunit;
using V = GameValueManager.GameValueType;

namespace Game.Tests
{
	public class GameOverTests
	{
		/// <summary>
		/// Seeds the random generator, plays to the given score and dies. Six seconds let the
		/// continue offer lapse, and GameOver is asserted before the screen text is returned.
		/// </summary>
		static string ToGameOver(GameSession game, int score)
		{
			Random.InitState(8);
			game.Run("click ButtonStart", "wait 0.5");
			Autopilot.PlayTo(game, score);
			Autopilot.Die(game);
			var text = game.Run("wait 6", "screen");
			Assert.Contains("state: GameOver", text);
			return text;
		}

		[Fact]
		public void TheCoinBonusByAdPaysTwiceTheRunsCoinsThenShareAndTheGiftWork()
		{
			using (var game = Autopilot.Veteran())
			{
				var coins = Singleton<CurrencyManager>.instance;
				var text = ToGameOver(game, 8);
				int runCoins = Singleton<GameValueManager>.instance.GetInt(V.CURRENT_COINS);
				Assert.True(runCoins > 0);
				Assert.Contains("ButtonPlayAds [enabled]", text);
				Assert.Contains("LabelAdCoin: 2", text);
				Assert.DoesNotContain("ButtonGift", text);
				double before = coins.GetCurrency(CurrencyManager.CurrencyType.COIN);

				text = game.Run("click ButtonPlayAds", "wait 5.5", "screen");
				Assert.Contains("video watched", text);
				// The bonus is twice CURRENT_COINS, so a run that collected 3 coins raises the
				// balance by 6.
				Assert.Equal(before + 2 * runCoins, coins.GetCurrency(CurrencyManager.CurrencyType.COIN));
				// The offer is used up; the first gift still waits, so its button takes the slider.
				Assert.DoesNotContain("ButtonPlayAds", text);
				Assert.Contains("ButtonGift [enabled]", text);

				// Share: the death screenshot is saved and handed to the share sheet as its stream.
				var shot = Singleton<PYScreenShotController>.instance.lastScreenshot;
				string path = Path.Combine(game.DataDir, "screenshot.png");
				text = game.Run("click UIGameOver/ButtonShare", "wait 2");
				Assert.Contains("ShareImageByActivities img path:" + path, text);
				Assert.Contains("EXTRA_STREAM, android.net.Uri.fromFile(java.io.File(" + path + "))", text);
				Assert.Contains("startActivity", text);
				// The 2×2 size is only a starting size: LoadImage resizes the texture to the PNG's
				// dimensions, which must match the screenshot taken at death.
				var saved = new Texture2D(2, 2);
				saved.LoadImage(File.ReadAllBytes(path));
				Assert.Equal(shot.width, saved.width);
				Assert.Equal(shot.height, saved.height);

				Assert.Contains("[UIGiftOpen]", game.Run("click UIGameOver/ButtonGift", "screen"));
			}
		}

		[Theory]
		[InlineData("ButtonPlayAgain", "state: GamePlay | score: 0")]
		[InlineData("ButtonRestart", "state: GamePlay | score: 0")]
		[InlineData("ButtonHome", "state: Main")]
		[InlineData("ButtonLeaderboard", "[UILeaderboard]")]
		[InlineData("ButtonCharacterSelect", "state: CharacterSelect")]
		public void EachGameOverButtonLeadsOn(string button, string shown)
		{
			using (var game = Autopilot.Veteran())
			{
				// Each case starts a session of its own, so no button's effect reaches another
				// case.
				ToGameOver(game, 1);
				Assert.Contains(shown, game.Run("click UIGameOver/" + button, "wait 0.2", "screen"));
			}
		}
	}
}
