/*
 * Static helpers for time text, random picks, decimal rounding, nearest-value lookup and screen
 * positions; nothing is kept between calls.
 */
using UnityEngine;
using System;

/// <summary> Math helpers </summary>
public class PYMath {
	#region METHODS ==========================================================================
	/// <summary>
	/// Days are dropped: 3725 seconds gives 01:02:05, and 90000 seconds gives 01:00:00.
	/// </summary>
	public static string TimeString(int timeInSeconds, string format = "{0:D2}:{1:D2}:{2:D2}") {
		TimeSpan time = TimeSpan.FromSeconds(timeInSeconds);
		return string.Format(format, time.Hours, time.Minutes, time.Seconds);
	}

	public static float RandomDirection() {
		// Draws above 0.5 give 1, and all others give -1.
		return ((UnityEngine.Random.Range(0,1f) > 0.5f) ? 1 : -1);
	}

	public static int RandomInt(int min, int max) {
		// The integer Range excludes its upper bound, so the +1 makes max reachable.
		return UnityEngine.Random.Range (min, max + 1);
	}

	public static float RoundToDecimalPlaces(float value, int decimalPlaces) {
		// For 3.14159 with 2 places: scaled to 314.159, rounded to 314, then divided back to 3.14.
		float multiplier = Mathf.Pow(10, decimalPlaces);
		return Mathf.RoundToInt(value * multiplier) / multiplier;
	}

	public static float CeilToDecimalPlaces(float value, int decimalPlaces) {
		float multiplier = Mathf.Pow(10, decimalPlaces);
		return Mathf.CeilToInt(value * multiplier) / multiplier;
	}
	
	public static float FloorToDecimalPlaces(float value, int decimalPlaces) {
		float multiplier = Mathf.Pow(10, decimalPlaces);
		return Mathf.FloorToInt(value * multiplier) / multiplier;
	}
	
	public static double Clamp(double value, double min, double max) {
		return (value < min) ? min : (value > max) ? max : value;
	}

	public static double Lerp(double value1, double value2, double amount) {
		return value1 + (value2 - value1) * amount;
	}

	public static double FloorToDecimalPlaces(double value, int decimalPlaces) {
		double multiplier = Mathf.Pow(10, decimalPlaces);
		return System.Math.Floor(value * multiplier) / multiplier;
	}
	
	/// <summary> Returns the next pow based on n </summary>
	public static int NearestPow(int n, int pow) {
		// For n 5 with pow 2: the log ratio is 2.32, its ceiling is 3, and the result is 8.
		return (int)Mathf.Pow (pow, Mathf.Ceil(Mathf.Log(n) / Mathf.Log (pow)));
	}

	/// <summary>Return the nearest value based on x </summary>
	public static int NearestValue(int[] a, int x) {

		// Binary search over a, taken as sorted ascending, stepping toward whichever of a[mid] and
		// a[mid+1] lies closer to x; ties go right.
		int low = 0, high = a.Length - 1;        //  to binary search on the array
		while (low < high) 
		{
			int mid = (high+low)/2;    //  what's the middle point?

			int one = Mathf.Abs(a[mid]-x);           //  difference of the middle value
			int two = Mathf.Abs(a[mid+1]-x);         //  compared to x
			if (two <= one)        //  If the difference is less than (Or higher than)
				low = mid+1;      //  you found what you're looking for
			else
				high = mid;
		}

		return a[high];
	}
	#endregion

	#region weighted random selector
	public static int RandomIndexWithWeights(float[] weights) {

		float total = 0;
		// Returns the first index whose running total passes rand: weights 0.2, 0.5, 0.3 with rand
		// 0.6 give 1.
		float rand = UnityEngine.Random.Range(0f, 1f);
		for (int n = 0; n < weights.Length; n++) {
			float weight = weights[n];
			total += weight;


			if (total > rand) {
				return n;
			}
		}

		return weights.Length;
	}
	#endregion


	public static Vector3 ScreenToLocalPosition(Camera cam, Vector3 screenPosition) {
		// The camera's local z sets the depth for ScreenToWorldPoint; x and y are then negated.
		screenPosition.z = cam.transform.localPosition.z;
		Vector3 localPosition = cam.ScreenToWorldPoint(screenPosition);

		localPosition.x *= -1;
		localPosition.y *= -1;
		return localPosition;
	}
}
