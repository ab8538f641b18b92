/*
 * Posts leaderboard requests (login, score submit and friend scores) as form data to routes built
 * in Awake. Each request carries an application key header, and the response text from any
 * successful one is handed to LBProfileManager. Separately, it registers an Apple device token
 * with a notification hub by posting an Atom XML entry signed with a shared access signature.
 * Awake must run before any request, because it sets the base URL, the keys and the full route
 * URLs. Each request starts a coroutine that waits for the WWW to finish and then logs or
 * dispatches the result.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LeaderboardClient : MonoBehaviour {

	private string baseURL = "https://scores-staging.example/api/";
	private string azureApplicationKeyHeader = "X-ZUMO-APPLICATION";
	private string azureApplicationKey = "STAGING_APPLICATION_KEY_PLACEHOLDER";

	private string hubPolicyName = "DefaultListenSharedAccessSignature";
	private string hubPrimaryKey = "STAGING_HUB_LISTEN_KEY_PLACEHOLDER";
	private string hubDeviceregistrationURL = "https://push-staging.example/notifications-staging/registrations/?api-version=2015-01";

	string routeLogin = "login";
	string routeSubmit = "submit";
	string routeFriendScore = "friendscore";

	private void Awake()
	{
		if(true)
		{
			baseURL = (System.Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "https://scores-live.example/") + "api/";
			azureApplicationKey = "LIVE_APPLICATION_KEY_PLACEHOLDER";

			hubPrimaryKey = "LIVE_HUB_LISTEN_KEY_PLACEHOLDER";
			// With GAME_SERVER_URL set, push registration goes to that server's "push/" path
			// instead of the fixed host.
			hubDeviceregistrationURL = (System.Environment.GetEnvironmentVariable("GAME_SERVER_URL") is string server ? server + "push/" : "https://push-live.example/") + "notifications-live/registrations/?api-version=2015-01";
		}

		// Until here the routes hold only their path. After this step they are full URLs, and
		// running it again would prefix them a second time.
		routeLogin = baseURL + routeLogin;
		routeSubmit = baseURL + routeSubmit;
		routeFriendScore = baseURL + routeFriendScore;
	}

	/// <summary>
	/// Builds a token valid for one week by signing the escaped URI, a newline and the expiry in
	/// Unix seconds with HMAC-SHA256 keyed by the key's UTF-8 bytes. The Base64 signature is
	/// URL-escaped into the header value.
	/// </summary>
	static string AzureNotificationHubToken(string resourceUri, string keyName, string key)
	{
		TimeSpan sinceEpoch = DateTime.UtcNow - new DateTime(1970, 1, 1);
		int week = 60 * 60 * 24 * 7;
		// The expiry is the current whole seconds since 1970 plus 604,800, the number of seconds
		// in a week.
		var expiry = Convert.ToString((int)sinceEpoch.TotalSeconds + week);
		string stringToSign = WWW.EscapeURL(resourceUri) + "\n" + expiry;
		HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(key));
		var signature = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(stringToSign)));
		var sasToken = string.Format(System.Globalization.CultureInfo.InvariantCulture, "SharedAccessSignature sr={0}&sig={1}&se={2}&skn={3}", WWW.EscapeURL(resourceUri), WWW.EscapeURL(signature), expiry, keyName);
		return sasToken;
	}

	public void RegisterPushNotification(string tag, string deviceToken)
	{
		// If either value is null or empty, registration is skipped and nothing is sent.
		if(string.IsNullOrEmpty(tag) || string.IsNullOrEmpty(deviceToken))
		{
			Debug.Log("No RegisterPushNotification " + tag + " " + deviceToken);
			return;
		}

		string DeviceRegistration = "<?xml version=\"1.0\" encoding=\"utf-8\"?><entry xmlns=\"http://www.w3.org/2005/Atom\"><content type=\"application/xml\"><AppleRegistrationDescription xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns=\"http://schemas.microsoft.com/netservices/2010/10/servicebus/connect\"><Tags>" + tag + "</Tags><DeviceToken>" + deviceToken + "</DeviceToken> </AppleRegistrationDescription></content></entry>"; 

		var url = hubDeviceregistrationURL;
		var headers = new Dictionary<string,string>();
		headers["Content-Type"] = "application/atom+xml;type=entry;charset=utf-8";
		// The token is signed over the same URL that the request posts to.
		var auth = AzureNotificationHubToken(url, hubPolicyName, hubPrimaryKey);
		headers["Authorization"] = auth;
		headers["x-ms-version"] = "2015-01";
		// ASCII encoding turns any non-ASCII character in the tag or token into '?'.
		byte[] data = Encoding.ASCII.GetBytes(DeviceRegistration.ToCharArray());

		var www = new WWW(url, data, headers);
		StartCoroutine(RegisterPushNotificationResponse(www));
	}

	IEnumerator RegisterPushNotificationResponse(WWW www)
	{
		yield return www;

		if (www.error == null)
		{
			// The flag is set only when the request completes without error, so a failure leaves
			// it unchanged.
			PlayerPrefs.SetInt("IS_REGISTERED_NOTIFICATION", 1);
			Debug.Log("RegisterPushNotificationResponse" + www.text);
		}
		else
		{
			Debug.LogError("Response Error " + www.error);
		}
	}
	
	public void Login(string fb_id, string name, string image, string rank_scores, string friendList)
	{
		WWWForm form = new WWWForm();
		form.AddField(LeaderboardConstants.FB_ID, fb_id);
		form.AddField(LeaderboardConstants.NAME, name);
		form.AddField(LeaderboardConstants.IMAGE, image);
		form.AddField(LeaderboardConstants.RANK_SCORES, rank_scores);
		form.AddField(LeaderboardConstants.FRIEND_LIST, friendList);

		Debug.Log("Login: + id:" + fb_id + " name:" + name + " image:" + image + " rs:" + rank_scores + " friends:" + friendList);
		// Login, Submit and FriendScore all share HandleResponse, so the profile manager receives
		// each response text without being told which route it came from.
		WWW www = new WWW(routeLogin, form.data, HeaderWithAuthToken(form));
		StartCoroutine(HandleResponse(www));
	}

	public void Submit(string auth_token, float score, LeaderboardConstants.LBCategory category, string friendList, string notification_text)
	{
		WWWForm form = new WWWForm();
		form.AddField(LeaderboardConstants.AUTH_TOKEN, auth_token);
		form.AddField(LeaderboardConstants.CATEGORY, category.ToString());
		// Invariant culture keeps a dot as the decimal separator, so 12.5 is sent as "12.5" rather
		// than "12,5".
		form.AddField(LeaderboardConstants.SCORE, score.ToString(System.Globalization.CultureInfo.InvariantCulture));
		form.AddField(LeaderboardConstants.FRIEND_LIST, friendList);
		form.AddField(LeaderboardConstants.NOTIFICATION_TEXT, notification_text);
		
		Debug.Log("Submit: + " + category + " " + score + "\n" + friendList + string.Empty + notification_text);
		WWW www = new WWW(routeSubmit, form.data, HeaderWithAuthToken(form));
		StartCoroutine(HandleResponse(www));
	}
	
	public void FriendScore(string auth_token, string friendList)
	{
		WWWForm form = new WWWForm();
		form.AddField(LeaderboardConstants.AUTH_TOKEN, auth_token);
		form.AddField(LeaderboardConstants.FRIEND_LIST, friendList);
		Debug.Log("FriendScore: + " + friendList);
		WWW www = new WWW(routeFriendScore, form.data, HeaderWithAuthToken(form));
		StartCoroutine(HandleResponse(www));
	}
	
	IEnumerator HandleResponse(WWW www)
	{
		yield return www;

		// Only error-free responses reach LBProfileManager; errors are only logged.
		if (www.error == null)
		{
			Debug.Log(www.text);
			Singleton<LBProfileManager>.instance.HandleResponseFromLeaderboard(www.text);
		}
		else
		{
			Debug.LogError("Response Error " + www.error);
		}
	}

	private Dictionary<string,string> HeaderWithAuthToken(WWWForm form)
	{
		Dictionary<string,string> postHeader = new Dictionary<string, string>();
		// The new dictionary is replaced at once by the form's own header dictionary, which
		// carries the form's content type, and the key header is added to that.
		postHeader = form.headers;
		postHeader[azureApplicationKeyHeader] = azureApplicationKey;
		return postHeader;
	}

}
