/*
 * Checks the rules beneath the screens, from reading data tables through values, currency,
 * requirements and bonuses to spawning, shape hits and offer chances. Most tests start a
 * GameSession, act on singletons directly and assert on events they subscribed to or on values
 * read back. Tests that change shared settings, Engine.DataPath or CultureInfo.CurrentCulture,
 * restore them in a finally block. Coin traces start from the 20 coins a new session holds.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using V = GameValueManager.GameValueType;
using Coin = CurrencyManager.CurrencyType;
using State = ETCGameController.GameState;

namespace Game.Tests
{
	// The rules the start, a run, the tutorial, continue and game over rest on.
	public class RulesTests
	{
		[Fact]
		public void CsvKeepsQuotedCommasAndFillsShortRowsWithEmptyFields()
		{
			using (var game = new GameSession())
			{
				// Kept so the finally block can restore it after the table is read from the
				// session's data folder.
				string dataPath = Engine.DataPath;
				try
				{
					// A table beside Application.dataPath, with Windows line ends, a quoted comma and a short row.
					Engine.DataPath = game.DataDir;
					// The header row gives the keys; row A holds a quoted field containing a
					// comma, and row B holds only its ID.
					File.WriteAllText(Path.Combine(game.DataDir, "Rules.csv"), "ID,TEXT,VALUE\r\nA,\"one, two\",3\r\nB\r\n");
					var rows = Singleton<CSVController>.instance.ReadCSVFile("Rules");
					Assert.Equal("A", rows[0]["ID"]);
					Assert.Equal("one, two", rows[0]["TEXT"]);
					Assert.Equal("3", rows[0]["VALUE"]);
					Assert.Equal("B", rows[1]["ID"]);
					// Fields missing from a short row read as empty strings, not as missing keys.
					Assert.Equal("", rows[1]["TEXT"]);
					Assert.Equal("", rows[1]["VALUE"]);
				}
				finally
				{
					Engine.DataPath = dataPath;
				}
			}
		}

		[Fact]
		public void TablesAndPricesReadTheSameWhereCommaIsTheDecimalSeparator()
		{
			var culture = CultureInfo.CurrentCulture;
			// German formatting uses a comma as the decimal separator, so culture-dependent
			// parsing would misread values written with a point.
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				using (var game = new GameSession())
				{
					Assert.Equal(0.3f, Singleton<GameValueManager>.instance.GetValue("COIN_CHANCE"));
					Assert.Equal(0.99, FUStoreManager.Instance.allProducts.First(p => p.ProductId == "soomlastoretest_nc_at1_item1").Price);
				}
			}
			finally
			{
				// Restored even when an assertion fails.
				CultureInfo.CurrentCulture = culture;
			}
		}

		[Fact]
		public void AScreenStackShowsAgainOnlyWhatItsTopCovered()
		{
			using (var game = new GameSession())
			{
				var stack = Singleton<PYUIController>.instance;
				var shown = new List<bool>();
				stack.OnLayerUpdate += (layer, isShow) => { if (layer.name == "test") shown.Add(isShow); };
				// Three fresh objects are shown in order on the layer named test, leaving C on
				// top.
				var screens = new[] { "A", "B", "C" }.Select(n => new GameObject(n)).ToArray();
				foreach (var screen in screens)
					stack.Show(screen, "test");
				// Hiding a covered screen leaves the top alone; going to the top keeps the stack.
				stack.Hide(screens[1], "test");
				// After hiding B, A stays hidden below, B is hidden and C remains the visible top.
				Assert.Equal(new[] { false, false, true }, screens.Select(s => s.activeSelf));
				// Goto on the screen already on top leaves it current.
				stack.Goto(screens[2], "test");
				Assert.Equal(screens[2], stack.GetCurrent("test"));
				stack.Clear("test");
				// Clearing the layer ends with a hide event for it.
				Assert.False(shown.Last());
				// A screen loaded from a folder is found again by its path.
				Assert.Same(stack.Preload("UI/UIStats", "test"), stack.Get("UI/UIStats", "test"));
			}
		}

		[Fact]
		public void ValueAndCurrencyChangesRaiseTheirEventsOnlyOnARealChange()
		{
			using (var game = new GameSession())
			{
				var values = Singleton<GameValueManager>.instance;
				var changes = new List<string>();
				values.OnValueChanged += (t, v) => { if (t == V.MUSIC_INDEX) changes.Add("value " + v); };
				values.OnValueChangedDifference += (t, v, d) => { if (t == V.MUSIC_INDEX) changes.Add("difference " + d); };
				// A value's first setting has no difference yet; setting the same value again raises nothing.
				values.SetValue(V.MUSIC_INDEX, 2);
				values.AddValue(V.MUSIC_INDEX, 1.75f);
				values.SetValue(V.MUSIC_INDEX, 3.75f);
				Assert.Equal(new[] { "value 2", "difference 1.75", "value 3.75" }, changes);
				// GetInt drops the fraction, reading 3.75 as 3, and GetBool is true for this
				// non-zero value.
				Assert.Equal(3, values.GetInt(V.MUSIC_INDEX));
				Assert.True(values.GetBool(V.MUSIC_INDEX));

				var coins = Singleton<CurrencyManager>.instance;
				var events = new List<string>();
				coins.OnCurrencyChanged += (t, d) => events.Add("changed " + d);
				coins.OnNotEnoughCurrency += (t, d) => events.Add("short " + d);
				// Trace from the 20 starting coins: +10 gives 30 and one change event, and a gain
				// of 0 raises nothing.
				coins.GainCurrency(Coin.COIN, 10);
				coins.GainCurrency(Coin.COIN, 0);
				// 50 exceeds 30, so the spend fails, leaves the balance, and reports the 20 short.
				Assert.False(coins.SpendCurrency(Coin.COIN, 50));
				Assert.Equal(30, coins.GetCurrency(Coin.COIN));
				Assert.True(coins.SpendCurrency(Coin.COIN, 30));
				Assert.Equal(0, coins.GetCurrency(Coin.COIN));
				// A negative balance is clamped to 0; since the balance is already 0, no event
				// follows.
				coins.SetCurrency(Coin.COIN, -5);
				Assert.Equal(0, coins.GetCurrency(Coin.COIN));
				Assert.Equal(new[] { "changed 10", "short 20", "changed -30" }, events);
				// Coins gained count in the stats; coins spent do not.
				Assert.Equal(10, values.GetInt(V.STATS_TOTAL_COINS));
				// The coin counter scrolls in unscaled time, so it gets there while time stands still.
				Time.timeScale = 0;
				coins.GainCurrency(Coin.COIN, 50);
				Assert.Contains("LabelCoin: 50", game.Run("wait 1", "screen"));
			}
		}

		[Fact]
		public void ARequirementProgressesOnlyWhileEnabledAndCompletesOnce()
		{
			using (var game = new GameSession())
			{
				var values = Singleton<GameValueManager>.instance;
				// ShowRateInMain: REQ_PLAYS 3, one step per game played.
				var req = Singleton<CallbackManager>.instance.GetCallbackRequirement("ShowRateInMain");
				int completions = 0;
				req.OnComplete += r => completions++;
				// While disabled, the next game does not count and progress stays at 0.
				req.isProgressEnabled = false;
				values.AddValue(V.STATS_GAMES, 1);
				Assert.Equal(0, req.progress);
				req.isProgressEnabled = true;
				values.AddValue(V.STATS_GAMES, 1);
				values.AddValue(V.STATS_GAMES, 1);
				Assert.Equal(2, req.progress);
				Assert.False(req.isComplete);
				// These two games would make 4, but progress stops at 3 and OnComplete fires only
				// once.
				values.AddValue(V.STATS_GAMES, 1);
				values.AddValue(V.STATS_GAMES, 1);
				Assert.True(req.isComplete);
				Assert.Equal(3, req.progress);
				Assert.Equal(1, completions);
			}
		}

		[Fact]
		public void ATimedBonusRunsForItsDurationAndAnInstantOneOnEveryActivation()
		{
			using (var game = new GameSession())
			{
				var coins = Singleton<CurrencyManager>.instance;
				// Traced below: an amount of 5 and a duration of 2 seconds.
				var timed = Singleton<BonusManager>.instance.GetBonus(BonusManager.BonusType.BONUS_COIN, 5, 2);
				Assert.True(timed.Activate());
				// 20 + 5 = 25.
				Assert.Equal(25, coins.GetCurrency(Coin.COIN));
				Assert.True(timed.isActive);
				// A second activation while active is refused and pays nothing.
				Assert.False(timed.Activate());
				Assert.Equal(25, coins.GetCurrency(Coin.COIN));
				game.Run("wait 1.5");
				Assert.True(timed.isActive);
				// 2 s minus about 1.5 s leaves about 0.5 s; the range allows for frame timing.
				Assert.InRange(timed.durationRemaining, 0.3f, 0.7f);
				game.Run("wait 1");
				Assert.False(timed.isActive);
				// Running out pays nothing more.
				Assert.Equal(25, coins.GetCurrency(Coin.COIN));
				// Once expired, the bonus can be activated again.
				Assert.True(timed.Activate());

				// Without a duration the bonus pays on each Activate and is never active: two
				// activations add 2 × 3 = 6.
				var instant = Singleton<BonusManager>.instance.GetBonus(BonusManager.BonusType.BONUS_COIN, 3);
				double before = coins.GetCurrency(Coin.COIN);
				Assert.True(instant.Activate());
				Assert.True(instant.Activate());
				Assert.False(instant.isActive);
				Assert.Equal(before + 6, coins.GetCurrency(Coin.COIN));
			}
		}

		[Fact]
		public void TheSpawnerLaysRoundsOutBehindTheStartAngleAndRampsUpOverFiveRounds()
		{
			using (var game = new GameSession())
			{
				// A fixed seed makes the random layout repeat on every run.
				Random.InitState(5);
				var spawner = Singleton<ETCGameController>.instance.planet.spawner;
				var rounds = new List<List<ETCShape>>();
				spawner.OnNewRound += () => rounds.Add(new List<ETCShape>());
				spawner.OnShapeSpawned += shape => rounds.Last().Add(shape);
				// Faster sweeps, the same layout: a round every 0.75 s.
				spawner.speed = spawner.spawnAngleSpeed = 480;
				spawner.Reset();
				spawner.Spawn();
				game.Run("wait 12");
				spawner.StopSpawn();
				Assert.True(rounds.Count >= 15);

				var counts = new List<int>();
				var changes = new List<int>();
				foreach (var round in rounds.Take(15))
				{
					var angles = round.Select(s => s.angle).ToList();
					// Each round holds 6 to 8 shapes, starting at startAngle, each 30 or 45
					// degrees after the last and all below 360.
					Assert.InRange(angles.Count, 6, 8);
					Assert.Equal(spawner.startAngle, angles[0]);
					Assert.True(angles.Last() < 360);
					for (int i = 1; i < angles.Count; i++)
						Assert.Contains(angles[i] - angles[i - 1], new[] { 30f, 45f });
					Assert.All(round, s => Assert.NotEqual(ETCConstants.ShapeType.None, s.type));
					counts.Add(angles.Count);
					// Counts neighbouring shapes of different type, the changes of shape within
					// the round.
					changes.Add(Enumerable.Range(1, round.Count - 1).Count(i => round[i].type != round[i - 1].type));
				}
				// Round 1 (a fifth of the range): three or four gaps and at most two changes of shape.
				Assert.InRange(counts[0], 6, 7);
				Assert.InRange(changes[0], 0, 2);
				// From round 5 on the full range: rows without gaps and many changes of shape.
				Assert.Contains(8, counts.Skip(4));
				Assert.True(changes.Skip(4).Max() > 2);
			}
		}

		[Theory]
		[InlineData(ETCConstants.ShapeType.Square, ETCConstants.ShapeType.Square, false)]
		[InlineData(ETCConstants.ShapeType.Triangle, ETCConstants.ShapeType.Triangle, true)]
		[InlineData(ETCConstants.ShapeType.Square, ETCConstants.ShapeType.Triangle, true)]
		[InlineData(ETCConstants.ShapeType.Triangle, ETCConstants.ShapeType.Square, false)]
		public void AMatchingShapePassesAndCountsItsCoinAMismatchKills(ETCConstants.ShapeType playerType, ETCConstants.ShapeType shapeType, bool isCoin)
		{
			using (var game = Autopilot.Veteran())
			{
				var values = Singleton<GameValueManager>.instance;
				var controller = Singleton<ETCGameController>.instance;
				game.Run("click ButtonStart");
				// Set after the run starts; the shape below then meets a player of this type.
				controller.player.type = playerType;
				// A shape right where the player stands, before the run sets off.
				var shape = Singleton<PYPrefabController>.instance.InstantiatePrefab("Gameplay/ETCShape", controller.root, true).GetComponent<ETCShape>();
				shape.planet = controller.planet;
				shape.index = 1;
				shape.angle = controller.player.angle;
				shape.type = shapeType;
				shape.isCoin = isCoin;
				shape.Reset();
				game.Run("wait 0.1");

				bool match = playerType == shapeType;
				Assert.True(shape.didHit);
				// A match keeps the run going; a mismatch moves it to the continue state.
				Assert.Equal(match ? State.GamePlay : State.GameContinue, controller.state);
				Assert.Equal(match ? 1 : 0, values.GetInt(V.CURRENT_SCORE));
				// The stat follows the shape's type and counts only on a match.
				Assert.Equal(match ? 1 : 0, values.GetInt(shapeType == ETCConstants.ShapeType.Square ? V.STATS_SQUARE : V.STATS_TRIANGLE));
				// A coin counts only when the shape carries one and the types match.
				Assert.Equal(match && isCoin ? 1 : 0, values.GetInt(V.CURRENT_COINS));
			}
		}

		[Fact]
		public void TheOfferChanceRowIsTheFirstWhoseScoreTheRunBeats()
		{
			using (var game = new GameSession())
			{
				var chances = Singleton<ETCOfferChanceManager>.instance;
				// OfferChance.csv: CHANCE_HIGH above 20, CHANCE_LOW above 0, else CHANCE_ZERO (the last row).
				Assert.Equal(0.5f, chances.GetOfferChance(ETCOfferType.Interstitial, State.GameOver, 21));
				Assert.Equal(0f, chances.GetOfferChance(ETCOfferType.Interstitial, State.GameOver, 20));
				Assert.Equal(1f, chances.GetOfferChance(ETCOfferType.Video, State.GameOver, 1));
				// Score 0 is above neither threshold, so the last row, CHANCE_ZERO, gives 0.
				Assert.Equal(0f, chances.GetOfferChance(ETCOfferType.Video, State.GameOver, 0));
				// In GameContinue even a negative score gets a video chance of 1.
				Assert.Equal(1f, chances.GetOfferChance(ETCOfferType.Video, State.GameContinue, -5));
				Assert.Equal(0f, chances.GetOfferChance(ETCOfferType.Video, State.Main, 30));

				var offers = Singleton<ETCOfferManager>.instance;
				var values = Singleton<GameValueManager>.instance;
				values.SetInt(V.CURRENT_SCORE, 0);
				// At score 0 no game-over offer is returned; at 5 the game-over offer is.
				Assert.Null(offers.GetOffer(State.GameOver));
				values.SetInt(V.CURRENT_SCORE, 5);
				Assert.Equal("OFFER_GAMEOVER", offers.GetOffer(State.GameOver).name);
				Assert.Equal(BonusManager.BonusType.BONUS_CONTINUE, offers.GetOffer(State.GameContinue).bonus.type);
			}
		}
	}
}
