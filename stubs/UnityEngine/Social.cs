// Stand-in for UnityEngine.Social and UnityEngine.SocialPlatforms (engine not available here): every call goes to the
// platform installed in Social.Active (PlayGamesPlatform.Activate sets it). Also the import-only namespaces
// SocialPlatforms.GameCenter and Advertisements.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
    }

    public interface IScore
    {
        int rank { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ReportScore(long score, string board, Action<bool> callback);
        void ShowAchievementsUI();
        void ShowLeaderboardUI();
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
    // Placeholder: the namespace is imported, nothing in it is used.
    internal static class GameCenterPlaceholder { }
}

namespace UnityEngine.Advertisements
{
    // Placeholder: the namespace is imported, nothing in it is used.
    internal static class AdvertisementsPlaceholder { }
}

namespace UnityEngine
{
    public static class Social
    {
        public static ISocialPlatform Active { get; set; }
        static ISocialPlatform Platform
        {
            get { if (Active == null) throw new InvalidOperationException("No social platform is active."); return Active; }
        }
        public static ILocalUser localUser => Platform.localUser;
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Platform.ReportProgress(achievementID, progress, callback); }
        public static void ReportScore(long score, string board, Action<bool> callback) { Platform.ReportScore(score, board, callback); }
        public static void ShowAchievementsUI() { Platform.ShowAchievementsUI(); }
        public static void ShowLeaderboardUI() { Platform.ShowLeaderboardUI(); }
    }
}
