// Stand-in for the engine's UnityEngine.Social and UnityEngine.SocialPlatforms.ILocalUser. There is no social service
// here: nobody is signed in, authenticating fails, and reporting achievement progress answers false.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    internal sealed class LocalUser : ILocalUser
    {
        public bool authenticated => false;

        public void Authenticate(Action<bool> callback)
        {
            Debug.Log("Social: no social platform here; authentication fails");
            if (callback != null) callback(false);
        }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        private static readonly ILocalUser s_LocalUser = new LocalUser();

        public static ILocalUser localUser => s_LocalUser;

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (callback != null) callback(false);
        }

        public static void ShowAchievementsUI()
        {
            Debug.Log("Social: no achievements UI here (nobody is signed in)");
        }
    }
}
