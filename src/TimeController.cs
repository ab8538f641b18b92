/*
 * Tracks how long the app spent offline and when a new day begins, using the Date header of HTTP
 * responses as the current UTC time. Initialize restores persisted state from encrypted
 * PlayerPrefs and starts a request. OfflineBegin and OfflineEnd record the offline period, and the
 * end triggers another fetch. Requests try each server in turn, with Update counting down a
 * timeout and moving on when it expires. A successful response sets shouldClaim, and the next
 * Update may raise OnNewDay and OnClaimOfflineTime from the fetched time.
 */
using UnityEngine;
using System;
using System.Net;
using SimpleJSON;

/// <summary> Use this to get current (Universal) Time even when offline by using an outside time server </summary>
public class TimeController : Singleton<TimeController> {

	public delegate void delegateOnOfflineBegin(DateTime utc_local);
	public delegate void delegateOnOfflineEnd(float offlineDuration);
	public delegate void delegateOnOfflineTimeDidFetch(float offlineDuration);
	public delegate void delegateOnNewDay();
	public static string JSON_KEY_OFFLINE_DID_START = "OFFLINE_DID_START";
	public static string JSON_KEY_OFFLINE_START_TIME = "OFFLINE_START_TIME";
	public static string JSON_KEY_OFFLINE_DURATION = "OFFLINE_DURATION";
	public static string JSON_KEY_TIME_LAST_DAY = "TIME_LAST_DAY";

	public delegateOnOfflineBegin OnOfflineBegin;
	public delegateOnOfflineEnd OnOfflineEnd;
	public delegateOnOfflineTimeDidFetch OnClaimOfflineTime;
	public delegateOnNewDay OnNewDay;

	public bool isOnline {get; private set;}

	private bool isReady = false;
	private DateTime lastDay;
	private DateTime offlineStartTime;
	private float offlineDuration;
	private bool offlineDidStart;

	private DateTime day;
	private int timeServerIndex;
	/// <summary>
	/// In milliseconds; Update subtracts frame time from timeoutCounter, where -1 means no request
	/// is being timed.
	/// </summary>
	private int timeout = 3000;
	private int timeoutCounter = -1;
	private bool shouldClaim;
	private HttpWebRequest request;

	public string dataKey = "TIME_DATA";
	public string encryptionKey = "ENCRYPTION_KEY_PLACEHOLDER";
	/// <summary>
	/// Uses only GAME_SERVER_URL when that environment variable is set, and otherwise three public
	/// websites; only the Date header of their responses is read.
	/// </summary>
	string[] timeServers = System.Environment.GetEnvironmentVariable("GAME_SERVER_URL") is string server ? new string[] { server } : new string[] { "http://www.google.com", "http://www.apple.com", "http://www.microsoft.com"};
	#region METHODS =========================================================	
	
	/// <summary>
	/// Initialize the controller! this will call all the time-related methods to get the current time or offline duration
	/// </summary>
	public void Initialize() {
		// Until this runs, OfflineBegin and OfflineEnd return without effect.
		isReady = true;
		GetData ();
		
		// Get the time!
		GetTimeAsync();
	
	}

	#region data saving =========================================================
	void SaveData() {
		JSONClass jController = new JSONClass ();
		jController [JSON_KEY_OFFLINE_DID_START] = offlineDidStart ? Boolean.TrueString : Boolean.FalseString;
		jController [JSON_KEY_OFFLINE_DURATION] = offlineDuration.ToString ();
		jController [JSON_KEY_TIME_LAST_DAY] = lastDay.ToString ();
		jController [JSON_KEY_OFFLINE_START_TIME] = offlineStartTime.ToString ();

		// The JSON is encrypted with encryptionKey before storing, and GetData must decrypt it
		// with the same key.
		string json = StringCipher.Encrypt (jController.ToString(), encryptionKey);
		PlayerPrefs.SetString (dataKey, json);
	}

	void GetData() {
		JSONNode jController = new JSONClass();
		var data = PlayerPrefs.GetString (dataKey);
		if (!string.IsNullOrEmpty (data)) {
			jController = JSON.Parse (StringCipher.Decrypt (data, encryptionKey));
		}

		if (jController != null) {
			// A missing or unparsable entry makes TryParse leave its default: false, 0 or
			// DateTime.MinValue.
			Boolean.TryParse (jController [JSON_KEY_OFFLINE_DID_START], out offlineDidStart);
			Single.TryParse (jController [JSON_KEY_OFFLINE_DURATION], out offlineDuration);
			DateTime.TryParse (jController [JSON_KEY_TIME_LAST_DAY], out lastDay);
			DateTime.TryParse (jController [JSON_KEY_OFFLINE_START_TIME], out offlineStartTime);
		}
	}
	#endregion
	#region OFFLINE =========================================================
	public void OfflineBegin() {
		if (!isReady)
			return;
		CheckOfflineBegin ();
		SaveData ();
	}
	public void OfflineEnd() {
		if (!isReady)
			return;
		CheckOfflineEnd ();
	}
	void CheckOfflineBegin() {
		isOnline = false;
		offlineDidStart = true;
		offlineStartTime = DateTime.UtcNow;

		if (OnOfflineBegin != null) {
			OnOfflineBegin (offlineStartTime);
		}
	}
	void CheckOfflineEnd() {
		// A second OfflineEnd without a new OfflineBegin does nothing, since the flag is cleared
		// here.
		if (offlineDidStart) {
			offlineDidStart = false;

			// Measured with the local clock; the server fetch started below replaces it in
			// OnGetTimeAsync.
			offlineDuration = (float)(DateTime.UtcNow - offlineStartTime).TotalSeconds;

			if (OnOfflineEnd != null) {
				OnOfflineEnd (offlineDuration);
			}

			//first verify of offline duration time then finally get real time from the server
			GetTimeAsync ();
		}
	}
	#endregion

	#region NEW DAY =========================================================
	void ClaimOfflineTime(float offlineDuration) {
		// Zero or negative durations raise nothing, and a reported duration is reset to 0 here.
		if (offlineDuration > 0) {
			if (OnClaimOfflineTime != null) {
				OnClaimOfflineTime (offlineDuration);
			}
			this.offlineDuration = 0;
		}
	}

	//delay new day check in case time wasn't ready yet 
	void ClaimNewDay(DateTime date) {
		if (IsItNextDay (date, lastDay)) {
			lastDay = date;
			Debug.Log ("Claimed New Day:" + date + " Last Day:" + lastDay);
			if (OnNewDay != null)
				OnNewDay ();
		}
	}

	bool IsItNextDay(DateTime now, DateTime lastSave) {
		// Measured in days: 30 hours since lastDay gives 1.25 and counts as a new day, while 23
		// hours gives 0.96 and does not.
		double secondsSinceLastSave = (now - lastSave).TotalDays; 

		if (secondsSinceLastSave >= 1) {
			return true;
		}

		return false;
	}
	#endregion

	void OnGetTimeAsync(bool success, DateTime now) {
		if (!success) {
			Debug.Log("Failed to get current time, using local time");
			return;
		}

		isOnline = true;
		// Nothing is owed when no offline period was ever recorded.
		offlineDuration = offlineStartTime == DateTime.MinValue ? 0f : (float)(now - offlineStartTime).TotalSeconds;
		day = now;

		// BeginGetResponse callbacks can run off Unity's main thread, so the claims are left for
		// Update to raise.
		shouldClaim = true;
	}

	void GetTimeAsync() {
		timeServerIndex = 0;
		GetTimeAsyncHelper ();
	}

	bool GetTimeAsyncHelper() {
		//try finding the time from the timeServers list
		//once the list has ended, trigger failure and call callback
		if (timeServerIndex < timeServers.Length) {
			return GetTimeAsyncFromServer (timeServers [timeServerIndex]);
		}

		return false;
	}

	bool GetTimeAsyncFromServer(string server) {
		request = WebRequest.Create (server) as HttpWebRequest;

		if (request != null) {
			// Arms the timeout that Update counts down; only one request is timed at a time,
			// because request and the counter are shared.
			timeoutCounter = timeout;
			request.BeginGetResponse (new AsyncCallback (FinishWebRequest), request);
			return true;
		}

		return false;
	}

	void Update() {
		if (timeoutCounter > 0) {
			// At 60 frames per second about 16 ms pass per frame, so 3000 ms expires after roughly
			// 188 frames.
			timeoutCounter -= (int)(Time.deltaTime * 1000);
			if (timeoutCounter < 0) {
				// The timed-out request is dropped first, so its callback is ignored, and aborted.
				HttpWebRequest timedOut = request;
				request = null;
				WebRequestFail ();
				timedOut.Abort ();
			}
		}

		if (shouldClaim) {
			shouldClaim = false;
			ClaimNewDay (day);
			ClaimOfflineTime (offlineDuration);
		}
	}

	void FinishWebRequest(IAsyncResult result) {
		// Responses from a request that timed out or was replaced no longer match request and are
		// ignored.
		if (result.AsyncState != request)
			return;
		timeoutCounter = -1;
		try {
			HttpWebResponse response = (result.AsyncState as HttpWebRequest).EndGetResponse(result) as HttpWebResponse;

			if (response.StatusCode == HttpStatusCode.OK) {
				string dateTimeStr = response.GetResponseHeader ("Date");
				// The HTTP Date header is read with the invariant culture and converted to UTC.
				DateTime dateTime = Convert.ToDateTime(dateTimeStr, System.Globalization.CultureInfo.InvariantCulture).ToUniversalTime();

				WebRequestSuccess (dateTime);
			}
			response.Close ();
		}
		catch {
			WebRequestFail ();
		}
	}

	void WebRequestSuccess(DateTime dateTime) {
		timeServerIndex = 0;
		OnGetTimeAsync (true, dateTime);
	}

	void WebRequestFail() {
		Debug.Log ("ServerTime - No Internet Exception");

		timeServerIndex ++;
		// When every server has failed, failure is reported with the local clock, which
		// OnGetTimeAsync only logs.
		if (!GetTimeAsyncHelper()) {
			OnGetTimeAsync(false, DateTime.UtcNow);
		}
	}
	#endregion
}
