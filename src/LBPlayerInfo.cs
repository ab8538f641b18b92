/*
 * Flat display record for one leaderboard row, copied from an LBUser together with its
 * Default-category score.
 */
using UnityEngine;

public class LBPlayerInfo
{
	public string fb_id = null;
	public bool   isMyself = false;
	public string name = null;
	public float  score = 0.0f;
	public string image = null; //local image file path

	public LBPlayerInfo()
	{
		
	}

	public LBPlayerInfo( LBUser user, bool isMyself)
	{
		// for easier UI
		fb_id = user.fb_id;
		this.isMyself = isMyself;
		name = user.displayName;

		// The key is the enum name, which is how SubmitToLeaderboard stores scores; a user without
		// that key shows 0.
		if (user.rank.ContainsKey(LeaderboardConstants.LBCategory.Default.ToString()))
		{
			score = user.rank[LeaderboardConstants.LBCategory.Default.ToString()];
		}
		else 
		{
			score = 0.0f;
		}

		image = user.imagePath;
	}

	public override string ToString()
	{
		return string.Format("me:{0} name:{1} score:{2}", isMyself, name, score);
	}
}
