using System.IO;
using System.Linq;
using GameAnalyticsSDK;
using Soomla.Store;
using Xunit;

namespace Game.Tests
{
	public class CharacterSelectTests
	{
		static ETCCharacterData Character(string name)
		{
			return (ETCCharacterData)Singleton<ETCCharacterManager>.instance.GetItem(name);
		}

		static int CharacterIndex
		{
			get { return Singleton<GameValueManager>.instance.GetInt(GameValueManager.GameValueType.CHARACTER_INDEX); }
		}

		[Fact]
		public void CarouselSelectsUnlockedBuysLockedAndRunsCallbacks()
		{
			using (var game = new GameSession())
			{
				var screen = game.Run("click ButtonCharacterSelect", "wait 1", "screen");
				Assert.Contains("state: CharacterSelect", screen);
				Assert.Contains("LabelName: Glob", screen);
				var ui = Singleton<ETCUIController>.instance.Get<UICharacterSelect>();
				Assert.Equal(12, ui.GetComponentInChildren<PYScrollView>().items.Count);
				// The character in use shows the play icon; the name is green when unlocked, blue when locked.
				var name = ui.GetComponentsInChildren<UILabel>(true).First(l => l.name == "LabelName");
				var play = ui.GetComponentsInChildren<UISprite>(true).First(l => l.name == "SpritePlay").gameObject;
				Assert.True(play.activeSelf);
				Assert.Equal(1f, name.color.g, 2);

				// Jelly is a locked lottery character: its icon replaces the label, selecting does nothing.
				screen = game.Run("drag ScrollViewCharacter -160 0", "wait 1", "screen");
				Assert.Contains("LabelName: Jelly", screen);
				Assert.DoesNotContain("LabelSelect", screen);
				Assert.False(play.activeSelf);
				Assert.Equal(164f / 255f, name.color.g, 2);
				game.Run("click ButtonSelect", "wait 1");
				Assert.False(Character("JELLY").isUnlocked);
				Assert.Equal(1, CharacterIndex);

				// Ghost is sold: its price shows and billing answers unpaid.
				screen = game.Run("drag ScrollViewCharacter -1280 0", "wait 1", "screen");
				Assert.Contains("LabelName: Ghost", screen);
				Assert.Contains("LabelSelect: $1.99", screen);
				var bought = game.Run("click ButtonSelect", "wait 1");
				Assert.Contains("not paid, purchase cancelled", bought);
				Assert.False(Character("GHOST").isUnlocked);

				// Star runs its select callback: the rate-us prompt.
				screen = game.Run("drag ScrollViewCharacter -160 0", "wait 1", "click ButtonSelect", "wait 1", "screen");
				Assert.Contains("[UIRateUs]", screen);
				game.Run("click ButtonNo", "wait 1");

				// Unlocked (by the cheat panel), Jelly is selected: the player's skin changes; selecting it again goes home.
				game.Run("click ButtonCheats", "click ButtonUnlockAll", "click ButtonCheats");
				screen = game.Run("drag ScrollViewCharacter 1440 0", "wait 1", "screen");
				Assert.Contains("LabelName: Jelly", screen);
				Assert.Contains("LabelSelect: SELECT", screen);
				game.Run("click ButtonSelect", "wait 1");
				Assert.Equal(2, CharacterIndex);
				var player = Singleton<ETCGameController>.instance.player;
				Assert.Equal(2, player.index);
				Assert.Equal("set_2", player.spine.name.Replace("(Clone)", ""));
				Assert.Contains("design Character:Select:JELLY", GA_Wrapper.Events);
				Assert.Contains("state: Main", game.Run("click ButtonSelect", "wait 1", "screen"));
			}
		}

		[Fact]
		public void UnlockingFiresOnceCountsAndIsSaved()
		{
			using (var game = new GameSession())
			{
				var jelly = Character("JELLY");
				int events = 0;
				jelly.OnUnlock += item => events++;
				jelly.Unlock();
				jelly.Unlock();
				Assert.Equal(1, events);
				Assert.Equal(2, Singleton<GameValueManager>.instance.GetInt(GameValueManager.GameValueType.STATS_CHARACTERS));
				Assert.Contains("design Character:Unlock 2", GA_Wrapper.Events);
				// The new character joins the select planet.
				var planets = Singleton<ETCPlanetController>.instance.planetLists[ETCPlanetController.PlanetState.CharacterSelect];
				Assert.True(planets.planet.GetComponent<ETCPlanetCharacterSelect>().characters.ContainsKey(jelly.index));

				// A requirement's completion unlocks its character (Drop: REQ_PLAYS).
				Character("DROP").requirement.Complete();
				Assert.True(Character("DROP").isUnlocked);

				game.Restart();
				Assert.True(Character("JELLY").isUnlocked);
				Assert.True(Character("DROP").isUnlocked);
				Assert.False(Character("PUDDING").isUnlocked);
				Assert.Equal(3, Singleton<ETCCharacterManager>.instance.CharactersUnlocked());
			}
		}

		[Fact]
		public void PurchaseUnlocksOnlyWhenPaidAndRestoreUnlocksOwned()
		{
			using (var game = new GameSession())
			{
				// IAP data is found by character name and by product id.
				var iap = (IAPData)Singleton<IAPManager>.instance.GetItem("BUBBLE");
				Assert.Equal("com.example.game.character.bubble", iap.productID);
				Assert.Same(iap, Singleton<IAPManager>.instance.GetIAPItem(iap.productID));
				Assert.Null(Singleton<IAPManager>.instance.GetItem("JELLY"));

				var bubble = Character("BUBBLE");
				game.Run("click ButtonCharacterSelect", "wait 1", "drag ScrollViewCharacter -960 0", "wait 1");
				Assert.Contains("LabelSelect: $0.99", game.Run("screen"));
				game.Run("click ButtonSelect", "wait 1");
				Assert.False(bubble.isUnlocked);
				Assert.False(FUStoreManager.Instance.IsNonConsumableItemPurchased(iap.productID));

				StoreInventory.MarkPaidForTest(iap.productID);
				var bought = game.Run("click ButtonSelect", "wait 1");
				Assert.Contains("OnPurchaseFinished " + iap.productID, bought);
				Assert.True(bubble.isUnlocked);
				Assert.Contains("LabelSelect: SELECT", game.Run("screen"));

				// Owned but locked again (progress lost): selecting unlocks it with no new purchase.
				bubble.isUnlocked = false;
				Assert.DoesNotContain("purchased", game.Run("click ButtonSelect", "wait 1"));
				Assert.True(bubble.isUnlocked);

				// Restore purchases in the options unlocks every owned character.
				bubble.isUnlocked = false;
				game.Run("click UIGamePanel/ButtonHome", "wait 1", "click ButtonSettings", "wait 1", "click ButtonRestorePurchase", "wait 1");
				Assert.True(bubble.isUnlocked);
				Assert.False(Character("WOBBLE").isUnlocked);
			}
		}

		[Fact]
		public void PlanetsHoldElevenCharactersEachWithAPageIndicator()
		{
			using (var game = new GameSession())
			{
				var controller = Singleton<ETCPlanetController>.instance;
				var planets = controller.planetLists[ETCPlanetController.PlanetState.CharacterSelect];
				var indicators = Singleton<ETCUIController>.instance.Get<UICharacterSelect>().GetComponentInChildren<UICharacterSelectIndicators>(true);
				Assert.Single(planets.list);

				// Unlocked while playing: the first planet fills to 11, the 12th starts a second planet.
				game.Run("click ButtonCheats", "click ButtonUnlockAll", "click ButtonCheats");
				Assert.Equal(new[] { 11, 1 }, planets.list.Select(p => p.GetComponent<ETCPlanetCharacterSelect>().characters.Count));
				Assert.Equal(2, indicators.count);

				// Started again, the unlocked characters are grouped the same way.
				game.Restart();
				controller = Singleton<ETCPlanetController>.instance;
				planets = controller.planetLists[ETCPlanetController.PlanetState.CharacterSelect];
				indicators = Singleton<ETCUIController>.instance.Get<UICharacterSelect>().GetComponentInChildren<UICharacterSelectIndicators>(true);
				Assert.Equal(new[] { 11, 1 }, planets.list.Select(p => p.GetComponent<ETCPlanetCharacterSelect>().characters.Count));
				Assert.Equal(0, planets.index);
				Assert.Equal(new[] { "cmp_page_on", "cmp_page_off" }, indicators.indicators.Select(s => s.spriteName));

				// Dragging the planets changes the planet and its page dot, within the list; the camera follows.
				game.Run("click ButtonCharacterSelect", "wait 1", "drag - -300 0", "wait 2");
				Assert.Equal(1, planets.index);
				Assert.Equal(new[] { "cmp_page_off", "cmp_page_on" }, indicators.indicators.Select(s => s.spriteName));
				Assert.InRange(Singleton<ETCGameController>.instance.camFollow.transform.position.x - planets.planet.transform.position.x, -0.5f, 0.5f);
				game.Run("drag - -300 0", "wait 1");
				Assert.Equal(1, planets.index);
				game.Run("drag - 300 0", "wait 1");
				Assert.Equal(0, planets.index);

				// Selecting a character on the second planet makes that planet the selected one.
				Singleton<GameValueManager>.instance.SelectCharacter(12);
				Assert.Equal(1, planets.index);
				Assert.True(planets.list[1].GetComponent<ETCPlanetCharacterSelect>().hasSelectedCharacter);
				Assert.False(planets.list[0].GetComponent<ETCPlanetCharacterSelect>().hasSelectedCharacter);
				// Six pages have six dots.
				indicators.count = 6;
				Assert.Equal(6, indicators.indicators.Count);
			}
		}

		[Fact]
		public void ScreenshotModeMovesTheViewfinderWithinTheAnchorsAndShares()
		{
			using (var game = new GameSession())
			{
				var screen = game.Run("click ButtonCharacterSelect", "wait 1", "click ButtonScreenshot", "wait 1", "screen");
				Assert.Contains("state: ScreenShot", screen);
				var display = Singleton<ETCUIController>.instance.Get<UIScreenShot>().display;
				var width = display.viewfinder.width;

				game.Run("drag - 100 50");
				Assert.Equal(100f, display.transform.position.x, 2);
				Assert.Equal(50f, display.transform.position.y, 2);
				// Far right: held at the right anchor.
				game.Run("drag - 1000 0");
				var right = Singleton<GameLayerController>.instance.anchors[UIAnchor.Side.TopRight].transform.position.x;
				Assert.Equal(right, display.corners[2].transform.position.x, 2);
				// Pinching in shrinks the viewfinder, down to its limit.
				game.Run("pinch 1000");
				Assert.InRange(display.viewfinder.width, 1, width - 1);
				Assert.Equal((int)(ETCConstants.ScreenShotSize.x / 2f * 0.35f), display.viewfinder.width);

				var shared = game.Run("click ButtonScreenShot", "wait 3");
				Assert.Contains("design Screenshot:Share:CharacterScreen", GA_Wrapper.Events);
				Assert.Contains("ShareImageByActivities img path:", shared);
				Assert.True(File.Exists(Path.Combine(game.DataDir, "screenshot.png")));
				Assert.Contains("state: CharacterSelect", game.Run("screen"));
			}
		}

		[Fact]
		public void AnAdOfferGrantsItsCoinsOnce()
		{
			using (var game = Autopilot.Veteran())
			{
				// Game over makes the character screen's offer (OfferChance.csv: a video at any score).
				UnityEngine.Random.InitState(8);
				game.Run("click ButtonStart", "wait 0.5");
				Autopilot.PlayTo(game, 1);
				Autopilot.Die(game);
				game.Run("wait 6");
				var screen = game.Run("click UIGameOver/ButtonCharacterSelect", "wait 1", "screen");
				Assert.Contains("LabelAdsCoin: 20", screen);
				var coins = Singleton<CurrencyManager>.instance.GetCurrency(CurrencyManager.CurrencyType.COIN);
				screen = game.Run("click ButtonAds", "wait 6", "screen");
				Assert.Equal(coins + 20, Singleton<CurrencyManager>.instance.GetCurrency(CurrencyManager.CurrencyType.COIN));
				Assert.DoesNotContain("ButtonAds", screen);
			}
		}
	}
}
