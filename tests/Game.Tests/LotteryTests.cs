/*
 * Drives the claw-machine lottery through the session's scripted clicks, drags and waits, then
 * checks coins, the reveal screen and saved values. Each test starts its own GameSession, so coin
 * counts begin from the first-start balance and step down by the draw cost shown on screen. The
 * helper properties query the singletons on every read, so each read after a game.Run sees the
 * state those commands left. The third test relocks each revealed character, so the unlocked count
 * stays below the no-duplicate threshold for all six draws.
 */
using System.Linq;
using GameAnalyticsSDK;
using Xunit;

namespace Game.Tests
{
	public class LotteryTests
	{
		static double Coins
		{
			get { return Singleton<CurrencyManager>.instance.GetCurrency(CurrencyManager.CurrencyType.COIN); }
		}

		/// <summary>
		/// Filters the character list on every read; the third test indexes into this array, so its
		/// order follows characterList.
		/// </summary>
		static ETCCharacterData[] LotteryCharacters
		{
			get { return Singleton<ETCCharacterManager>.instance.characterList.Where(c => c.isLotteryItem).ToArray(); }
		}

		[Fact]
		public void TheClawMachineSpendsTheCostAndRevealsAnUnlockedCharacter()
		{
			using (var game = new GameSession())
			{
				var screen = game.Run("click ButtonCharacterSelect", "wait 1", "screen");
				// The first-start coins cannot cover a draw, so the lottery button starts
				// disabled.
				Assert.Contains("ButtonLottery [disabled]", screen);
				game.Run("click ButtonCheats", "click ButtonCoin", "click ButtonCheats");
				// The cheats panel is opened, the coin cheat applied and the panel closed; the
				// balance is the starting coins plus what the cheat grants.
				Assert.Equal(270, Coins);
				screen = game.Run("wait 1", "click ButtonLottery", "wait 1", "screen");
				Assert.Contains("[UILottery]", screen);
				Assert.Contains("LabelDrawCoin: 100", screen);

				game.Run("click ButtonDraw", "wait 1");
				// Trace: 270 minus the 100 shown on LabelDrawCoin leaves 170.
				Assert.Equal(170, Coins);
				// The draw button is gone while the machine runs; the reveal appears only after
				// the longer wait below.
				Assert.DoesNotContain("ButtonDraw", game.Run("screen"));
				screen = game.Run("wait 4", "screen");
				var reveal = Singleton<ETCUIController>.instance.Get<UILotteryReveal>();
				Assert.Contains("[UILotteryReveal]", screen);
				Assert.Contains("LabelName: " + Localization.Get(reveal.character.title), screen);
				Assert.True(reveal.character.isLotteryItem);
				Assert.True(reveal.character.isUnlocked);
				Assert.True(reveal.didUnlock);
				// 170 still covers another draw, so the lottery button is enabled again.
				Assert.Contains("ButtonLottery [enabled]", screen);

				var shared = game.Run("click ButtonShare", "wait 3");
				Assert.Contains("design Screenshot:Share:LotteryReveal", GA_Wrapper.Events);
				// The share text in the log names the revealed character by its localized title.
				Assert.Contains("I just unlocked " + Localization.Get(reveal.character.title), shared);

				// The lever pulled by a drag draws too; the second draw leaves too few coins for a third.
				screen = game.Run("click ButtonLottery", "wait 1", "drag SpriteHandle_1 0 -100", "wait 5", "screen");
				// 170 minus 100 leaves 70, below the cost, so the button turns disabled and
				// LOTTERY_PLAYS counts two draws.
				Assert.Equal(70, Coins);
				Assert.Contains("ButtonLottery [disabled]", screen);
				Assert.Equal(2, Singleton<GameValueManager>.instance.GetInt(GameValueManager.GameValueType.LOTTERY_PLAYS));
				game.Run("click ButtonPlay", "wait 1");
				// Play puts the revealed character into use by storing its index as
				// CHARACTER_INDEX.
				Assert.Equal(reveal.character.index, Singleton<GameValueManager>.instance.GetInt(GameValueManager.GameValueType.CHARACTER_INDEX));
			}
		}

		[Fact]
		public void TooFewCoinsDrawNothingAndTheTipCountsWhatIsMissing()
		{
			using (var game = new GameSession())
			{
				// 20 coins at first start, 100 needed.
				Assert.Contains("LabelLotteryCoin: 80", game.Run("wait 2", "screen"));
				// Shown directly, because the lottery button is disabled at this balance.
				Singleton<ETCUIController>.instance.Show<UILottery>();
				// Both the button and a click on the lever are tried; neither spends coins, counts
				// a play or opens the reveal.
				var screen = game.Run("wait 1", "click ButtonDraw", "click SpriteHandle_1", "wait 5", "screen");
				Assert.Equal(20, Coins);
				Assert.Equal(0, Singleton<GameValueManager>.instance.GetInt(GameValueManager.GameValueType.LOTTERY_PLAYS));
				Assert.DoesNotContain("UILotteryReveal", screen);
				Assert.Contains("ButtonDraw [enabled]", screen);

				Singleton<CurrencyManager>.instance.GainCurrency(CurrencyManager.CurrencyType.COIN, 60, null);
				// Trace: 20 + 60 = 80 coins, and 100 - 80 = 20 still to go.
				Assert.Equal(20, Singleton<ETCGameController>.instance.GetCoinsToGoForLottery());
				Singleton<CurrencyManager>.instance.GainCurrency(CurrencyManager.CurrencyType.COIN, 30, null);
				// 20 + 60 + 30 = 110 coins; the count stops at 0 instead of going to -10.
				Assert.Equal(0, Singleton<ETCGameController>.instance.GetCoinsToGoForLottery());
				game.Run("click ButtonDraw", "wait 5");
				// 110 - 100 leaves 10 after the draw.
				Assert.Equal(10, Coins);
			}
		}

		[Fact]
		public void BelowTheNoDuplicateCountOnlyLockedCharactersAreDrawn()
		{
			using (var game = new GameSession())
			{
				int noDuplicate = (int)Singleton<GameValueManager>.instance.GetValue("LOTTERY_NO_DUPLICATE_COUNT");
				var lottery = LotteryCharacters;
				// Glob and all lottery characters but two: one below the count.
				for (int i = 0; i < noDuplicate - 2; i++)
					lottery[i].Unlock();
				// The one non-lottery character already unlocked brings the total to noDuplicate -
				// 1.
				Assert.Equal(noDuplicate - 1, Singleton<ETCCharacterManager>.instance.CharactersUnlocked());
				var locked = lottery.Skip(noDuplicate - 2).ToList();
				var machine = Singleton<ETCUIController>.instance.Get<UILottery>().GetComponentInChildren<ETCClawMachine>(true);
				// Coin trace for the whole test: 20 at start + 700 = 720; six draws cost 600, and
				// the final draw another 100, leaving the 20 checked at the end.
				Singleton<CurrencyManager>.instance.GainCurrency(CurrencyManager.CurrencyType.COIN, 700, null);
				Singleton<ETCUIController>.instance.Show<UILottery>();
				game.Run("wait 1");
				for (int draw = 0; draw < 6; draw++)
				{
					game.Run("click ButtonDraw", "wait 5");
					var reveal = Singleton<ETCUIController>.instance.Get<UILotteryReveal>();
					Assert.Contains(reveal.character, locked);
					Assert.True(reveal.didUnlock);
					// Locked again for the next draw.
					reveal.character.isUnlocked = false;
					game.Run("click ButtonLottery", "wait 1");
				}

				// At the count, duplicates may come: with every lottery character unlocked the draw reveals one again.
				foreach (var c in lottery)
					c.Unlock();
				var screen = game.Run("click ButtonDraw", "wait 5", "screen");
				Assert.Contains("[UILotteryReveal]", screen);
				// The screen text is passed as the assertion message, so a failure shows what was
				// on screen.
				Assert.False(Singleton<ETCUIController>.instance.Get<UILotteryReveal>().didUnlock, screen);
				Assert.False(machine.isRunning);
				Assert.Equal(20, Coins);
			}
		}
	}
}
