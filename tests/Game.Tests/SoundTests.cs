/*
 * Checks the game's audio in a running session. Music gets the one audio source kept under a
 * player name, Playing lists which music tracks and the game-over sound can be heard, and WaitFor
 * steps game time until the controller reaches a given state. The volume test mutes through the
 * volume button and checks that the stored values, the audio controller, the menu track and the
 * button all follow, and that the setting survives a restart. The music test walks a run from the
 * menu to game over and back.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class SoundTests
	{
		static AudioSource Music(string name)
		{
			// Single fails the test if the name has no source or more than one, so a wrong source
			// is never read.
			return Singleton<PYAudioController>.instance.players[name].Single().source;
		}

		static string[] Playing()
		{
			// Only music_ keys and sfx_game_over are compared. A track counts only while a source
			// plays above zero volume, so a track faded to silence drops out.
			return Singleton<PYAudioController>.instance.players.Where(p => p.Key.StartsWith("music_") || p.Key == "sfx_game_over")
				.Where(p => p.Value.Any(a => a.source.isPlaying && a.source.volume > 0f)).Select(p => p.Key).ToArray();
		}

		static void WaitFor(GameSession game, ETCGameController.GameState state)
		{
			// Up to 400 steps of 0.1 s, which is 40 s of game time, before the assert fails.
			for (int i = 0; i < 400 && Singleton<ETCGameController>.instance.state != state; i++)
				game.Run("wait 0.1");
			Assert.Equal(state, Singleton<ETCGameController>.instance.state);
			game.Run("wait 0.5");
		}

		[Fact]
		public void VolumeButtonMutesMusicAndEffectsTogether()
		{
			using (var game = new GameSession())
			{
				var values = Singleton<GameValueManager>.instance;
				var audio = Singleton<GameAudioController>.instance;
				// The true argument also searches inactive children, so the button is found
				// whether or not it is active yet.
				var volume = Singleton<ETCUIController>.instance.Get<UIMain>().GetComponentsInChildren<UIButton>(true).Single(b => b.name == "ButtonVolume");
				game.Run("click ButtonToggle", "wait 1");
				Assert.Equal(1f, Music("music_menu").volume);
				Assert.Equal("btn_volume_on", volume.normalSprite);

				game.Run("click ButtonVolume", "wait 1");
				Assert.Equal(0f, values.GetValue(GameValueManager.GameValueType.MUSIC_VOLUME));
				Assert.Equal(0f, values.GetValue(GameValueManager.GameValueType.SOUND_VOLUME));
				Assert.Equal(0f, audio.musicVolume);
				Assert.Equal(0f, audio.soundEffectVolume);
				Assert.Equal(0f, Music("music_menu").volume);
				Assert.Equal("btn_volume_off", volume.normalSprite);
				Assert.Equal(0f, volume.GetComponent<UIPlaySound>().volume);

				// The stored zero music volume is read back after the restart. Pressing the button
				// again brings both volumes back to 1.
				game.Restart();
				Assert.Equal(0f, Singleton<GameAudioController>.instance.musicVolume);
				game.Run("click ButtonToggle", "click ButtonVolume", "wait 1");
				Assert.Equal(1f, Singleton<GameAudioController>.instance.soundEffectVolume);
				Assert.Equal(1f, Music("music_menu").volume);
			}
		}

		[Fact]
		public void EachStatePlaysItsOwnMusic()
		{
			using (var game = new GameSession())
			{
				game.Run("wait 1");
				Assert.Equal(new[] { "music_menu" }, Playing());
				// With the tutorial marked complete, ButtonStart begins a normal run.
				Singleton<GameValueManager>.instance.SetBool(GameValueManager.GameValueType.IS_TUTORIAL_COMPLETE, true);
				game.Run("click ButtonStart");
				// Single fails if no gameplay track plays, or if two do.
				string track = Playing().Single(t => t.StartsWith("music_gameplay_"));
				var run = Music(track);
				// A track not played before fades in from silence over 0.3 s.
				Assert.InRange(run.volume, 0.01f, 0.9f);
				game.Run("wait 1");
				Assert.Equal(new[] { track }, Playing());
				// The continue screen starts no music and fades the run's out over 0.3 s of game time:
				// 1.5 s, as it runs at a fifth of normal speed.
				WaitFor(game, ETCGameController.GameState.GameContinue);
				float volume = run.volume;
				game.Run("wait 0.5");
				Assert.True(run.volume < volume);
				Assert.Equal(new[] { track }, Playing());
				// WaitFor already waited 0.5 s, then 0.5 s, now 0.6 s: 1.6 s after the state
				// change, past the 1.5 s fade.
				game.Run("wait 0.6");
				Assert.Empty(Playing());
				// The game-over sound lasts 1.5 s.
				WaitFor(game, ETCGameController.GameState.GameOver);
				// With WaitFor's 0.5 s, this is 1.0 s into the 1.5 s sound, so it still plays.
				game.Run("wait 0.5");
				Assert.Equal(new[] { "sfx_game_over" }, Playing());
				game.Run("click ButtonHome", "wait 1");
				Assert.Equal(new[] { "music_menu" }, Playing());
			}
		}
	}
}
