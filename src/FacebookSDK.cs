/*
 * Wraps the Facebook SDK for app activation, login and purchase logging. Awake initializes the
 * SDK, or only activates the app if the SDK is already initialized. It also subscribes to the save
 * system, so that once saved values arrive, a stored token expiry still in the future triggers an
 * automatic login. A successful login stores the token's expiry in local save data, and that later
 * check reads it.
 */
using Facebook.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;

public class FacebookSDK : SingletonMono<FacebookSDK>
{
    public delegate void BoolOnLogIn(bool success);

    /// <summary>
    /// Callback for the login in progress; each FBLogIn call replaces it.
    /// </summary>
    private BoolOnLogIn _onLogin;
    /// <summary>
    /// Invoked once after the SDK finishes initializing, then cleared so it does not run again.
    /// </summary>
    private event CallWhenInit _toCallwhenInit;

    private delegate void CallWhenInit();

    public override void Awake()
    {
        base.Awake();
        this.init();
    }

    private void init()
    {
        if (!FB.IsInitialized)
        {
            FB.Init(this.initCallBack);
        }
        else
        {
            FB.ActivateApp();
        }
        Singleton<SaveSys>.Instance.OnGetValuesFromServer += this.onLoadSaveSys;
    }

    private void onLoadSaveSys()
    {
        // Written by loginFinish as the token expiry in seconds; it is empty when no login was
        // recorded.
        string expiredStrTime = Singleton<SaveSys>.Instance.getString("FB_EXPIRATION_TIME", string.Empty, SaveSys.Mode.Local);
        if (!string.IsNullOrEmpty(expiredStrTime))
        {
            double expired = double.Parse(expiredStrTime);
            // Only a positive remaining time reuses the session; an expired token leaves the
            // player logged out.
            if (SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec(expired) > 0)
            {
                // The automatic login passes no callback.
                FBLogIn(null);
            }
        }
    }


    private void initCallBack()
    {
        // The app is activated only when initialization actually succeeded.
        if (FB.IsInitialized)
        {
            if (this._toCallwhenInit != null)
            {
                this._toCallwhenInit();
                this._toCallwhenInit = null;
            }
            FB.ActivateApp();
        }
    }

    public void FBEventPurchase(float price, String currency, String type, String id)
    {
        // Purchases reported before initialization are dropped without being logged.
        if (!FB.IsInitialized)
        {
            return;
        }

        var eventParameters = new Dictionary<string, object>();
        eventParameters["fb_content_type"] = type;
        eventParameters["fb_content_id"] = id;
        eventParameters["fb_currency"] = currency;
        FB.LogPurchase(price, "USD", eventParameters);
    }

    void OnDestroy()
    {
    }


    public void FBLogIn(BoolOnLogIn onLogin = null)
    {
        this._onLogin = onLogin;
        FB.LogInWithReadPermissions(new List<string>() { "public_profile", "email", "user_friends" }, this.loginFinish);
    }


    public void FBLogOut()
    {
        FB.LogOut();
    }

    void loginFinish(ILoginResult result)
    {
        if (FB.IsLoggedIn)
        {
            Debug.Log("Expiration: " + Facebook.Unity.Utilities.TotalSeconds(AccessToken.CurrentAccessToken.ExpirationTime));
            Singleton<SaveSys>.Instance.setString("FB_EXPIRATION_TIME",
                        Facebook.Unity.Utilities.TotalSeconds(AccessToken.CurrentAccessToken.ExpirationTime).ToString(),
                        SaveSys.Mode.Local);
        }

        // The callback runs whether or not the login succeeded, and receives the resulting login
        // state.
        if (this._onLogin != null)
        {
            this._onLogin(FB.IsLoggedIn);
        }
    }

    public bool isFBLogin()
    {
        return FB.IsLoggedIn;
    }
}
