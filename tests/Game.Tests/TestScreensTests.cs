/*
 * Drives two test scenes. In the store scene, a purchase is cancelled until the item is marked as
 * paid, then it succeeds and is still owned after a restart. In the game-kit scene, sign-in
 * decides whether achievement and leaderboard submissions get an answer, and the show buttons list
 * what was submitted.
 */
using Soomla.Store;
using Xunit;

namespace Game.Tests
{
	public class TestScreensTests
	{
		[Fact]
		public void TheStoreScreenShowsCoinsStoreEventsAndTheTestItemsOwnership()
		{
			// The string names the scene the session starts in.
			using (var game = new GameSession("StoreTest"))
			{
				var text = game.Run("wait 1", "screen");
				Assert.Contains("TextMoney: 0", text);
				Assert.Contains("TextLog: OnProductInfoRefreshed success:True", text);
				Assert.Contains("TextUnlock: not purchased yet", text);

				// Billing answers unpaid.
				text = game.Run("click ButtonPurchase", "wait 1", "screen");
				// The cancellation is logged with the item id, and ownership does not change.
				Assert.Contains("TextLog: OnPurchaseCancelled soomlastoretest_nc_at1_item1", text);
				Assert.Contains("TextUnlock: not purchased yet", text);
				// Restoring reports success even though nothing has been bought.
				Assert.Contains("TextLog: OnRestorePurchaseFinished   Success:True", game.Run("click ButtonRestore", "wait 1", "screen"));

				// Marks the item as paid, so the same click now finishes the purchase.
				StoreInventory.MarkPaidForTest("soomlastoretest_nc_at1_item1");
				text = game.Run("click ButtonPurchase", "wait 1", "screen");
				Assert.Contains("TextLog: OnPurchaseFinished soomlastoretest_nc_at1_item1", text);
				Assert.Contains("TextUnlock: Purchased", text);

				// The purchase is kept for the next start.
				game.Restart();
				Assert.Contains("TextUnlock: Purchased", game.Run("wait 1", "screen"));
			}
		}

		[Fact]
		public void TheGameKitScreenFollowsSignInThenSubmitsAndShowsBothPanels()
		{
			using (var game = new GameSession("GameKitTest"))
			{
				// The session starts signed out.
				Assert.Contains("TextAuth: IS Authed: NO", game.Run("screen"));
				// Signed out, a submission is dropped without an answer.
				Assert.DoesNotContain("OnAchievementSubmitted", game.Run("click ButtonSubmitAchievement", "wait 0.5"));

				var text = game.Run("click ButtonAuthenticate", "wait 0.5", "screen");
				Assert.Contains("OnAuthenticationFinished: True", text);
				Assert.Contains("TextAuth: IS Authed: YES", text);

				// The output of all four clicks and the wait comes back as one text, so the
				// submission answers must arrive within the 0.5 s wait.
				text = game.Run("click ButtonSubmitAchievement", "click ButtonSubmitLeaderboard", "wait 0.5", "click ButtonShowAchievements", "click ButtonShowLeaderboard");
				Assert.Contains("OnAchievementSubmitted: True", text);
				Assert.Contains("OnLeaderboardSubmitted: True", text);
				Assert.Contains("Google Play Games achievements: prestige 80%", text);
				Assert.Contains("Google Play Games leaderboards: highest_level 1111 (rank 1)", text);
			}
		}
	}
}
