// Stand-in for the social network's SDK (namespace Facebook.Unity): FB and the types its callers use. There is no
// network service behind it: Init succeeds at once, nobody is ever logged in (a log-in request answers "cancelled"),
// and the app and purchase events that the game reports are written to the log.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void FacebookDelegate<T>(T result);

    /// <summary>The answer to a log-in request; whether it logged in is read from FB.IsLoggedIn.</summary>
    public interface ILoginResult
    {
    }

    sealed class CancelledLogin : ILoginResult
    {
    }

    public static class FB
    {
        static bool initialized;
        static bool activated;

        public static bool IsInitialized { get { return initialized; } }

        /// <summary>Always false: there is no account to log in to.</summary>
        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        public static void Init(InitDelegate onInitComplete = null)
        {
            initialized = true;
            if (onInitComplete != null)
                onInitComplete();
        }

        public static void ActivateApp()
        {
            if (!initialized)
            {
                Debug.LogError("FB.ActivateApp: FB.Init() has not been called");
                return;
            }
            activated = true;
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            if (!initialized)
            {
                Debug.LogError("FB.LogInWithReadPermissions: FB.Init() has not been called");
                return;
            }
            AccessToken.CurrentAccessToken = null;
            if (callback != null)
                callback(new CancelledLogin());
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            Debug.Log("FB app event: " + logEvent + (valueToSum.HasValue ? " " + valueToSum.Value : "") + Describe(parameters));
        }

        public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
        {
            Debug.Log("FB purchase: " + logPurchase + " " + currency + Describe(parameters));
        }

        static string Describe(Dictionary<string, object> parameters)
        {
            if (parameters == null || parameters.Count == 0)
                return "";
            StringBuilder sb = new StringBuilder(" {");
            bool first = true;
            foreach (KeyValuePair<string, object> kv in parameters)
            {
                if (!first)
                    sb.Append(", ");
                first = false;
                sb.Append(kv.Key).Append('=').Append(kv.Value);
            }
            return sb.Append('}').ToString();
        }
    }

    public class AccessToken
    {
        /// <summary>The token of the logged-in user; null while nobody is logged in.</summary>
        public static AccessToken CurrentAccessToken { get; internal set; }

        public DateTime ExpirationTime { get; private set; }
    }

    public static class Utilities
    {
        static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>Seconds from 1970-01-01 (UTC) to the given time.</summary>
        public static double TotalSeconds(DateTime dateTime)
        {
            return (dateTime.ToUniversalTime() - Epoch).TotalSeconds;
        }
    }

    /// <summary>Names of the standard app events.</summary>
    public static class AppEventName
    {
        public const string AchievementUnlocked = "fb_mobile_achievement_unlocked";
    }

    /// <summary>Names of the standard app event parameters.</summary>
    public static class AppEventParameterName
    {
        public const string Description = "fb_description";
    }
}
