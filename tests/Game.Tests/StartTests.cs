/*
 * Sets the engine's system language for each case, starts a fresh session and checks the first
 * main menu, the chosen localisation, the waiting first gift and the loaded tables. French has no
 * language of its own here, so it falls back to English text.
 */
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
	public class StartTests
	{
		[Theory]
		[InlineData(SystemLanguage.English, "en", "LabelPlay: PLAY")]
		[InlineData(SystemLanguage.ChineseSimplified, "hans", "LabelPlay: 开始")]
		[InlineData(SystemLanguage.French, "en", "LabelPlay: PLAY")]
		public void FirstStartShowsTheMainMenuWithItsGiftInTheDevicesLanguage(SystemLanguage device, string language, string playLabel)
		{
			// The language is a static engine setting, so the finally block sets it back to
			// English for the tests that follow.
			Engine.SystemLanguage = device;
			try
			{
				using (var game = new GameSession())
				{
					var screen = game.Run("screen");
					Assert.Contains("state: Main", screen);
					Assert.Contains("[UIMain]", screen);
					Assert.Contains("ButtonStart [enabled]", screen);
					Assert.Contains(playLabel, screen);
					Assert.Contains("ButtonGift [enabled]", screen);
					Assert.Contains("[UIGamePanel]", screen);
					Assert.Contains("LabelCoin: 20", screen);
					Assert.Contains("ButtonPlay [enabled]", screen);
					Assert.Equal("FIRSTGIFT", Singleton<ETCGiftManager>.instance.gift.name);
					Assert.Equal(language, Localization.language);
					// The tables are loaded: every character row, the offers with their bonuses.
					Assert.Equal(Resources.Load<TextAsset>("Files/Character").text.Trim().Split('\n').Length - 1, Singleton<ETCCharacterManager>.instance.characterList.Count);
					Assert.Equal(2, Singleton<ETCOfferManager>.instance.dictionary[ETCGameController.GameState.GameOver][0].bonus.value);
				}
			}
			finally
			{
				Engine.SystemLanguage = SystemLanguage.English;
			}
		}
	}
}
