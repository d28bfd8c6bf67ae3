/*
 * The player's sign-in to the platform's games service (through ISocialPlatform): its state, the
 * platform's name and the player's id there (SocialId, "" while nobody is signed in). The start flow
 * signs in silently; the settings sign in or out on the player's request. A player who signed out is
 * not signed in silently again until he asks for it.
 */
using UnityEngine;

public class SocialPlatform : SingletonMono<SocialPlatform>
{
    public enum State { NotAuthenticated, Authenticating, AuthSuccess, AuthFail }

    public delegate void StateChanged(State state);
    public event StateChanged OnStateChanged;

    // PlayerPrefs: "1" once the player signed out by himself
    private const string SIGNED_OUT_KEY = "SOCIAL_SIGNED_OUT";

    private ISocialPlatform platform;
    private bool initialized;
    private State state = State.NotAuthenticated;
    private string socialId = string.Empty;

    public string SocialId
    {
        get { return socialId; }
    }

    //---------------------------------------------------------------------------------------------

    public override void Awake()
    {
        base.Awake();
        platform = new GoogleSocialPlatform();
    }

    // silent: the start flow's sign-in, skipped when the player signed out by himself
    public void Authenticate(bool silent)
    {
        if (silent && PlayerPrefs.GetString(SIGNED_OUT_KEY, "0") == "1")
        {
            return;
        }
        if (state == State.Authenticating || state == State.AuthSuccess)
        {
            return;
        }

        if (!silent)
        {
            PlayerPrefs.DeleteKey(SIGNED_OUT_KEY);
            PlayerPrefs.Save();
        }

        if (!initialized)
        {
            initialized = true;
            platform.Initialize();
        }

        setState(State.Authenticating);
        platform.Authenticate(onAuthenticated);
    }

    private void onAuthenticated(bool success)
    {
        if (success)
        {
            // ISocialPlatform gives no user id, so SocialId stays as it was ("" for a first sign-in)
            setState(State.AuthSuccess);
        }
        else
        {
            socialId = string.Empty;
            Debug.Log("SocialPlatform: nobody signed in to " + PlatformName());
            setState(State.AuthFail);
        }
    }

    public void UnAuthenticate()
    {
        if (initialized)
        {
            platform.UnAuthenticate();
        }
        socialId = string.Empty;
        PlayerPrefs.SetString(SIGNED_OUT_KEY, "1");
        PlayerPrefs.Save();
        setState(State.NotAuthenticated);
    }

    public bool IsAuthenticatedSuccess()
    {
        return state == State.AuthSuccess;
    }

    public State GetState()
    {
        return state;
    }

    public string PlatformName()
    {
        return platform.GetPlatformName();
    }

    //---------------------------------------------------------------------------------------------

    private void setState(State newState)
    {
        state = newState;
        if (OnStateChanged != null)
        {
            OnStateChanged(state);
        }
    }

    void OnDestroy()
    {
        OnStateChanged = null;
    }
}
