/*
 * Holds shared string names: the save file names and avatar folder, server result codes, route
 * names, and the keys of the form fields that LeaderboardClient posts. It also defines the score
 * category enum, whose ToString name is the value Submit sends.
 */
using UnityEngine;

public class LeaderboardConstants {

	public static readonly string PROFILE_DAT_NAME = "profile.dat";
	public static readonly string FRIENDS_DAT_NAME = "friends.dat";
	public static readonly string AVATARS_FOLDER = "Avatars";

	public static readonly string SERVER_OK = "1800";
	public static readonly string SERVER_INVALID_AUTH_TOKEN = "1801";
	public static readonly string SERVER_INVALID_PARAMETERS = "1802";
	public static readonly string SERVER_ERROR = "1803";
	public static readonly string SERVER_USER_NOT_FOUND = "1804";

	public static readonly string LOGIN = "login";
	public static readonly string SUBMIT = "submit";
	public static readonly string FRIENDSCORE = "friendscore";

	public static readonly string CODE = "code";
	public static readonly string RESPONSE = "response";
	public static readonly string DATA = "data";

	public static readonly string RANK = "rank";
	public static readonly string FB_ID = "fb_id";
	public static readonly string NAME = "name";
	public static readonly string AUTH_TOKEN = "auth_token";
	public static readonly string IMAGE = "image";
	public static readonly string RANK_SCORES = "rank_scores";
	public static readonly string SCORE = "score";
	public static readonly string CATEGORY = "category";
	public static readonly string FRIEND_LIST = "friend_list";
	public static readonly string NOTIFICATION_TEXT = "notification_text";

	public enum LBCategory
	{
		/// <summary>
		/// Submit sends the member name, such as "Test", not its number 1.
		/// </summary>
		Default = 0,
		Test = 1,
	}

}
