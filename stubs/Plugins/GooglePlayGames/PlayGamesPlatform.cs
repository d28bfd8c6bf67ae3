// Stand-in for the games-service plugin (namespaces GooglePlayGames, GooglePlayGames.BasicApi): the platform object
// and its client configuration. There is no games service here: the platform takes its configuration, becomes the
// active one and signs nobody in (the engine's Social.localUser stays unauthenticated).
using UnityEngine;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        static PlayGamesPlatform instance;
        static PlayGamesClientConfiguration configuration;
        static bool active;

        public static bool DebugLogEnabled { get; set; }

        /// <summary>The platform set up by InitializeInstance (one with the default configuration if none was).</summary>
        public static PlayGamesPlatform Instance
        {
            get
            {
                if (instance == null)
                    InitializeInstance(PlayGamesClientConfiguration.DefaultConfiguration);
                return instance;
            }
        }

        PlayGamesPlatform() { }

        public static void InitializeInstance(PlayGamesClientConfiguration config)
        {
            configuration = config;
            if (instance == null)
                instance = new PlayGamesPlatform();
            if (DebugLogEnabled)
                Debug.Log("PlayGamesPlatform: initialized (saved games " + (config.EnableSavedGames ? "on" : "off") + ")");
        }

        /// <summary>Makes this the platform behind Social; returns it.</summary>
        public static PlayGamesPlatform Activate()
        {
            PlayGamesPlatform platform = Instance;
            active = true;
            if (DebugLogEnabled)
                Debug.Log("PlayGamesPlatform: activated");
            return platform;
        }

        /// <summary>Nobody is signed in, so there is nothing to sign out of.</summary>
        public void SignOut()
        {
            if (DebugLogEnabled)
                Debug.Log("PlayGamesPlatform: sign out");
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
        public static readonly PlayGamesClientConfiguration DefaultConfiguration = new Builder().Build();

        readonly bool enableSavedGames;

        PlayGamesClientConfiguration(Builder builder)
        {
            enableSavedGames = builder.savedGames;
        }

        public bool EnableSavedGames { get { return enableSavedGames; } }

        public class Builder
        {
            internal bool savedGames;

            public Builder EnableSavedGames()
            {
                savedGames = true;
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration(this);
            }
        }
    }
}
