/*
 * Gathers app-wide device helpers on one singleton component: it fetches the current UTC time from
 * a web server's Date header, maps the system language to a code, opens store and Facebook pages,
 * shares an image through an Android share chooser, and schedules local notifications when the app
 * pauses. The time fetch crosses threads. The response callback stores its result in
 * fetchedResult, and Update then hands it to OnFUUtilityTimeFetched on the main thread, or reports
 * failure after the timeout. Notification delays go through GetDelayInMinutes, which uses
 * ConvertToNotificationDate to move each fire time into the 09:00–23:00 window.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using System;
using System.Net;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using Soomla;
using HyperspaceTeam.JsonTable;
using HyperspaceTeam.TrackedTable;
using Tacticsoft;
using GameAnalyticsSDK;
using System.Text;
using System.Linq;
using System.Collections.Generic;

public class FUUtilityManager : FUSingleton<FUUtilityManager>
{
	/// <summary>
	/// PlayerPrefs key holding the bundle version stored by SaveRateVersion.
	/// </summary>
	private const string RATED_VERSION = "RATED_VERSION";
	/// <summary>
	/// PlayerPrefs key read by GetDeviceToken; a missing key yields an empty string.
	/// </summary>
	private const string DEVICE_TOKEN = "DEVICE_TOKEN";

    //09:00 - 23:00
	private TimeSpan startTimeSpan = new TimeSpan (9,0,0);
	private TimeSpan endTimeSpan = new TimeSpan (23,0,0);

    /// <summary>
    /// Seconds Update waits for a response before reporting failure.
    /// </summary>
    private float timeout = 5f;
    /// <summary>
    /// True only while a request is outstanding; SendOutTimeResult clears it, and from then on
    /// Update ignores any late result.
    /// </summary>
    private bool shouldCheckTimeout;
    private float timeoutCounter;
    // Set by the web callback's thread; Update hands it on.
    private Tuple<bool, DateTime> fetchedResult;

	private float iOSVersion;

	private FUUtilityManager.FUUtilityTimeFetchedDelegate OnFUUtilityTimeFetched;
	public delegate void FUUtilityTimeFetchedDelegate(bool success, DateTime UTCTime);

	public FUUtilityManager.ImageSharedFinishedDelegate OnImageSharedFinished;
	public delegate void ImageSharedFinishedDelegate(bool shared);
	private Dictionary<string,string> languageMap;

    public FUUtilityManager()
    {
		// Keys are SystemLanguage enum names as produced by Application.systemLanguage.ToString();
		// both Chinese and ChineseSimplified map to "hans".
		languageMap = new Dictionary<string,string>()
        {  
		    {"English", "en"},
		    {"Japanese", "ja"},
		    {"Chinese", "hans"},
		    {"ChineseSimplified", "hans"},
		    {"ChineseTraditional", "hant"},
		    {"German", "de"},
		    {"Portuguese", "pt"}
        };
    }

	void Start ()
	{
		iOSVersion = -1.0f;
		// Takes the last space-separated word of the OS string. If it does not parse, TryParse
		// writes 0, replacing the -1 set above.
		var v = SystemInfo.operatingSystem.Split (' ').Last ();
		float.TryParse(v, out iOSVersion);
	}
	#region Internet Time

	/// <summary>
	/// The response arrives on a thread-pool callback, while Update counts the timeout and reports
	/// the result on the main thread.
	/// </summary>
	public void GetUTCTimeASyncFromHeadRequest()
	{
        // The target comes from the GAME_SERVER_URL environment variable, with a fixed site as
        // fallback; only the response's Date header is used.
        HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(System.Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "http://www.microsoft.com");

		//set counter to 0
		timeoutCounter = 0;
		shouldCheckTimeout = true;
		// Cleared so that a result left over from an earlier request cannot be delivered for this
		// one.
		fetchedResult = null;
        webRequest.BeginGetResponse(new AsyncCallback(FinishWebRequest), webRequest);

	}

	void Update()
	{
		// Read once into a local because the callback thread may write the field between the null
		// check and the use.
		var fetched = fetchedResult;
		if (fetched != null && shouldCheckTimeout)
		{
			fetchedResult = null;
			SendOutTimeResult(fetched.Item1, fetched.Item2);
		}
		if (shouldCheckTimeout) 
		{
			timeoutCounter+= Time.deltaTime;
			// After timeout seconds without a result, failure is reported with the device's own
			// UTC time, and SendOutTimeResult stops further counting.
			if(timeoutCounter>timeout)
			{
				//time out
				Debug.Log ("ServerTime - Time out");
				SendOutTimeResult(false,DateTime.UtcNow);
			}
		}
	}

	/// <summary>
	/// Runs on a thread-pool thread, so it only stores the result for Update to deliver. A non-OK
	/// status stores nothing, which leaves Update to report a timeout.
	/// </summary>
	private void FinishWebRequest(IAsyncResult result)
	{
		bool success = false;
		DateTime dateTime = DateTime.UtcNow;
		try
		{
			HttpWebResponse response = (result.AsyncState as HttpWebRequest).EndGetResponse(result) as HttpWebResponse;
			if( response.StatusCode == HttpStatusCode.OK)
			{   
				string todaysDates = response.GetResponseHeader("Date");
				// The Date header is an HTTP date in GMT. Parsing it with the invariant culture
				// and then calling ToUniversalTime yields UTC.
				dateTime = Convert.ToDateTime(todaysDates, System.Globalization.CultureInfo.InvariantCulture).ToUniversalTime();
				success = true;
				Debug.Log ("ServerTime - Time Fetched");
				fetchedResult = Tuple.Create(success,dateTime);
			}
			response.Close();
		}
		catch(System.Exception)
		{
			// Any failure, such as having no network, is stored as unsuccessful with the local
			// clock's UTC time.
			Debug.Log ("ServerTime - No Internet Exception");
			fetchedResult = Tuple.Create(false,DateTime.UtcNow);
		}
		
	}

	/// <summary>
	/// Resets the timeout state before the callback runs, so one request produces at most one
	/// report.
	/// </summary>
	void SendOutTimeResult(bool success, DateTime dateTime)
	{
		timeoutCounter=0;
		shouldCheckTimeout = false;
		if (OnFUUtilityTimeFetched != null) 
		{
			Debug.Log ("ServerTime - success:"+success+" time:"+dateTime);
			OnFUUtilityTimeFetched(success, dateTime);
		}
	}
	#endregion
	public string GetBestSupportedLanguage()
	{
		var sysLang = Application.systemLanguage.ToString();
		// Falls back to "en" when the system language has no entry, for example French.
		var languageCode = "en";

		if (languageMap.ContainsKey(sysLang))
		{
			languageCode = languageMap [sysLang];
		}
		return languageCode;
	}
    /// <summary>
    /// Times from 09:00 to 23:00 inclusive are kept. Earlier times move to 09:00 the same day, and
    /// later ones to 09:00 the next day. Example: 07:30 becomes 09:00 the same day, 23:30 becomes
    /// 09:00 the next day, and 23:00 stays as it is.
    /// </summary>
    public DateTime ConvertToNotificationDate(DateTime targetDate)
    {
        var timeOffset = targetDate.TimeOfDay;
			
        if (timeOffset < startTimeSpan)
        { 
            targetDate = targetDate.Date + startTimeSpan;
        }
		else if (timeOffset > endTimeSpan)
        {
            targetDate = targetDate.Date.AddDays(1) + startTimeSpan;
        }

		return targetDate;
    }

	public float GetiOSVersion()
	{
		return iOSVersion;
	}

	public float GetAppVersion()
	{
		float version;		
		// A version with more than one dot, such as "1.2.3", does not parse, and 0 is returned.
		float.TryParse(TrackedBundleVersion.Current.version,out version);
		return version;
	}

	public void RateUsInStore(string appID)
	{
        string url = string.Empty;
        url = "http://play.google.com/store/apps/details?id=" + appID;
		
		if (url.Length > 0)
			Application.OpenURL (url);
	}

	/// <summary>
	/// Opens the same Google Play details link as RateUsInStore.
	/// </summary>
	public void OpenAppInStore(string appID)
	{
        string url = string.Empty;
        url = "http://play.google.com/store/apps/details?id=" + appID;
		
		if (url.Length > 0)
			Application.OpenURL (url);
	}

    /// <summary>
    /// True once SaveRateVersion has stored any non-empty version string.
    /// </summary>
    public bool IsCurrentVersionRated()
	{		
		var version = PlayerPrefs.GetString (RATED_VERSION);
		return version.Length > 0;
	}
	
	public void SaveRateVersion()
	{
		PlayerPrefs.SetString (RATED_VERSION, TrackedBundleVersion.Current.version);
	}

	public void OpenFacebookLike(string pageName)
	{
		Application.OpenURL ("https://www.facebook.com/" + pageName);
	}

	void OnApplicationPause (bool didPause)
	{
		ConfigNotificationOnApplicationPause (didPause);
	}

	/// <summary>
	/// Pausing schedules notifications when the player has them enabled; resuming clears every
	/// pending local notification.
	/// </summary>
	void ConfigNotificationOnApplicationPause (bool didPause)
	{
		if (didPause) {
			bool isNotificationOn = Singleton<GameValueManager>.instance.GetBool (GameValueManager.GameValueType.IS_NOTIFICATION_ENABLED);
            bool canSendNotification = true;
            if (isNotificationOn && canSendNotification) {
                ScheduleLocalNotification ();
			}
		} else {
			NativeToolkit.ClearAllLocalNotifications ();
		}
	}

	private void ScheduleLocalNotification ()
	{
        // Delays are in minutes, 5760 for four days and 20160 for fourteen, and are then shifted
        // into the allowed hours.
        var intervalMins1 = 60 * 24 * 4;  //4 days
        var intervalMins2 = 60 * 24 * 14;  //14 days

        intervalMins1 = GetDelayInMinutes (intervalMins1);
        intervalMins2 = GetDelayInMinutes (intervalMins2);

		var giftTime = Singleton<ETCGiftManager>.instance.GetNextGiftSeconds ();

        var notificationDict = Singleton<NotificationManager>.instance.dictionary;

		var inactiveLists = notificationDict[NotificationManager.NotificationType.Inactive];
		// The two picks are independent, so both notifications may get the same text. The Inactive
		// list must be non-empty, or the indexing fails.
		var rand1 = UnityEngine.Random.Range (0, inactiveLists.Count);
		var inactiveData01 = inactiveLists [rand1];

		var rand2 = UnityEngine.Random.Range (0, inactiveLists.Count);
		var inactiveData02 = inactiveLists [rand2];

        // Ids 1, 2 and 3 keep the three scheduled notifications distinct.
        NativeToolkit.ScheduleLocalNotification (inactiveData01.title, inactiveData01.description, 1, intervalMins1, inactiveData01.sound, false, "ic_notification", "ic_notification_large");
		NativeToolkit.ScheduleLocalNotification (inactiveData02.title, inactiveData02.description, 2, intervalMins2, inactiveData02.sound, false, "ic_notification", "ic_notification_large");

		// A gift time of 0 means no gift notification is scheduled. Otherwise the seconds are
		// rounded up to minutes, so 90 s becomes 2, and intervalSec holds minutes from here on.
		if (giftTime != 0f) 
		{
			var intervalSec = Mathf.CeilToInt(giftTime / 60f);
			intervalSec = GetDelayInMinutes(intervalSec);

			var giftLists = notificationDict[NotificationManager.NotificationType.Gift];
			var rand = UnityEngine.Random.Range (0, giftLists.Count);
			var giftData = giftLists [rand];

			NativeToolkit.ScheduleLocalNotification (giftData.title, giftData.description, 3, intervalSec, giftData.sound, false, "ic_notification", "ic_notification_large");
		}
	}

	/// <summary>
	/// Returns the minutes from now until now plus minutes, after that end time is moved into
	/// 09:00–23:00. Example: at 23:30, a 5760-minute delay lands at 23:30 four days on, moves to
	/// 09:00 the following morning, and returns 6330.
	/// </summary>
	private int GetDelayInMinutes (int minutes)
	{
		DateTime from = System.DateTime.Now;
		DateTime to = System.DateTime.Now.AddMinutes (minutes);
		to = FUSingleton<FUUtilityManager>.instance.ConvertToNotificationDate (to);

		TimeSpan difference = to.Subtract (from);
		return System.Convert.ToInt32 (difference.TotalMinutes);
	}

    public string GetDeviceToken ()
    {
        return PlayerPrefs.GetString (DEVICE_TOKEN,string.Empty);
    }
    
    #region Share on Camera
    
    /// <summary>
    /// A null or empty path returns without invoking OnImageSharedFinished. Every other call takes
    /// the Android path.
    /// </summary>
    public void ShareImageByActivities(string imagePath, string message)
    {
        if (imagePath == null ||  imagePath.Length == 0) {
            return;
        }
        Debug.Log("ShareImageByActivities img path:" + imagePath + "   message:" + message);
        
        ShareOnAndroid(imagePath,message);
    }
    
    /// <summary>
    /// Builds an ACTION_SEND intent with the message as text and, only if the file exists, the
    /// image as a file URI stream, then starts a chooser from the current Unity activity.
    /// </summary>
    private void ShareOnAndroid(string imagePath, string message)
    {
        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject ("android.content.Intent");
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
        intentObject.Call<AndroidJavaObject>("setType", "image/*");
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), message);
        
        AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
        AndroidJavaObject uriObject = new AndroidJavaObject("java.io.File", imagePath);
        AndroidJavaObject uriStaticObject = uriClass.CallStatic<AndroidJavaObject>("fromFile", uriObject);
        
        //check if the file is exist
        bool exist = uriObject.Call<bool>("exists");
        Debug.Log ("ShareOnAndroid File exist : "+exist);
        if (exist) {
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriStaticObject);
        }
        
        AndroidJavaClass unity = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
        var currentActivity = unity.GetStatic<AndroidJavaObject> ("currentActivity");
        var chooser = intentClass.CallStatic<AndroidJavaObject> ("createChooser", intentObject, "Share the image with ...?");
        currentActivity.Call ("startActivity", chooser);
		
        // Reports true as soon as the chooser starts, not when the user completes a share.
        if (OnImageSharedFinished != null) {
            OnImageSharedFinished(true);
        }      

    }
    private static void ShareOniOS(string imagePath, string message)
    {
    }
    #endregion
}
