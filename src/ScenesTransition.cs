/*
 * The cover between two battle maps: its clouds close over the screen, the new map is loaded behind
 * them and they open again. It registers itself with SceneManager, which asks it whether a map can be
 * loaded now (the clouds are closed) and tells it when the load has finished.
 *
 * It starts closed: the first battle map is loaded behind the loading screen. A scene load that starts
 * while another one has not finished drops the first one (OnTransitionCanceled).
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ScenesTransition : MonoBehaviour
{
    public enum State { Open, Closing, Closed, Opening }

    public class StateArgs : EventArgs
    {
        public State state;

        public StateArgs(State state)
        {
            this.state = state;
        }
    }

    // seconds the clouds take to close or open, when this object makes its own clouds
    private const float CLOUDS_TRAVEL_SEC = 0.5f;

    public event EventHandler OnTransitionIsReadyForLoad;
    public event EventHandler<StateArgs> OnTransitionStateChanged;
    public event EventHandler OnTransitionCanceled;

    public CloudsController _clouds;

    private State state;
    private bool sceneLoading;
    private SceneManager sceneManager;

    //---------------------------------------------------------------------------------------------

    void Awake()
    {
        if (_clouds == null)
        {
            _clouds = GetComponentInChildren<CloudsController>();
        }
        if (_clouds == null)
        {
            _clouds = createClouds();
        }
        _clouds.OnCloudsComplete += handleOnCloudsComplete;

        state = State.Closed;

        sceneManager = SingletonMono<SceneManager>.Instance;
        sceneManager.setTransition(this);
        sceneManager.OnPreLoadingScene += handleOnPreLoadingScene;
        sceneManager.OnPostLoadingScene += handleOnPostLoadingScene;
    }

    // The clouds as a scene would hold them: a child with a black cover and an icon
    private CloudsController createClouds()
    {
        GameObject cloudsObj = new GameObject("Clouds");
        cloudsObj.transform.SetParent(transform, false);

        GameObject black = new GameObject("Black");
        black.transform.SetParent(cloudsObj.transform, false);
        Image blackImg = black.AddComponent<Image>();
        blackImg.color = Color.black;

        GameObject icon = new GameObject("Icon");
        icon.transform.SetParent(cloudsObj.transform, false);
        Image iconImg = icon.AddComponent<Image>();

        CloudsController clouds = cloudsObj.AddComponent<CloudsController>();
        clouds.blackImg = blackImg;
        clouds.iconImg = iconImg;
        clouds._timeToRemove = CLOUDS_TRAVEL_SEC;
        return clouds;
    }

    //---------------------------------------------------------------------------------------------

    public bool isReadyForLoad()
    {
        return state == State.Closed;
    }

    public bool isTransitionOn()
    {
        return state != State.Open;
    }

    public CloudsController getCloudsController()
    {
        return _clouds;
    }

    // Closes the clouds (from open or opening)
    public void startTransition()
    {
        if (state == State.Open || state == State.Opening)
        {
            setState(State.Closing);
            _clouds.closeClouds();
        }
    }

    // Raises OnTransitionIsReadyForLoad once the clouds are closed, closing them when they are not
    public void getReadyForLoad()
    {
        if (state == State.Closed)
        {
            raiseReadyForLoad();
        }
        else
        {
            startTransition();
        }
    }

    // The new map is loaded: the clouds open
    public void finishTransition()
    {
        if (state == State.Closed || state == State.Closing)
        {
            setState(State.Opening);
            _clouds.openClouds();
        }
    }

    //---------------------------------------------------------------------------------------------

    private void handleOnCloudsComplete(bool open)
    {
        if (open)
        {
            if (state == State.Opening)
            {
                setState(State.Open);
                sceneManager.onTransistionComplete();
            }
        }
        else if (state == State.Closing)
        {
            setState(State.Closed);
            raiseReadyForLoad();
        }
    }

    private void handleOnPreLoadingScene(GameScene newScene)
    {
        bool dropped = sceneLoading;
        sceneLoading = true;
        if (dropped && OnTransitionCanceled != null)
        {
            OnTransitionCanceled(this, EventArgs.Empty);
        }
    }

    private void handleOnPostLoadingScene(GameScene newScene)
    {
        sceneLoading = false;
    }

    private void raiseReadyForLoad()
    {
        if (OnTransitionIsReadyForLoad != null)
        {
            OnTransitionIsReadyForLoad(this, EventArgs.Empty);
        }
    }

    private void setState(State newState)
    {
        state = newState;
        if (OnTransitionStateChanged != null)
        {
            OnTransitionStateChanged(this, new StateArgs(state));
        }
    }

    void OnDestroy()
    {
        if (_clouds != null)
        {
            _clouds.OnCloudsComplete -= handleOnCloudsComplete;
        }
        if (sceneManager != null)
        {
            sceneManager.OnPreLoadingScene -= handleOnPreLoadingScene;
            sceneManager.OnPostLoadingScene -= handleOnPostLoadingScene;
        }
        OnTransitionIsReadyForLoad = null;
        OnTransitionStateChanged = null;
        OnTransitionCanceled = null;
    }
}
