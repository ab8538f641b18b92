// Stand-in for GameAnalytics' native wrapper (analytics; not available here): keeps and prints the design and
// error events it is given.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameAnalyticsSDK
{
	public static class GA_Wrapper
	{
		// "design NAME", "design NAME VALUE" or "error SEVERITY MESSAGE"
		public static readonly List<string> Events = new List<string> ();

		static void Add (string e)
		{
			Events.Add (e);
			Debug.Log ("GameAnalytics: " + e);
		}

		public static void AddDesignEvent (string eventName, float eventValue)
		{
			Add ("design " + eventName + " " + eventValue.ToString (System.Globalization.CultureInfo.InvariantCulture));
		}

		public static void AddDesignEvent (string eventName)
		{
			Add ("design " + eventName);
		}

		// The severity is the game's GA_Error.GAErrorSeverity, which lives in the game's assembly.
		public static void AddErrorEvent (Enum severity, string message)
		{
			Add ("error " + severity + " " + message);
		}
	}
}
