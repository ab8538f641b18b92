using Xunit;

namespace Game.Tests
{
	public class StartTests
	{
		[Fact]
		public void FirstStartShowsTheMainMenuWithItsGift()
		{
			using (var game = new GameSession())
			{
				var screen = game.Run("screen");
				Assert.Contains("state: Main", screen);
				Assert.Contains("[UIMain]", screen);
				Assert.Contains("ButtonStart [enabled]", screen);
				Assert.Contains("ButtonGift [enabled]", screen);
				Assert.Contains("[UIGamePanel]", screen);
				Assert.Contains("ButtonPlay [enabled]", screen);
				Assert.Equal("FIRSTGIFT", Singleton<ETCGiftManager>.instance.gift.name);
				Assert.Equal("en", Localization.language);
			}
		}
	}
}
