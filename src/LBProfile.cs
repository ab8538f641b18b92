/*
 * Holds the local player's leaderboard record. It adds a server-issued token to the user data and
 * encodes its scores for outgoing requests. On a login response whose code equals SERVER_OK, it
 * takes fb_id, the token and the whole score map from the data node, then saves through
 * LBProfileManager.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Soomla.Profile;
using SimpleJSON;

[Serializable]
public class LBProfile: LBUser
{
	public string   authToken = null; // provided by leaderboard server

	public LBProfile (UserProfile fbProfile): base(fbProfile)
	{
	}
	// called by LeaderboardProfileManager when "submit" to leaderboard server
	public string GetRankScores()
	{  
		string scores = string.Empty;

		foreach(KeyValuePair<string, float> rankData in rank)
		{
			string category = rankData.Key;
			float  score = rankData.Value;

			// Builds comma-joined category:score pairs in dictionary order; for example, Default
			// 12.5 and Bonus 3 give "Default:12.5,Bonus:3".
			scores += category + ":" + score + ",";
		}

		if (scores.Length > 0)
		{
			// Drops the trailing comma; an empty rank map yields an empty string.
			scores = scores.Remove(scores.Length - 1);
		}

		return scores;
	}

	public void HandleResponseLogin(JSONNode response)
	{
		if (response[LeaderboardConstants.CODE].Value == LeaderboardConstants.SERVER_OK)
		{
			JSONNode data = response[LeaderboardConstants.DATA];
			UpdateProfileByLeaderboard(data);

		}
	}

	public void HandleResponseSubmit(JSONNode response)
	{
	}

	private void UpdateProfileByLeaderboard(JSONNode data)
	{
		if (fb_id != data[LeaderboardConstants.FB_ID].Value)
		{
			Debug.LogError("UpdateProfileByLeaderboard fb_id is not match !!!!!!");
			fb_id = data[LeaderboardConstants.FB_ID].Value;
		}

		if (authToken != data[LeaderboardConstants.AUTH_TOKEN].Value)
		{
			authToken = data[LeaderboardConstants.AUTH_TOKEN].Value;
		}

		// Rank is replaced rather than merged, so categories the server omits are lost locally.
		rank = new Dictionary<string, float>();
		string response = data[LeaderboardConstants.RANK].Value;

		// The text "null" is treated as no rank data, which leaves rank empty.
		if (response != "null")
		{
			foreach (JSONNode rankData in data[LeaderboardConstants.RANK].AsArray)
			{
				string category = rankData[LeaderboardConstants.CATEGORY].Value;
				float  score    = rankData[LeaderboardConstants.SCORE].AsFloat;

				// Entries with an empty category are skipped.
				if (category != null && category.Length > 0)
				{
					rank[category] = score;
				}
			}
		}

		// Save the UserProfile manually
		LBProfileManager.instance.Save();
	}

	public override string ToString()
	{
		return "LBProfile: authToken: " + authToken + base.ToString();
	}
}
