/*
 * Checks which local notifications are scheduled on pause and cleared on resume, read from the
 * lists NativeToolkit records. The gift notification needs the setting on and a claimed gift with
 * a running timer; the two inactive ones need only the setting. The last test calls the date
 * conversion that moves delivery times into allowed hours.
 */
using System;
using System.Linq;
using Xunit;

namespace Game.Tests
{
	public class NotificationTests
	{
		[Fact]
		public void PauseSchedulesTheInactiveAndGiftNotificationsAndResumeClearsThem()
		{
			using (var game = new GameSession())
			{
				SavingTests.ClaimGift(game, "ButtonYes");
				// Seconds to the next gift, rounded up to whole minutes: 90 s gives 2.
				int giftMinutes = (int)Math.Ceiling(Singleton<ETCGiftManager>.instance.GetNextGiftSeconds() / 60f);
				game.Run("pause");
				var scheduled = NativeToolkit.ScheduledNotifications.OrderBy(n => n.id).ToList();
				Assert.Equal(new[] { 1, 2, 3 }, scheduled.Select(n => n.id));
				// In 4 days, 14 days and the gift timer's minutes, each moved no further than to the next 09:00.
				var wanted = new[] { 60 * 24 * 4, 60 * 24 * 14, giftMinutes };
				// The upper bound allows ten hours and a minute, because a time just after 23:00
				// moves to 09:00 the next day, almost ten hours later.
				Assert.All(scheduled, n => Assert.InRange(n.delayInMinutes, wanted[n.id - 1], wanted[n.id - 1] + 10 * 60 + 1));
				var inactive = new[] { "We miss you!", "Come back!" };
				Assert.Contains(scheduled[0].title, inactive);
				Assert.Contains(scheduled[1].title, inactive);
				Assert.Equal("Your gift is ready!", scheduled[2].title);
				Assert.Equal("Open it now to collect your coins.", scheduled[2].message);

				game.Run("resume");
				Assert.Empty(NativeToolkit.ScheduledNotifications);
				// Resume clears one notification for each id scheduled on pause.
				Assert.Equal(3, NativeToolkit.ClearedNotifications.Count);
				// The prompt's yes turned the setting on; Options shows it.
				Assert.Contains("LabelNotification: Notifications: ON", game.Run("click ButtonSettings", "wait 1", "screen"));
			}
		}

		[Fact]
		public void NothingIsScheduledWithNotificationsOffAndNoGiftOneWhileAGiftWaits()
		{
			using (var game = new GameSession())
			{
				game.Run("pause", "resume");
				// With the setting off nothing was scheduled, so resume clears nothing.
				Assert.Empty(NativeToolkit.ClearedNotifications);

				// The first gift waits unopened: only the two inactive notifications.
				game.Run("click ButtonSettings", "wait 1", "click ButtonNotification");
				Assert.Contains("LabelNotification: Notifications: ON", game.Run("screen"));
				game.Run("pause");
				Assert.Equal(new[] { 1, 2 }, NativeToolkit.ScheduledNotifications.Select(n => n.id).OrderBy(i => i));
			}
		}

		[Fact]
		public void NotificationTimesMoveIntoNineToEleven()
		{
			using (new GameSession())
			{
				// Worked cases: 07:30 moves to 09:00 the same day and 23:15 to 09:00 the next day,
				// while 23:00 itself and 14:20 are kept.
				Func<string, DateTime> move = t => FUSingleton<FUUtilityManager>.instance.ConvertToNotificationDate(DateTime.Parse(t));
				Assert.Equal(DateTime.Parse("2026-03-10 09:00"), move("2026-03-10 07:30"));
				Assert.Equal(DateTime.Parse("2026-03-11 09:00"), move("2026-03-10 23:15"));
				Assert.Equal(DateTime.Parse("2026-03-10 23:00"), move("2026-03-10 23:00"));
				Assert.Equal(DateTime.Parse("2026-03-10 14:20"), move("2026-03-10 14:20"));
			}
		}
	}
}
