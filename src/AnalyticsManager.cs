/*
 * Turns game events into GameAnalytics design events, each public method sending exactly one
 * through GA_Design.NewEvent and keeping no state of its own. Callers reach it through the lazily
 * created Instance. Counts such as games played or deaths go as the event's value, while choices
 * and places go into the event name itself.
 */
using GameAnalyticsSDK;

/// <summary>
/// Game events for analytics; each call sends one design event ("Group:Action[:Detail]", with a
/// value where there is a count) through GameAnalytics.
/// </summary>
public class AnalyticsManager {
	private static AnalyticsManager _instance;
	public static AnalyticsManager Instance {
		get {
			if (_instance == null) {
				_instance = new AnalyticsManager();
			}
			return _instance;
		}
	}

	public enum AdLocation {
		CharacterScreen,
		Continues,
		ResultScreen
	}

	public enum ScreenshotLocation {
		CharacterScreen,
		DeathScreen,
		LotteryReveal,
		RateReward
	}

	public void LogCharacterSelection(string character) {
		// The character string is put into the event name unchanged, so each distinct character
		// name makes its own event.
		GA_Design.NewEvent("Character:Select:" + character);
	}

	public void LogCharacterUnlock(int charactersUnlocked) {
		GA_Design.NewEvent("Character:Unlock", charactersUnlocked);
	}

	public void LogPlayTutorial(int tutorialDeaths) {
		GA_Design.NewEvent("Tutorial:Play", tutorialDeaths);
	}

	public void LogPlayGame(int gamesPlayed) {
		GA_Design.NewEvent("Game:Play", gamesPlayed);
	}

	public void LogScore(int score) {
		GA_Design.NewEvent("Game:Score", score);
	}

	public void LogMusicSettings(bool isMuted) {
		// A muted setting sends "Settings:Music:Off" and an unmuted one sends "Settings:Music:On".
		GA_Design.NewEvent("Settings:Music:" + (isMuted ? "Off" : "On"));
	}

	public void LogClaimGift(int giftClaims) {
		GA_Design.NewEvent("Gift:Claim", giftClaims);
	}

	public void LogPlayLottery(int lotteryPlays) {
		GA_Design.NewEvent("Lottery:Play", lotteryPlays);
	}

	public void LogAdOffer(AdLocation location) {
		// The enum's name forms the last part, so AdLocation.Continues sends "Ad:Offer:Continues".
		GA_Design.NewEvent("Ad:Offer:" + location);
	}

	public void LogShareScreenshot(ScreenshotLocation location) {
		GA_Design.NewEvent("Screenshot:Share:" + location);
	}

	public void LogEnterLeaderboard() {
		GA_Design.NewEvent("Leaderboard:Enter");
	}

	public void LogInviteFriends() {
		GA_Design.NewEvent("Facebook:Invite");
	}

	public void LogConnectFacebook() {
		GA_Design.NewEvent("Facebook:Connect");
	}
}
