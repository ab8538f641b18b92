/*
 * Exercises the Options screen: the language carousel, the notification toggle, the social and
 * support buttons, and purchase restore. Language is checked on screens loaded before the change
 * and again after a Restart, so the choice must be both applied to live labels and saved. Opened
 * links are collected through Engine.UrlOpened and sent mail through NativeToolkit.SentEmails, and
 * the handler is removed before the session ends.
 */
using System.Collections.Generic;
using System.Linq;
using Soomla.Store;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
	public class OptionsTests
	{
		[Fact]
		public void LanguageCarouselRelabelsEveryScreenAndIsKept()
		{
			using (var game = new GameSession())
			{
				var screen = game.Run("click ButtonSettings", "wait 1", "screen");
				Assert.Contains("LabelOptions: OPTIONS", screen);
				Assert.Contains("LabelNotification: Notifications: OFF", screen);

				// A leftward drag of 200 moves the carousel one language on, here to the one coded
				// hans.
				screen = game.Run("drag ScrollViewLanguage -200 0", "wait 1", "screen");
				Assert.Equal("hans", Localization.language);
				Assert.Contains("LabelOptions: 设置", screen);
				Assert.Contains("LabelNotification: 通知：关", screen);
				// Screens preloaded before the change and rows made at run time are relabelled too.
				Assert.Contains("LabelPlay: 开始", game.Run("click ButtonBack", "wait 1", "screen"));
				Assert.Contains("LabelTitle: 最高分", game.Run("click ButtonStats", "wait 1", "screen"));

				// Numbers are not keys: they stay as they are; back to English relabels every screen.
				Assert.Contains("LabelTitle: 游戏局数\n  LabelValue: 0", game.Run("screen"));
				// Dragging back by the same distance returns to en.
				screen = game.Run("click ButtonBack", "click ButtonSettings", "wait 1", "drag ScrollViewLanguage 200 0", "wait 1", "screen");
				Assert.Equal("en", Localization.language);
				Assert.Contains("LabelOptions: OPTIONS", screen);

				game.Run("drag ScrollViewLanguage -200 0", "wait 1");
				// Restart reloads from saved data; hans must come back without another drag.
				game.Restart();
				Assert.Equal("hans", Localization.language);
				Assert.Contains("LabelPlay: 开始", game.Run("screen"));
			}
		}

		[Fact]
		public void NotificationToggleLinksAndSupportMail()
		{
			using (var game = new GameSession())
			{
				var urls = new List<string>();
				Engine.UrlOpened += urls.Add;
				// Cleared first, so the check below shows that turning notifications on is what
				// registers them.
				NativeToolkit.iOSNotificationsRegistered = false;
				var button = Singleton<ETCUIController>.instance.Get<UIOptions>().GetComponentsInChildren<UIButton>(true).Single(b => b.name == "ButtonNotification");

				var screen = game.Run("click ButtonSettings", "wait 1", "click ButtonNotification", "wait 1", "screen");
				Assert.Contains("LabelNotification: Notifications: ON", screen);
				// The button's sprite name carries the state as an _on or _off suffix.
				Assert.EndsWith("_on", button.normalSprite);
				Assert.True(Singleton<GameValueManager>.instance.GetBool(GameValueManager.GameValueType.IS_NOTIFICATION_ENABLED));
				Assert.True(NativeToolkit.iOSNotificationsRegistered);
				screen = game.Run("click ButtonNotification", "wait 1", "screen");
				Assert.Contains("LabelNotification: Notifications: OFF", screen);
				Assert.EndsWith("_off", button.normalSprite);
				Assert.False(Singleton<GameValueManager>.instance.GetBool(GameValueManager.GameValueType.IS_NOTIFICATION_ENABLED));

				game.Run("click ButtonFacebook", "click ButtonTwitter", "click ButtonSupport");
				// Support sends mail instead of opening a link, so only two URLs are recorded, in
				// click order.
				Assert.Equal(2, urls.Count);
				Assert.Contains("facebook.com", urls[0]);
				Assert.Contains("twitter.com", urls[1]);
				var mail = Assert.Single(NativeToolkit.SentEmails);
				Assert.Equal("support@gamestudio.example", mail.to);
				// The mail body is HTML, each detail line ending in a <br /> tag: build number,
				// language and device model.
				Assert.Contains("Build Number: " + TrackedBundleVersion.CurrentAndroidBundleVersionCode + "<br />", mail.body);
				Assert.Contains("Language: en<br />", mail.body);
				Assert.Contains("Deivce Model: " + SystemInfo.deviceModel + "<br />", mail.body);
				Engine.UrlOpened -= urls.Add;
			}
		}

		[Fact]
		public void RestorePurchasesUnlocksOnlyOwnedCharacters()
		{
			using (var game = new GameSession())
			{
				var characters = Singleton<ETCCharacterManager>.instance;
				game.Run("wait 1");
				// Bought earlier (another device): the market holds it, the game does not know yet.
				StoreInventory.MarkPaidForTest("com.example.game.character.bubble");
				StoreInventory.BuyItem("com.example.game.character.bubble");
				game.Run("wait 1");
				Assert.False(((ETCCharacterData)characters.GetItem("BUBBLE")).isUnlocked);

				var log = game.Run("click ButtonSettings", "wait 1", "click ButtonRestorePurchase", "wait 1");
				// Restore unlocks only the character whose item was paid; the other characters
				// checked stay locked.
				Assert.Contains("OnRestorePurchaseFinished True", log);
				Assert.True(((ETCCharacterData)characters.GetItem("BUBBLE")).isUnlocked);
				Assert.False(((ETCCharacterData)characters.GetItem("WOBBLE")).isUnlocked);
				Assert.False(((ETCCharacterData)characters.GetItem("GHOST")).isUnlocked);
			}
		}
	}
}
