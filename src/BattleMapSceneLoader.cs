/*
 * Switches the game from its current scene to a battle map scene. The constructor decides whether
 * data is ready. If the target is the cached scene and the first battle map is not loading, state
 * becomes ReqArrived at once. Otherwise it subscribes to BattleMapRefresh.OnReqArrived and sends a
 * request, staying in WaitForRequest until the reply moves it to ReqArrived or RequestInBadState.
 * load then swaps the scene: it reuses the cached map, or clears, reopens and synchronously loads
 * it, and finally changes the GUI and reaches Complete. cancel detaches and marks LoadCancel.
 */
using System;
using Prot2D.Game;
using UnityEngine;

public class BattleMapSceneLoader
{
    protected BattleMapRefresh battleMapRefresh;
    protected GameScene curScene;
    protected GameScene newScene;
    protected bool registered;
    protected int reqId;

    public enum State { WaitForRequest, ReqArrived, RequestInBadState, Complete, LoadCancel };
    protected State state;

    protected SceneManager sceneManager;

    /// <summary>
    /// The callback is usually set after construction, so the state set inside the constructor is
    /// not reported through it; read it with getState.
    /// </summary>
    protected Action<State> updateStatusCallback;

    public BattleMapSceneLoader(SceneManager sceneManager, GameScene newScene)
    {
        this.newScene = newScene;
        this.sceneManager = sceneManager;

        bool requestIsBusy = sceneManager.isLoadingTheFirstBattleMap();
        // When the first battle map is loading, the && short-circuits, so the cache is never
        // consulted and a request is always sent.
        bool cached = !requestIsBusy && sceneManager.isBattleMapSceneCached((BattleMapScene)newScene);


        if (cached) // check cache
        {
            setState(State.ReqArrived);
        }
        else
        {
            setState(State.WaitForRequest);
            // registered records that the handler is attached, so that cancel, the handler itself
            // or load detach it exactly once.
            registered = true;
            battleMapRefresh = BattleMap.Instance.getBattleMapRefresh();
            battleMapRefresh.OnReqArrived += handleOnReqArrived;
            reqId = battleMapRefresh.request(newScene);
        }
    }

    public void setUpdateStatusCallback(Action<State> updateStatusCallback)
    {
        this.updateStatusCallback = updateStatusCallback;
    }

    public void setState(State state)
    {
        this.state = state;

        if (updateStatusCallback != null)
            updateStatusCallback(state);
    }

    public State getState()
    {
        return state;
    }

    public bool isReadyForLoad()
    {
        return state == State.ReqArrived;
    }

    public bool isReqInBadState()
    {
        return state == State.RequestInBadState;
    }

    public void cancel()
    {
        if (registered)
        {
            battleMapRefresh.OnReqArrived -= handleOnReqArrived;
        }

        // On the cached path battleMapRefresh is never assigned, so no request exists to cancel
        // and only the state changes.
        if (battleMapRefresh != null)
            battleMapRefresh.cancel(reqId);

        setState(State.LoadCancel);
    }

    /// <summary>
    /// Detaches itself on the first reply. The result counts only while still in WaitForRequest; a
    /// reply arriving in any other state leaves the state unchanged.
    /// </summary>
    void handleOnReqArrived(ClientAction clientAction)
    {
        BattleMapRefresh battleMapRefresh = BattleMap.Instance.getBattleMapRefresh();
        battleMapRefresh.OnReqArrived -= handleOnReqArrived;
        registered = false;

        bool success = clientAction.success();
        if (state == State.WaitForRequest)
        {
            if (success)
                setState(State.ReqArrived);
            else
                setState(State.RequestInBadState);
        }
    }

    /// <summary>
    /// Data is loaded, and Complete reached, only when the state is ReqArrived (or the scene is
    /// cached). Calling this earlier clears and reopens the map without loading it.
    /// </summary>
    public void load()
    {
        GameScene curScene = sceneManager.getCurScene();

        bool firstBattleMap = sceneManager.isLoadingTheFirstBattleMap();
        if (!firstBattleMap)
        {
            sceneManager.onBattleMapStartClosing(newScene);
        }

        this.curScene = curScene;

        // The cached path skips clearing, reopening and the synchronous load, and reuses the map
        // already in memory.
        if (!firstBattleMap && sceneManager.isBattleMapSceneCached((BattleMapScene)newScene))
        {
            sceneManager.onBattleMapSceneStartLoading(newScene);
            sceneManager.setCurScene(newScene);
            onCompletehandler();
        }
        else
        {
            if (!firstBattleMap)
                clearAll();
            
            sceneManager.onBattleMapSceneStartLoading(newScene);
            sceneManager.setCurScene(newScene);
            
            initAll();
            
            // Only Village and Scout scenes are stored as the cached scene. Any other type
            // overwrites the cache with an empty EScene.None scene.
            if (newScene.sceneType == EScene.Village || newScene.sceneType == EScene.Scout)
                sceneManager.setBattleMapSceneCached((BattleMapScene)newScene);
            else
                sceneManager.setBattleMapSceneCached(new BattleMapScene(string.Empty, EScene.None));
            
            if(getState() == State.ReqArrived)
            {
                if (registered)
                {
                    registered = false;
                    battleMapRefresh.OnReqArrived -= handleOnReqArrived;
                }
                battleMapRefresh.loadBattleMapSync();
                onCompletehandler();
            }
        }
    }

    /// <summary>
    /// On the first battle map, the current scene is stamped with the main player's id and becomes
    /// the cached scene. At game start into a village only the loaded notification is sent; every
    /// other case goes through updateGUI.
    /// </summary>
    void onCompletehandler()
    {
        if (SceneManager.Instance.isLoadingTheFirstBattleMap())
        {
            ((BattleMapScene)SceneManager.Instance.getCurScene()).setPlayerID(Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID());
            sceneManager.setBattleMapSceneCached((BattleMapScene)SceneManager.Instance.getCurScene());
        }

        bool firstTimeStartGame = sceneManager.isStartingTheGame();

        if (firstTimeStartGame && newScene.isVillage())
        {
            sceneManager.onBattleMapSceneWasLoaded();
        }
        else
            updateGUI(curScene, newScene);

       setState(State.Complete);
    }

    void clearAll()
    {
        SingletonMono<BattleMap>.Instance.onGameClose();
        Singleton<BuildingManager>.Instance.onGameClose();
    }

    void initAll()
    {
        SingletonMono<BattleMap>.Instance.onGameOpen();
    }

    /// <summary>
    /// Picks the teardown and GUI for each current/new scene pair. For example, Scout to Attack
    /// destroys "AttackObjects", unloads "AttackScene", hides the village objects and loads the
    /// attack GUI. Pairs not listed, such as Attack to Replay, reach the final else and only report
    /// that the map was loaded.
    /// </summary>
    void updateGUI(GameScene curScene, GameScene newScene)
    {
        EScene curSceneType = curScene.sceneType;
        EScene newSceneType = newScene.sceneType;

        if (newSceneType == EScene.Attack || newSceneType == EScene.Scout)
        {
            if (curSceneType == EScene.Attack || curSceneType == EScene.Scout)
            {
                UnityEngine.Object.DestroyImmediate(GameObject.Find("AttackObjects"));
                UnityEngine.SceneManagement.SceneManager.UnloadScene("AttackScene");
            }

            // Village objects stay visible when scouting and are hidden for an attack.
            bool villageObjsSetActive = (newSceneType == EScene.Scout);
            sceneManager.villageObjs.SetActive(villageObjsSetActive);

            sceneManager.loadAttackGUI();
        }
        else if (curSceneType == EScene.Scout && newScene.sceneType == EScene.Village)
        {
            UnityEngine.Object.DestroyImmediate(GameObject.Find("AttackObjects"));
            sceneManager.villageObjs.SetActive(true);
            sceneManager.onBattleMapSceneWasLoaded();
        }
        else if (curSceneType == EScene.Village && newSceneType == EScene.Replay)
        {
            sceneManager.villageObjs.SetActive(false);
            sceneManager.loadReplayGUI();
        }
        else if (curSceneType == EScene.Replay && newSceneType == EScene.Replay)
        {
            UnityEngine.Object.DestroyImmediate(GameObject.Find("ReplayObjects"));
            sceneManager.loadReplayGUI();
        }
        else if (curSceneType == EScene.Village && newScene.sceneType == EScene.Village)
        {
            sceneManager.onBattleMapSceneWasLoaded();
        }
        else if (curSceneType == EScene.Replay && newScene.sceneType == EScene.Village)
        {
            UnityEngine.Object.DestroyImmediate(GameObject.Find("ReplayObjects"));
            sceneManager.villageObjs.SetActive(true);
            sceneManager.onBattleMapSceneWasLoaded();
        }
        else if (curSceneType == EScene.Attack && newScene.sceneType == EScene.Village)
        {
            UnityEngine.Object.DestroyImmediate(GameObject.Find("AttackObjects"));
            sceneManager.villageObjs.SetActive(true);
            sceneManager.onBattleMapSceneWasLoaded();
        }
        else
            sceneManager.onBattleMapSceneWasLoaded();
    }
}
