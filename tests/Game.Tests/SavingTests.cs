using System;
using System.Diagnostics;
using System.Threading;
using SimpleJSON;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class SavingTests
	{
		// The profile as DataController keeps it in PlayerPrefs (null before the first save).
		internal static JSONNode Profile()
		{
			var data = Singleton<DataController>.instance;
			var raw = PlayerPrefs.GetString(data.dataKey);
			return string.IsNullOrEmpty(raw) ? null : JSON.Parse(StringCipher.Decrypt(raw, data.encryptionKey));
		}

		static JSONNode TimeData()
		{
			var time = Singleton<TimeController>.instance;
			return JSON.Parse(StringCipher.Decrypt(PlayerPrefs.GetString(time.dataKey), time.encryptionKey));
		}

		// Opens the waiting gift and answers the reminder prompt that follows the first one.
		internal static void ClaimGift(GameSession game, string answer = "ButtonClose")
		{
			game.Run("wait 1", "click ButtonGift", "wait 2", "click UIGiftOpen/ButtonGift", "wait 6");
			Assert.Null(Singleton<ETCGiftManager>.instance.gift);
			Assert.DoesNotContain("nothing shown", game.Run("click UIGiftNotification/" + answer, "wait 1"));
		}

		// For answers from another thread (the time server): little game time passes while real time does.
		internal static void WaitUntil(GameSession game, Func<bool> condition)
		{
			for (var watch = Stopwatch.StartNew(); !condition() && watch.Elapsed.TotalSeconds < 10; Thread.Sleep(20))
				game.Run("wait 0.05");
			Assert.True(condition());
		}

		[Fact]
		public void ProgressSurvivesAQuitAndARestart()
		{
			using (var game = new GameSession())
			{
				ClaimGift(game);
				game.Run("click ButtonCheats", "click ButtonUnlockAll", "click ButtonOptimizeShape", "click ButtonCheats");
				int timer = Singleton<ETCGiftManager>.instance.GetNextGiftSeconds();
				Assert.InRange(timer, 100, 119);

				game.Restart();
				var values = Singleton<GameValueManager>.instance;
				var gifts = Singleton<ETCGiftManager>.instance;
				Assert.Equal(70, Singleton<CurrencyManager>.instance.GetCurrency(CurrencyManager.CurrencyType.COIN));
				Assert.Equal(6, values.GetInt(GameValueManager.GameValueType.CHARACTER_INDEX));
				Assert.Equal(1, values.GetInt(GameValueManager.GameValueType.GIFT_CLAIMS));
				Assert.Equal(Singleton<ETCCharacterManager>.instance.characterList.Count, Singleton<ETCCharacterManager>.instance.CharactersUnlocked());
				Assert.Null(gifts.gift);
				Assert.InRange(gifts.GetNextGiftSeconds(), timer - 2, timer);
				var achievement = (GameCenterData)Singleton<GameCenterManager>.instance.GetItem("ACH_FIRST_GIFT");
				Assert.True(achievement.requirement.isComplete);
				Assert.True(achievement.isUnlocked);
				Assert.Contains("LabelCoin: 70", game.Run("screen"));
			}
		}

		[Fact]
		public void TheProfileIsWrittenEverySixtySecondsAndOnPause()
		{
			using (var game = new GameSession())
			{
				game.Run("click ButtonCheats", "click ButtonCoin", "wait 55");
				Assert.Null(Profile());
				game.Run("wait 6");
				Assert.Equal(270, Profile()["CurrencyManager"]["COIN"].AsInt);
				// The autosave does not mark the start of offline time; pausing does.
				Assert.False(PlayerPrefs.HasKey(Singleton<TimeController>.instance.dataKey));

				game.Run("click ButtonCoin", "pause");
				Assert.Equal(520, Profile()["CurrencyManager"]["COIN"].AsInt);
				Assert.Equal("True", (string)TimeData()[TimeController.JSON_KEY_OFFLINE_DID_START]);
				var start = DateTime.Parse(TimeData()[TimeController.JSON_KEY_OFFLINE_START_TIME]);
				Assert.InRange((DateTime.UtcNow - start).TotalSeconds, -1, 5);
				game.Run("resume");
			}
		}

		[Fact]
		public void ValuesFromTheTableAreNeitherSavedNorRestored()
		{
			using (var game = new GameSession())
			{
				game.Run("click ButtonToggle", "click ButtonVolume", "pause", "resume");
				var profile = Profile();
				Assert.Equal(0f, profile["GameValueManager"]["MUSIC_VOLUME"].AsFloat);
				Assert.True(profile["GameValueManager"]["LOTTERY_COST"] == null);

				// A table value found in the profile is not read back; the player's own values are.
				profile["GameValueManager"]["LOTTERY_COST"] = "1";
				profile["GameValueManager"]["COIN_START"] = "999";
				var data = Singleton<DataController>.instance;
				PlayerPrefs.SetString(data.dataKey, StringCipher.Encrypt(profile.ToString(), data.encryptionKey));
				game.Restart();
				var values = Singleton<GameValueManager>.instance;
				Assert.Equal(100f, values.GetValue("LOTTERY_COST"));
				Assert.Equal(20f, values.GetValue("COIN_START"));
				Assert.Equal(0f, values.GetValue(GameValueManager.GameValueType.MUSIC_VOLUME));
			}
		}

		// Quits, moves the saved offline start and last day back as if that much time had passed, and starts again.
		static GameSession Away(GameSession game, double seconds, double hoursSinceLastDay)
		{
			game.Run("quit");
			var time = Singleton<TimeController>.instance;
			var node = TimeData();
			node[TimeController.JSON_KEY_OFFLINE_START_TIME] = DateTime.UtcNow.AddSeconds(-seconds).ToString();
			node[TimeController.JSON_KEY_TIME_LAST_DAY] = DateTime.UtcNow.AddHours(-hoursSinceLastDay).ToString();
			PlayerPrefs.SetString(time.dataKey, StringCipher.Encrypt(node.ToString(), time.encryptionKey));
			PlayerPrefs.Save();
			return new GameSession(dataDir: game.DataDir);
		}

		[Fact]
		public void OfflineTimeCountsDownTheGiftTimerAndANewDayResetsIt()
		{
			GameSession.WithServer(port =>
			{
				using (var game = new GameSession())
				{
					WaitUntil(game, () => Singleton<TimeController>.instance.isOnline);
					ClaimGift(game);
					int timer = Singleton<ETCGiftManager>.instance.GetNextGiftSeconds();

					// 90 s away, 23 h after the last new day: the timer counts the time down, no new day.
					using (var back = Away(game, 90, 23))
					{
						WaitUntil(back, () => Singleton<TimeController>.instance.isOnline);
						back.Run("wait 0.5");
						var gifts = Singleton<ETCGiftManager>.instance;
						Assert.Null(gifts.gift);
						Assert.InRange(gifts.GetNextGiftSeconds(), timer - 95, timer - 85);

						// 3 s in the background: resuming claims them too, beyond the game time that passes.
						int before = gifts.GetNextGiftSeconds();
						float start = Time.unscaledTime;
						back.Run("pause");
						Thread.Sleep(3000);
						back.Run("resume");
						WaitUntil(back, () => Singleton<TimeController>.instance.isOnline);
						back.Run("wait 0.1");
						Assert.InRange(before - gifts.GetNextGiftSeconds() - (Time.unscaledTime - start), 1f, 6f);

						// 5 s away, 25 h after: a new day resets the timer and the gift is ready at once.
						using (var nextDay = Away(back, 5, 25))
						{
							WaitUntil(nextDay, () => Singleton<ETCGiftManager>.instance.gift != null);
							var waiting = Singleton<ETCGiftManager>.instance.gift.name;
							Assert.Equal(0, Singleton<ETCGiftManager>.instance.GetNextGiftSeconds());

							// The waiting gift is still there at the next start.
							nextDay.Restart();
							Assert.Equal(waiting, Singleton<ETCGiftManager>.instance.gift.name);
							// Claimed, it starts GiftTimer over: the next gift comes in 2 minutes.
							Singleton<ETCGiftManager>.instance.ClaimGift();
							Assert.Equal(120, Singleton<ETCGiftManager>.instance.GetNextGiftSeconds());
						}
					}
				}
			});
		}
	}
}
