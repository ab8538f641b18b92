/*
 * Checks the timed gift. Opening it pays coins, counts a claim and disables the button until its
 * timer runs out. The notification prompt follows only the first gift, and never appears below OS
 * version 8. Offline time is fed straight to TimeController to skip the wait. The last test draws
 * gifts many times and compares each gift's share of draws with its weight.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
	public class GiftTests
	{
		static ETCGiftManager Gifts
		{
			get { return Singleton<ETCGiftManager>.instance; }
		}

		static double Coins
		{
			get { return Singleton<CurrencyManager>.instance.GetCurrency(CurrencyManager.CurrencyType.COIN); }
		}

		// Time away from the game, as TimeController hands it on once the server time is known.
		static void Offline(float seconds)
		{
			// Passes TimeController a span of offline seconds, as if the app had been away for
			// that long.
			Singleton<TimeController>.instance.OnClaimOfflineTime(seconds);
		}

		[Fact]
		public void TheGiftOpensGrantsItsCoinsPromptsOnceAndComesBackAfterTheTimer()
		{
			using (var game = new GameSession())
			{
				var screen = game.Run("click ButtonGift", "wait 1", "screen");
				Assert.Contains("[UIGiftOpen]", screen);
				Assert.Contains("LabelTapToOpen: Tap to open!", screen);

				screen = game.Run("click UIGiftOpen/ButtonGift", "wait 4", "screen");
				// A new save holds 20 coins and the first gift adds 50.
				Assert.Equal(20 + 50, Coins);
				Assert.Equal(1, Singleton<GameValueManager>.instance.GetInt(GameValueManager.GameValueType.GIFT_CLAIMS));
				// The notification prompt follows the first gift, with the time to the next one.
				Assert.Contains("[UIGiftNotification]", screen);
				Assert.Contains("LabelTimer: 01m 5", screen);
				game.Run("click ButtonYes");
				Assert.True(Singleton<GameValueManager>.instance.GetBool(GameValueManager.GameValueType.IS_NOTIFICATION_ENABLED));
				Assert.True(NativeToolkit.iOSNotificationsRegistered);

				// The main menu's button is off and its tip counts down GiftTimer's second entry (2 minutes).
				screen = game.Run("wait 1", "screen");
				Assert.Contains("ButtonGift [disabled]", screen);
				Assert.Contains("LabelTimer: 01m 5", screen);

				// The timer read just under two minutes, so 115 seconds away plus the six seconds
				// waited pass it.
				Offline(115f);
				screen = game.Run("wait 6", "screen");
				Assert.Contains("ButtonGift [enabled]", screen);
				Assert.DoesNotContain("LabelTimer", screen);
				var gift = Gifts.gift;
				Assert.NotNull(gift);

				screen = game.Run("click ButtonGift", "wait 1", "click UIGiftOpen/ButtonGift", "wait 4", "screen");
				// The second gift pays its own bonus and brings no prompt, and the next timer
				// reads over four minutes.
				Assert.Equal(70 + gift.bonus.value, Coins);
				Assert.DoesNotContain("UIGiftNotification", screen);
				Assert.Contains("ButtonGift [disabled]", screen);
				Assert.Contains("LabelTimer: 04m 5", screen);
			}
		}

		[Fact]
		public void BelowVersion8TheNotificationPromptIsNeverShown()
		{
			var os = Engine.OperatingSystem;
			// The value is set before the session boots, so the game reads 7.1 as its OS version
			// from the start. The finally block restores it for later tests.
			Engine.OperatingSystem = "Android OS 7.1";
			try
			{
				using (var game = new GameSession())
				{
					Assert.Equal(7.1f, FUSingleton<FUUtilityManager>.instance.GetiOSVersion(), 3);
					// Below version 8, the prompt already counts as shown from the first launch.
					Assert.True(Singleton<GameValueManager>.instance.GetBool(GameValueManager.GameValueType.IS_NOTIFICATION_PROMPTED));
					var screen = game.Run("click ButtonGift", "wait 1", "click UIGiftOpen/ButtonGift", "wait 4", "screen");
					Assert.Equal(70, Coins);
					Assert.DoesNotContain("UIGiftNotification", screen);
				}
			}
			finally
			{
				Engine.OperatingSystem = os;
			}
		}

		[Fact]
		public void GiftsAreDrawnByRarity()
		{
			using (var game = new GameSession())
			{
				// Gift.csv: FIRSTGIFT 0, GIFT_SMALL 60, GIFT_MEDIUM 30, GIFT_LARGE 10; the same weights as
				// fractions draw alike.
				var list = new[] { "FIRSTGIFT", "GIFT_SMALL", "GIFT_MEDIUM", "GIFT_LARGE" }.Select(n => (ETCGiftData)Gifts.GetItem(n)).ToList();
				foreach (float scale in new[] { 1f, 0.01f })
				{
					// The second pass scales the already scaled weights again, so 60 becomes 0.6,
					// and the drawn shares must stay the same.
					list.ForEach(g => g.SetRarity(g.GetRarity() * scale));
					var counts = new Dictionary<string, int>();
					const int draws = 4000;
					for (int i = 0; i < draws; i++)
					{
						var name = DataConstants.GetRandomRarityItem(list).name;
						counts[name] = (counts.TryGetValue(name, out int n) ? n : 0) + 1;
					}
					float sum = list.Sum(g => g.GetRarity());
					Assert.False(counts.ContainsKey("FIRSTGIFT"));
					// Each share must fall within 0.04 of weight over sum; for GIFT_SMALL, 60 /
					// 100 gives 0.56 to 0.64 over 4000 draws. A gift that is never drawn has no
					// count, so its lookup throws.
					foreach (var g in list.Skip(1))
						Assert.InRange(counts[g.name] / (float)draws, g.GetRarity() / sum - 0.04f, g.GetRarity() / sum + 0.04f);
				}
			}
		}
	}
}
