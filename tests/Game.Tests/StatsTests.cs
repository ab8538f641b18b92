/*
 * Sets stats values directly, opens the stats screen and checks three things: one titled row for
 * each value type whose name contains STAT, time played shown as hours and minutes, and rows that
 * update while the screen stays open.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
	public class StatsTests
	{
		[Fact]
		public void StatsScreenShowsOneRowPerStatsValueAndTimeAsTime()
		{
			using (var game = new GameSession())
			{
				var values = Singleton<GameValueManager>.instance;
				values.SetInt(GameValueManager.GameValueType.STATS_GAMES, 12);
				values.SetInt(GameValueManager.GameValueType.STATS_BEST_SCORE, 40);
				values.SetInt(GameValueManager.GameValueType.STATS_TIME, 3725);
				var screen = game.Run("click ButtonStats", "wait 1", "screen");

				Assert.Contains("[UIStats]", screen);
				// The expected row count comes from the enum, so any new STAT value type must get
				// its own row.
				int rows = Enum.GetNames(typeof(GameValueManager.GameValueType)).Count(n => n.Contains("STAT"));
				Assert.Equal(rows, Regex.Matches(screen, "LabelTitle: ").Count);
				Assert.Contains("LabelTitle: Best score\n  LabelValue: 40", screen);
				Assert.Contains("LabelTitle: Games played\n  LabelValue: 12", screen);
				// 3725 s is 1 h 2 m 5 s. At an hour or more the seconds are not shown.
				Assert.Contains("LabelTitle: Time played\n  LabelValue: 01h 02m", screen);

				// Rows follow their values while shown; under an hour the time shows minutes and seconds.
				values.AddValue(GameValueManager.GameValueType.STATS_GAMES, 1f);
				values.SetInt(GameValueManager.GameValueType.STATS_TIME, 65);
				screen = game.Run("wait 1", "screen");
				Assert.Contains("LabelTitle: Games played\n  LabelValue: 13", screen);
				// The time was set to 65 and shows 66 or 67, because it keeps counting during the
				// one-second wait.
				Assert.Matches("LabelTitle: Time played\n  LabelValue: 01m 0[67]s", screen);
			}
		}
	}
}
