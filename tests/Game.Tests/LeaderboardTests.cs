using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.Serialization.Formatters.Binary;
using Soomla.Profile;
using UnityEngine;
using Xunit;

#pragma warning disable SYSLIB0011

namespace Game.Tests
{
	public class LeaderboardTests
	{
		// Another player of the game talks to the server.
		static string Post(int port, string route, string form)
		{
			using (var http = new HttpClient())
			{
				var content = new StringContent(form, System.Text.Encoding.UTF8, "application/x-www-form-urlencoded");
				return http.PostAsync("http://127.0.0.1:" + port + "/api/" + route, content).Result.Content.ReadAsStringAsync().Result;
			}
		}

		static LBProfileManager Profiles { get { return Singleton<LBProfileManager>.instance; } }

		static string LoginWithFriends(GameSession game)
		{
			return game.Run("click ButtonLeaderboard", "wait 1", "click ButtonFriendLogin", "wait 3");
		}

		static string Scores()
		{
			return string.Join(",", Profiles.GetLBPlayers().Select(p => p.name + ":" + p.score));
		}

		[Fact]
		public void FriendLoginListsThePlayerAndFriendsAndInvitesPayCoins()
		{
			GameSession.WithServer(port =>
			{
				Post(port, "login", "fb_id=100003&name=Tom&image=&rank_scores=Default:25&friend_list=100001");
				using (var game = new GameSession())
				{
					Assert.Contains("ButtonFriendLogin [enabled]", game.Run("click ButtonLeaderboard", "wait 1", "screen"));
					game.Run("click ButtonFriendLogin", "wait 3");
					var screen = game.Run("screen");
					Assert.Contains("LabelRank: 1\n  LabelName: Tom Becker\n  LabelScore: 25\n  LabelRank: 2\n  LabelName: Alex Moreno\n  LabelScore: 0", screen);
					Assert.Contains("LabelRank: 5", screen);
					Assert.Contains("LabelName: Samantha Whitf...", screen);
					Assert.Contains("ButtonFriendInvite [enabled]", screen);
					var highlight = Singleton<ETCUIController>.instance.Get<UILeaderboard>().GetComponentsInChildren<Transform>(true).Single(t => t.name == "TextureHighlight");
					var row = highlight.parent.GetComponentsInChildren<UILabel>(true).Single(l => l.name == "LabelName");
					Assert.Equal("Alex Moreno", row.text);
					// The pictures come from the server into the avatar folder, and each row shows its own.
					Assert.Equal(5, Directory.GetFiles(Path.Combine(Application.persistentDataPath, "Avatars"), "*.png").Length);
					Assert.Equal(1, highlight.parent.GetComponentsInChildren<UITexture>(true).Single(t => t.name == "TextureAvatar").mainTexture.width);

					// The invite reaches the four friends: FRIEND_INVITE_REWARD each, paid on OK.
					var coins = Singleton<CurrencyManager>.instance.GetCurrency(CurrencyManager.CurrencyType.COIN);
					screen = game.Run("click ButtonFriendInvite", "wait 1", "screen");
					Assert.Contains("[UIFacebookInviteReward]", screen);
					Assert.Contains("LabelCoin: 40", screen);
					game.Run("click ButtonOk", "wait 1");
					Assert.Equal(coins + 40, Singleton<CurrencyManager>.instance.GetCurrency(CurrencyManager.CurrencyType.COIN));
				}
			});
		}

		[Fact]
		public void PlayGamesSignsInFirstAndGameOverShowsFriendsBestAndRank()
		{
			GameSession.WithServer(port =>
			{
				Post(port, "login", "fb_id=100002&name=Priya&image=&rank_scores=Default:25&friend_list=100001");
				using (var game = new GameSession())
				{
					LoginWithFriends(game);
					var log = game.Run("click ButtonAchievement", "wait 1");
					Assert.Contains("Google Play Games: signed in", log);
					Assert.DoesNotContain("achievements:", log);
					Assert.True(Singleton<GameValueManager>.instance.GetBool(GameValueManager.GameValueType.IS_LOGGEDIN_PLAY_SERVICES));
					Assert.Contains("Google Play Games achievements:", game.Run("click ButtonAchievement", "wait 1"));
					Assert.Contains("Google Play Games leaderboards:", game.Run("click UILeaderboard/ButtonLeaderboard", "wait 1"));

					// Saving reports the best score to Play Games; a run later the game over shows both.
					game.Run("click ButtonBack", "wait 1", "pause", "resume");
					Singleton<GameValueManager>.instance.SetBool(GameValueManager.GameValueType.IS_TUTORIAL_COMPLETE, true);
					game.Run("click ButtonStart");
					for (int i = 0; i < 80 && Singleton<ETCGameController>.instance.state != ETCGameController.GameState.GameOver; i++)
						game.Run("wait 0.5");
					// Signed in to both, the game over shows the global rank, then fades over to the friends' best.
					var labels = Singleton<ETCUIController>.instance.Get<UIGameOver>().GetComponentsInChildren<UILabel>(true);
					var rank = labels.Single(l => l.name == "LabelGlobalRankScore");
					var best = labels.Single(l => l.name == "LabelFriendBestScore");
					game.Run("wait 1");
					Assert.Equal("#1", rank.text);
					Assert.Equal("25", best.text);
					Assert.Equal(new[] { 1f, 0f }, new[] { rank.finalAlpha, best.finalAlpha });
					game.Run("wait 4");
					Assert.Equal(new[] { 0f, 1f }, new[] { rank.finalAlpha, best.finalAlpha });
				}
			});
		}

		[Fact]
		public void HighScoresKeepTheBestPerCategoryAndTheProfileIsReadBack()
		{
			GameSession.WithServer(port =>
			{
				using (var game = new GameSession())
				{
					LoginWithFriends(game);
					var values = Singleton<GameValueManager>.instance;
					values.SetInt(GameValueManager.GameValueType.CURRENT_SCORE, 9);
					Assert.True(values.SubmitHighScore());
					Assert.Contains("\"response\":\"submit\",\"code\":\"1800\"", game.Run("wait 1"));
					// Neither a tie nor a lower score is a new best.
					Assert.False(values.SubmitHighScore());
					values.SetInt(GameValueManager.GameValueType.CURRENT_SCORE, 4);
					Assert.False(values.SubmitHighScore());
					Profiles.SubmitToLeaderboard(4f);
					Assert.DoesNotContain("Submit:", game.Run("wait 1"));
					Profiles.SubmitToLeaderboard(7f, LeaderboardConstants.LBCategory.Test);
					game.Run("wait 1");
					Assert.Equal("Default:9,Test:7", Profiles.profile.GetRankScores());

					// The server kept the best of each category: a friend's login sees them.
					var friendView = Post(port, "login", "fb_id=100004&name=Sam&image=&rank_scores=Default:12&friend_list=100001");
					Assert.Contains("{\"fb_id\":\"100001\",\"category\":\"Default\",\"score\":9}", friendView);
					Assert.Contains("{\"fb_id\":\"100001\",\"category\":\"Test\",\"score\":7}", friendView);

					// Friend scores come in on the next fetch (the leaderboard screen asks on show).
					game.Run("click ButtonBack", "wait 1", "click ButtonLeaderboard", "wait 2");
					Assert.Equal("Samantha Whitf...:12,Alex Moreno:9,Priya Nair:0,Tom Becker:0,Kenji Sato:0", Scores());
					string token = Profiles.profile.authToken;

					// profile.dat and friends.dat are read back at the next start.
					game.Restart();
					Assert.Equal(token, Profiles.profile.authToken);
					Assert.Equal("Default:9,Test:7", Profiles.profile.GetRankScores());
					Assert.Equal("Samantha Whitf...:12,Alex Moreno:9,Priya Nair:0,Tom Becker:0,Kenji Sato:0", Scores());
				}
			});
		}

		[Fact]
		public void FriendsComeInPagesAndThoseWhoLeftArePruned()
		{
			GameSession.WithServer(port =>
			{
				var dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
				Directory.CreateDirectory(dir);
				// Saved by an earlier session: Priya with her last known score, and a friend without a username
				// who has since left.
				var priya = new LBFriend(new UserProfile { ProfileId = "100002", FirstName = "Priya", LastName = "Nair", Username = "Priya Nair", AvatarLink = "" });
				priya.UpdateRank("Default", 30f);
				var gone = new LBFriend(new UserProfile { ProfileId = "100099", FirstName = "Old", LastName = "Friend", AvatarLink = "" });
				using (var file = File.Create(Path.Combine(dir, "friends.dat")))
					new BinaryFormatter().Serialize(file, new Dictionary<string, LBFriend> { { priya.fb_id, priya }, { gone.fb_id, gone } });

				using (var game = new GameSession(dataDir: dir))
				{
					var log = LoginWithFriends(game);
					Assert.Contains("ListCount:3 PageNumber:1 HasMore:True", log);
					Assert.Contains("ListCount:1 PageNumber:2 HasMore:False", log);
					Assert.Single(log.Split('\n'), l => l.StartsWith("Login: "));
					Assert.Contains("friends:100002,100003,100004,100005\n", log);
					Assert.Equal("Priya Nair:30,Alex Moreno:0,Tom Becker:0,Samantha Whitf...:0,Kenji Sato:0", Scores());
					Assert.Equal(5, Profiles.GetLBPlayers().Count);
				}
			});
		}

		[Fact]
		public void LoginAndFriendScoreResponsesUpdateTheProfile()
		{
			GameSession.WithServer(port =>
			{
				using (var game = new GameSession())
				{
					LoginWithFriends(game);
					var profile = Profiles.profile;
					profile.rank["Local"] = 3f;

					// The server's id and token win; its rank list replaces the local one (blank categories skipped);
					// scores of unknown players are ignored.
					Profiles.HandleResponseFromLeaderboard("{\"response\":\"login\",\"code\":\"1800\",\"data\":{\"fb_id\":\"100001x\",\"auth_token\":\"t2\"," +
						"\"rank\":[{\"category\":\"Default\",\"score\":6},{\"category\":\"\",\"score\":4}]," +
						"\"friendscore\":[{\"fb_id\":\"100005\",\"category\":\"Default\",\"score\":8},{\"fb_id\":\"555\",\"category\":\"Default\",\"score\":99}]}}");
					Assert.Equal("100001x", profile.fb_id);
					Assert.Equal("t2", profile.authToken);
					Assert.Equal("Default:6", profile.GetRankScores());
					Assert.Equal("Kenji Sato:8,Alex Moreno:6,Priya Nair:0,Tom Becker:0,Samantha Whitf...:0", Scores());

					// A friend's score is the server's latest, even when lower; a refused answer changes nothing.
					Profiles.HandleResponseFromLeaderboard("{\"response\":\"friendscore\",\"code\":\"1800\",\"data\":{\"friendscore\":[{\"fb_id\":\"100005\",\"category\":\"Default\",\"score\":2}]}}");
					Profiles.HandleResponseFromLeaderboard("{\"response\":\"friendscore\",\"code\":\"1801\",\"data\":{\"friendscore\":[{\"fb_id\":\"100005\",\"category\":\"Default\",\"score\":50}]}}");
					Assert.Equal("Alex Moreno:6,Kenji Sato:2,Priya Nair:0,Tom Becker:0,Samantha Whitf...:0", Scores());
					Assert.Equal("Kenji Sato", Profiles.GetFriendsBest().name);

					// A login answer without ranks leaves the profile with none, and a best score of 0.
					float switchedBest = -1f;
					Profiles.OnFacebookUserSwitched += best => switchedBest = best;
					Profiles.HandleResponseFromLeaderboard("{\"response\":\"login\",\"code\":\"1800\",\"data\":{\"fb_id\":\"100001x\",\"auth_token\":\"t2\",\"rank\":null,\"friendscore\":[]}}");
					Assert.Equal("", profile.GetRankScores());
					Assert.Equal(0f, switchedBest);
				}
			});
		}
	}
}
