// Stand-in for the game's leaderboard server and push hub (not available here): a loopback HTTP server that
// answers LeaderboardClient's form posts (api/login, api/submit, api/friendscore) with the JSON that
// LBProfileManager reads, keeps each player's best score per category in memory, accepts push registrations
// (POST push/...), answers GET .../picture (the Facebook stand-in's picture addresses) with a blank PNG,
// and any other GET with 200 and a Date header (the game's time checks).
// Run: dotnet run --project stubs/LeaderboardServer -- [port]   (default 5080)
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Web;

public class LeaderboardServer
{
	class Player
	{
		public string fbId, name, image, authToken;
		public Dictionary<string, double> best = new Dictionary<string, double> (); // category -> best score
	}

	readonly Dictionary<string, Player> players = new Dictionary<string, Player> (); // by fb_id
	public readonly List<string> PushRegistrations = new List<string> ();           // bodies of the push posts
	static readonly byte[] BlankPng = Convert.FromBase64String ("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGNgAAIAAAUAAXpeqz8AAAAASUVORK5CYII=");
	HttpListener listener;
	Thread thread;

	public static void Main (string[] args)
	{
		int port = args.Length > 0 ? int.Parse (args [0]) : 5080;
		new LeaderboardServer ().Start (port);
		Console.WriteLine ("Leaderboard server on http://127.0.0.1:" + port + "/ (Ctrl+C stops it)");
		Thread.Sleep (Timeout.Infinite);
	}

	public void Start (int port)
	{
		listener = new HttpListener ();
		listener.Prefixes.Add ("http://127.0.0.1:" + port + "/");
		listener.Start ();
		thread = new Thread (Serve) { IsBackground = true };
		thread.Start ();
	}

	public void Stop ()
	{
		listener.Close ();
		thread.Join ();
	}

	void Serve ()
	{
		while (true) {
			HttpListenerContext context;
			try {
				context = listener.GetContext ();
			} catch (Exception) {
				return; // stopped
			}
			try {
				Handle (context);
			} catch (Exception e) {
				Console.WriteLine ("Leaderboard server error: " + e.Message);
				context.Response.Abort ();
			}
		}
	}

	void Handle (HttpListenerContext context)
	{
		HttpListenerRequest request = context.Request;
		HttpListenerResponse response = context.Response;
		string path = request.Url.AbsolutePath;
		string body = new StreamReader (request.InputStream, Encoding.UTF8).ReadToEnd ();
		int status = 200;
		string answer;

		if (request.HttpMethod != "POST") {
			answer = path.EndsWith ("/picture") ? "picture" : "leaderboard server";
		} else if (path.Contains ("/push/")) {
			lock (players) PushRegistrations.Add (body);
			status = 201;
			answer = body;
		} else {
			NameValueCollection form = HttpUtility.ParseQueryString (body);
			string route = path.Substring (path.LastIndexOf ('/') + 1);
			lock (players) {
				if (route == "login") answer = Login (form);
				else if (route == "submit") answer = Submit (form);
				else if (route == "friendscore") answer = FriendScore (form);
				else {
					status = 404;
					answer = "unknown route";
				}
			}
		}
		Console.WriteLine ("Leaderboard server: " + request.HttpMethod + " " + path + " -> " + status + " " + (answer.Length > 300 ? answer.Substring (0, 300) + "..." : answer));

		byte[] bytes = answer == "picture" ? BlankPng : Encoding.UTF8.GetBytes (answer);
		response.StatusCode = status;
		response.Headers ["Date"] = DateTime.UtcNow.ToString ("r", CultureInfo.InvariantCulture);
		response.ContentType = answer == "picture" ? "image/png" : answer.StartsWith ("{") ? "application/json" : "text/plain";
		response.ContentLength64 = bytes.Length;
		response.OutputStream.Write (bytes, 0, bytes.Length);
		response.Close ();
	}

	static string Reply (string type, string code, object data)
	{
		return JsonSerializer.Serialize (new Dictionary<string, object> { { "response", type }, { "code", code }, { "data", data } });
	}

	static void Keep (Player p, string category, string scoreText)
	{
		double score;
		if (string.IsNullOrEmpty (category) || !double.TryParse (scoreText, NumberStyles.Float, CultureInfo.InvariantCulture, out score)) return;
		double old;
		if (!p.best.TryGetValue (category, out old) || score > old) p.best [category] = score;
	}

	static List<Dictionary<string, object>> Rank (Player p)
	{
		return p.best.Select (b => new Dictionary<string, object> { { "category", b.Key }, { "score", b.Value } }).ToList ();
	}

	// Every held score of each listed friend.
	List<Dictionary<string, object>> FriendScores (string friendList)
	{
		var result = new List<Dictionary<string, object>> ();
		foreach (string id in (friendList ?? "").Split (new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)) {
			Player f;
			if (!players.TryGetValue (id.Trim (), out f)) continue;
			foreach (var b in f.best) result.Add (new Dictionary<string, object> { { "fb_id", f.fbId }, { "category", b.Key }, { "score", b.Value } });
		}
		return result;
	}

	Player ByToken (string token)
	{
		return string.IsNullOrEmpty (token) ? null : players.Values.FirstOrDefault (p => p.authToken == token);
	}

	// fb_id, name, image, rank_scores ("Default:120,Test:3"), friend_list ("id1,id2")
	string Login (NameValueCollection form)
	{
		string fbId = form ["fb_id"];
		if (string.IsNullOrEmpty (fbId)) return Reply ("login", "1802", new Dictionary<string, object> ());
		Player p;
		if (!players.TryGetValue (fbId, out p)) {
			players [fbId] = p = new Player { fbId = fbId, authToken = Guid.NewGuid ().ToString ("N") };
		}
		p.name = form ["name"];
		p.image = form ["image"];
		foreach (string pair in (form ["rank_scores"] ?? "").Split (new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)) {
			int colon = pair.LastIndexOf (':');
			if (colon > 0) Keep (p, pair.Substring (0, colon), pair.Substring (colon + 1));
		}
		return Reply ("login", "1800", new Dictionary<string, object> {
			{ "fb_id", p.fbId }, { "auth_token", p.authToken }, { "rank", Rank (p) }, { "friendscore", FriendScores (form ["friend_list"]) } });
	}

	// auth_token, category, score, friend_list, notification_text (pushed to the friends when not empty)
	string Submit (NameValueCollection form)
	{
		Player p = ByToken (form ["auth_token"]);
		if (p == null) return Reply ("submit", "1801", new Dictionary<string, object> ());
		if (string.IsNullOrEmpty (form ["category"]) || string.IsNullOrEmpty (form ["score"])) return Reply ("submit", "1802", new Dictionary<string, object> ());
		Keep (p, form ["category"], form ["score"]);
		if (!string.IsNullOrEmpty (form ["notification_text"]))
			Console.WriteLine ("Leaderboard server: push to " + form ["friend_list"] + ": " + form ["notification_text"]);
		return Reply ("submit", "1800", new Dictionary<string, object> { { "fb_id", p.fbId }, { "rank", Rank (p) } });
	}

	// auth_token, friend_list
	string FriendScore (NameValueCollection form)
	{
		if (ByToken (form ["auth_token"]) == null) return Reply ("friendscore", "1801", new Dictionary<string, object> ());
		return Reply ("friendscore", "1800", new Dictionary<string, object> { { "friendscore", FriendScores (form ["friend_list"]) } });
	}
}
