/*
 * Drives the cheat panel, opened and closed by ButtonCheats, and checks each button's effect on
 * GameValueManager, CurrencyManager, the spawner and the screen labels. Toggle buttons are pressed
 * through Press so their cycles can be counted, and their values carry across calls within a test.
 * Reset is checked against the saved profile and PlayerPrefs, both before and after a restart. The
 * last test checks that the parallax, scroller and rotation components run as their prefabs set
 * them up, and that a death leaves a particle burst only while particles are on.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using V = GameValueManager.GameValueType;

namespace Game.Tests
{
	public class CheatPanelTests
	{
		static double Coins
		{
			get { return Singleton<CurrencyManager>.instance.GetCurrency(CurrencyManager.CurrencyType.COIN); }
		}

		[Fact]
		public void TheToggleShowsThePanelAndEachButtonDoesWhatItSays()
		{
			using (var game = new GameSession())
			{
				var values = Singleton<GameValueManager>.instance;
				Assert.DoesNotContain("[UITest]", game.Run("screen"));
				Assert.Contains("[UITest]", game.Run("click ButtonCheats", "screen"));

				var text = game.Run("click ButtonCoin", "click ButtonParticles", "click ButtonMusicToggle", "click ButtonUnlockAll",
					"click ButtonOptimizeShape", "click ButtonToggleSpeed", "click ButtonToggleSpawnSpeed", "click ButtonToggleSpawnStartAngle",
					"click ButtonToggleLanguage", "screen");
				// A new save holds 20 coins and ButtonCoin adds 250, so one click gives 270. The
				// blocked click below leaves 270, and the later click brings it to 520.
				Assert.Equal(270, Coins);
				Assert.False(values.GetBool(V.IS_PARTICLE_ENABLED));
				Assert.Contains("Label: Particles OFF", text);
				Assert.Equal(0f, values.GetValue(V.MUSIC_VOLUME));
				Assert.Contains("Label: Music OFF", text);
				var characters = Singleton<ETCCharacterManager>.instance;
				Assert.Equal(characters.characterList.Count, characters.CharactersUnlocked());
				Assert.Equal(6, values.GetInt(V.CHARACTER_INDEX));
				Assert.Contains("design Character:Select:SLIME", text);
				Assert.Contains("Label: Speed 125", text);
				Assert.Contains("Label: Spawn Speed 125", text);
				Assert.Contains("Label: Spawn Angle 45", text);
				Assert.Equal("hans", Localization.language);
				Assert.Contains("LabelPlay: 开始", text);
				Assert.Contains("LabelPlay: PLAY", game.Run("click ButtonToggleLanguage", "screen"));

				// The touch blocker takes every touch for 3 seconds.
				Assert.Contains("(touch blocked by TouchBlocker)", game.Run("click ButtonTouchBlocker", "click ButtonCoin"));
				Assert.Equal(270, Coins);
				game.Run("wait 3", "click ButtonCoin");
				Assert.Equal(520, Coins);

				text = game.Run("click ButtonCheats", "screen");
				Assert.DoesNotContain("[UITest]", text);
				Assert.DoesNotContain("TOGGLE CHEATS", text);
			}
		}

		/// <summary>
		/// Clicks the button times times in all and returns only the screen after the last click.
		/// The loop makes times-1 clicks, so a times of 1 or less still clicks once.
		/// </summary>
		static string Press(GameSession game, string button, int times)
		{
			for (int i = 1; i < times; i++)
				game.Run("click " + button);
			return game.Run("click " + button, "screen");
		}

		[Fact]
		public void TheSpeedButtonsCycleWithinTheirRanges()
		{
			using (var game = new GameSession())
			{
				var spawner = Singleton<ETCGameController>.instance.planet.spawner;
				game.Run("click ButtonCheats");
				// Values persist between Press calls. Speed steps by 5: six more presses read 150,
				// and the seventh wraps to 120, which the spawner's speed then holds.
				Assert.Contains("Label: Speed 150", Press(game, "ButtonToggleSpeed", 6));
				Assert.Contains("Label: Speed 120", Press(game, "ButtonToggleSpeed", 1));
				Assert.Equal(120f, spawner.speed);
				Assert.Contains("Label: Spawn Speed 150", Press(game, "ButtonToggleSpawnSpeed", 6));
				// Spawn speed also steps by 5 up to 150, but it wraps to 100 rather than 120; one
				// more press gives 105.
				Assert.Contains("Label: Spawn Speed 100", Press(game, "ButtonToggleSpawnSpeed", 1));
				Assert.Contains("Label: Spawn Speed 105", Press(game, "ButtonToggleSpawnSpeed", 1));
				Assert.Equal(105f, spawner.spawnAngleSpeed);
				Assert.Contains("Label: Spawn Angle 45", Press(game, "ButtonToggleSpawnStartAngle", 1));
				// From 45, fifteen presses climb 75 in steps of 5 to reach 120, and the sixteenth
				// wraps back to 45.
				Assert.Contains("Label: Spawn Angle 120", Press(game, "ButtonToggleSpawnStartAngle", 15));
				Assert.Contains("Label: Spawn Angle 45", Press(game, "ButtonToggleSpawnStartAngle", 1));
				Assert.Equal(45f, spawner.startAngle);
			}
		}

		[Fact]
		public void ResetWipesTheSavedDataAndLoadsTheSceneAfresh()
		{
			using (var game = new GameSession())
			{
				SavingTests.ClaimGift(game);
				game.Run("click ButtonCheats", "click ButtonCoin", "pause", "resume");
				Assert.NotNull(SavingTests.Profile());

				// After the reset, the screen shows the first gift again and the cheat panel is
				// gone.
				var text = game.Run("click ButtonReset", "wait 1", "screen");
				Assert.Contains("FirstGift: FIRSTGIFT", text);
				Assert.DoesNotContain("[UITest]", text);
				Assert.Null(SavingTests.Profile());
				Assert.False(PlayerPrefs.HasKey(Singleton<TimeController>.instance.dataKey));
				Assert.Equal(20, Coins);
				Assert.Equal(0, Singleton<GameValueManager>.instance.GetInt(V.GIFT_CLAIMS));

				// Relaunching on the same data folder keeps the wiped state: coins stay at 20 and
				// the gift is FIRSTGIFT again.
				game.Restart();
				Assert.Equal(20, Coins);
				Assert.Equal("FIRSTGIFT", Singleton<ETCGiftManager>.instance.gift.name);
			}
		}

		// The particles cheat decides whether a death bursts; the burst and the backgrounds run the components
		// their prefabs hold (AutoDestructParticle, PYParallax, OffsetScroller, PYTransform2D), the scene its FPSText.
		[Fact]
		public void DeathBurstsFollowTheParticlesCheatAndThePrefabsComponentsRun()
		{
			using (var game = Autopilot.Veteran())
			{
				var controller = Singleton<ETCGameController>.instance;
				var layers = controller.root.GetComponentsInChildren<PYParallax>();
				Assert.NotEmpty(layers);
				foreach (var layer in layers)
				{
					// Each layer must sit under a parent named after its zposition and scaled in x
					// by zposition / 13.33. Its sortingOrder must be -zposition, so a higher
					// zposition draws further back.
					Assert.Equal(layer.zposition.ToString(), layer.transform.parent.name);
					Assert.Equal(layer.zposition / 13.33f, layer.transform.parent.localScale.x, 3);
					Assert.Equal(-layer.zposition, layer.GetComponent<SpriteRenderer>().sortingOrder);
				}
				var stars = controller.root.GetComponentInChildren<OffsetScroller>().GetComponent<MeshRenderer>().sharedMaterial;
				var clouds = controller.planet.root.GetComponentInChildren<PYTransform2D>().transform;
				float offset = stars.GetTextureOffset("_MainTex").x, angle = clouds.localEulerAngles.z;
				// One second of frames must move the star texture's offset and turn the clouds,
				// which shows both components update each frame.
				Assert.Contains("TextFPS:  FPS: 60", game.Run("wait 1", "screen"));
				Assert.NotEqual(offset, stars.GetTextureOffset("_MainTex").x);
				Assert.NotEqual(angle, clouds.localEulerAngles.z);
				// A run spread over a duration turns by its amount once.
				var turn = clouds.GetComponent<PYTransform2D>();
				// The interval is far longer than the one-second wait, so only one turn starts,
				// and it ends within the wait because it lasts half a second. DeltaAngle compares
				// the angles across the 0/360 wrap.
				turn.duration = 0.5f;
				turn.interval = 100f;
				angle = clouds.localEulerAngles.z;
				game.Run("wait 1");
				Assert.Equal(turn.amount.z, Mathf.DeltaAngle(angle, clouds.localEulerAngles.z), 2);

				UnityEngine.Random.InitState(8);
				game.Run("click ButtonStart", "wait 0.5");
				Autopilot.Die(game);
				// Single fails unless the death produced exactly one burst.
				var burst = controller.root.GetComponentsInChildren<AutoDestructParticle>().Single();
				Assert.StartsWith("death_", burst.name);
				// The continue screen slows time; by game over the burst is spent and has turned itself off.
				game.Run("wait 7");
				Assert.False(burst.gameObject.activeSelf);

				// Particles are switched off from the game over screen, so the next run's death
				// must leave no burst.
				game.Run("click ButtonCheats", "click ButtonParticles", "click ButtonCheats", "click UIGameOver/ButtonPlayAgain", "wait 0.5");
				Autopilot.Die(game);
				Assert.Empty(controller.root.GetComponentsInChildren<AutoDestructParticle>());
			}
		}
	}
}
