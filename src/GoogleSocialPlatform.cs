/*
 * Adapts Google Play Games to the game's ISocialPlatform. Initialize must run first; it enables
 * saved games and activates Play Games as Unity's Social implementation. Authenticate skips the
 * sign-in flow when the local user is already signed in, and UnAuthenticate signs out.
 */
using System;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class GoogleSocialPlatform : ISocialPlatform
{
    public void Initialize()
    {
		PlayGamesPlatform.DebugLogEnabled = false;
		var config = new PlayGamesClientConfiguration.Builder()
			.EnableSavedGames()
			.Build();
		PlayGamesPlatform.InitializeInstance(config);
		PlayGamesPlatform.Activate();
    }

    public string GetPlatformName()
    {
        return "googleplayid";
    }
    public void Authenticate(Action<bool> callback)
    {
        if (Social.localUser.authenticated)
        {
            // An already signed-in user gets the callback synchronously with true.
            callback(true);
        }
        else
        {
            Social.localUser.Authenticate(callback);
        }
    }


    public void UnAuthenticate()
    {
        PlayGamesPlatform.Instance.SignOut();
    }
}
