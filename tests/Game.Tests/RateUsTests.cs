/*
 * Follows the rate prompt along its paths: rating from the main button, the ShowRateInMain
 * requirement that brings a filter prompt back after enough games, the feedback branch, and the
 * locked reward character. Two flags are kept apart: IS_RATED, set only by rating, and the utility
 * manager's rated-version mark, which yes to the store, never and sending feedback all set. Once
 * the version is marked, the rate button opens the store directly and the requirement stops
 * counting, also after a restart.
 */
using System.Collections.Generic;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
	public class RateUsTests
	{
		/// <summary>
		/// The store page the rate flow opens; each URL the tests record must equal it.
		/// </summary>
		const string StoreUrl = "http://play.google.com/store/apps/details?id=com.obnorio.ETCLiteAll";

		static GameValueManager Values { get { return Singleton<GameValueManager>.instance; } }

		static Requirement ShowRateInMain { get { return Singleton<CallbackManager>.instance.GetCallbackRequirement("ShowRateInMain"); } }

		/// <summary>
		/// The reward character at index 11, shown on screen as Star.
		/// </summary>
		static ETCCharacterData Star { get { return Singleton<ETCCharacterManager>.instance.GetCharacter(11); } }

		// Games end (the stat the requirement counts), then the player comes back to the main menu.
		static string PlayGamesAndComeHome(GameSession game, int games)
		{
			// The games stat is raised directly instead of playing runs, because the requirement
			// counts that stat.
			for (int i = 0; i < games; i++)
				Values.AddValue(GameValueManager.GameValueType.STATS_GAMES, 1f);
			// Going to character select and back home makes the main menu show again, which is
			// when the prompt can appear.
			return game.Run("click ButtonCharacterSelect", "wait 1", "click ButtonHome", "wait 1", "screen");
		}

		[Fact]
		public void RatingOpensTheStoreAndRewardsCharacter11()
		{
			using (var game = new GameSession())
			{
				var urls = new List<string>();
				Engine.UrlOpened += urls.Add;
				Assert.Contains("[UIRateUs]", game.Run("click ButtonRateUs", "wait 1", "screen"));
				var screen = game.Run("click ButtonYes", "wait 1", "screen");
				// Yes opens the store page exactly once.
				Assert.Equal(new[] { StoreUrl }, urls);
				Assert.True(Values.GetBool(GameValueManager.GameValueType.IS_RATED));
				Assert.True(FUSingleton<FUUtilityManager>.instance.IsCurrentVersionRated());
				Assert.True(Star.isUnlocked);
				Assert.Contains("[UIRateUsReward]", screen);
				Assert.Contains("Star has joined you", screen);

				var log = game.Run("click ButtonShare", "wait 2");
				Assert.Contains("Screenshot:Share:RateReward", log);
				Assert.Contains("I just unlocked Star!", log);
				Assert.Contains("startActivity", log);
				screen = game.Run("click ButtonPlay", "wait 1", "screen");
				// Play selects the reward character by its index, 11.
				Assert.Equal(11, Values.GetInt(GameValueManager.GameValueType.CHARACTER_INDEX));
				Assert.Contains("state: Main", screen);
				Assert.Contains("[UIMain]", screen);

				// Rated: the rate button goes straight to the store, also after a restart.
				game.Restart();
				screen = game.Run("click ButtonRateUs", "wait 1", "screen");
				Assert.DoesNotContain("[UIRateUs]", screen);
				// After the restart the button opens the store with no prompt, so the list holds
				// two entries.
				Assert.Equal(new[] { StoreUrl, StoreUrl }, urls);
				Engine.UrlOpened -= urls.Add;
			}
		}

		[Fact]
		public void ShowRateInMainBringsThePromptBackUntilAnswered()
		{
			using (var game = new GameSession())
			{
				// Two games are one short of the three the requirement needs; the next call adds
				// the third.
				Assert.DoesNotContain("[UIRateUsFilter]", PlayGamesAndComeHome(game, 2));
				Assert.False(ShowRateInMain.isComplete);
				var screen = PlayGamesAndComeHome(game, 1);
				Assert.True(ShowRateInMain.isComplete);
				Assert.Contains("[UIRateUsFilter]", screen);

				// Yes, then "later": the requirement starts over and nothing is rated.
				Assert.Contains("[UIRateUs]", game.Run("click ButtonYes", "wait 1", "screen"));
				// Later resets progress to 0 and leaves the version unmarked, so three more games
				// are needed.
				game.Run("click ButtonNo", "wait 1");
				Assert.False(ShowRateInMain.isComplete);
				Assert.Equal(0f, ShowRateInMain.progress);
				Assert.False(FUSingleton<FUUtilityManager>.instance.IsCurrentVersionRated());
				// Two games after the reset are not enough; the third game brings the filter back.
				Assert.DoesNotContain("[UIRateUsFilter]", PlayGamesAndComeHome(game, 2));

				// No: feedback, whose "sure" writes to support; the version counts as rated from then on.
				Assert.Contains("[UIRateUsFilter]", PlayGamesAndComeHome(game, 1));
				Assert.Contains("[UIRateUsFeedback]", game.Run("click ButtonNo", "wait 1", "screen"));
				// Sure sends the feedback mail, which marks the version rated while IS_RATED stays
				// false.
				game.Run("click ButtonSure", "wait 1");
				Assert.Equal("support@gamestudio.example", Assert.Single(NativeToolkit.SentEmails).to);
				Assert.True(FUSingleton<FUUtilityManager>.instance.IsCurrentVersionRated());
				Assert.False(Values.GetBool(GameValueManager.GameValueType.IS_RATED));
				// With the version marked, three more games bring no prompt.
				Assert.DoesNotContain("[UIRateUsFilter]", PlayGamesAndComeHome(game, 3));
			}
		}

		[Fact]
		public void LockedRateCharacterOpensThePromptAndNeverIsRemembered()
		{
			using (var game = new GameSession())
			{
				// A long leftward drag scrolls the character list to Star.
				var screen = game.Run("click ButtonCharacterSelect", "wait 1", "drag ScrollViewCharacter -1600 0", "wait 1", "screen");
				Assert.Contains("LabelName: Star", screen);
				Assert.Contains("[UIRateUs]", game.Run("click ButtonSelect", "wait 1", "screen"));
				// Never marks the version rated without unlocking Star or setting IS_RATED.
				game.Run("click ButtonNever", "wait 1");
				Assert.True(FUSingleton<FUUtilityManager>.instance.IsCurrentVersionRated());
				Assert.False(Values.GetBool(GameValueManager.GameValueType.IS_RATED));
				Assert.False(Star.isUnlocked);

				// The rated version is remembered: the requirement no longer counts and the button goes to the store.
				game.Restart();
				// Because the version is marked, requirement progress is off after the restart, so
				// games played no longer count.
				Assert.False(ShowRateInMain.isProgressEnabled);
				Assert.DoesNotContain("[UIRateUsFilter]", PlayGamesAndComeHome(game, 3));
				Assert.False(ShowRateInMain.isComplete);
				var urls = new List<string>();
				Engine.UrlOpened += urls.Add;
				Assert.DoesNotContain("[UIRateUs]", game.Run("click ButtonRateUs", "wait 1", "screen"));
				Assert.Equal(new[] { StoreUrl }, urls);
				Engine.UrlOpened -= urls.Add;
			}
		}
	}
}
