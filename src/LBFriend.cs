/*
 * Leaderboard user built from a social profile, with per-category scores set from server results.
 */
using UnityEngine;
using Soomla.Profile;
using System;

[Serializable]
public class LBFriend: LBUser
{
	public LBFriend( UserProfile profile ): base(profile)
	{
	}

	public void UpdateRank( string category, float score )
	{
		rank[category] = score;
	}

	public override string ToString()
	{
		return "LBFriend: " + base.ToString();
	}
}
