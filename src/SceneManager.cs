/*
 * Tracks the current game scene and coordinates loading a battle-map scene with a screen
 * transition. loadScene creates a BattleMapSceneLoader and loads only when both loader and
 * transition are ready. If the loader is not ready, its status callback retries later. If only the
 * transition is not ready, the load waits for OnTransitionIsReadyForLoad. Village, attack and
 * replay GUI scenes are added by name in a coroutine, and scene events reach listeners until
 * OnDestroy or Dispose marks the manager disposed.
 */
using UnityEngine;

using UnityEngine.UI;

using System.Collections;

using UnityEngine.SceneManagement;

using System.Collections.Generic;
 

public class SceneManager : SingletonMono<SceneManager> {

    public const string LoadingScene = "LoadingScene";
    public const string PostDebugScene = "PostDebugScene";
    public const string PreDebugScene = "PreDebugScene";
    public const string BattleMapScene = "BattleMapScene";
    public const string StartScene = "StartScene";
    public const string TutorialScene = "TutorialScene";
    public const string VillageScene = "VillageScene";
    public const string ReplayScene = "ReplayScene";
    public const string AttackScene = "AttackScene";
    public const string ZLogoScene = "Z.LogoScene";

    /// <summary>
    /// Once true, the event-raising on... methods and setStartingTheGame stop notifying listeners.
    /// </summary>
    private bool disposed;

    public delegate void Loading(GameScene newScene);

    public delegate void Closing(GameScene curScene);

    public event Loading OnPreLoadingScene;

    public event Loading OnPostLoadingScene;

    public event Loading OnBattleMapSceneStartLoading;

    public event Closing OnBattleMapStartClosing;

    public event Loading OnBattleMapSceneWasLoaded;

    /// <summary>
    /// True from loadScene until onBattleMapSceneWasLoaded.
    /// </summary>
    bool bLoadingScene;

    GameScene loadingScene;

    private GameScene curScene;

    private BattleMapScene battleMapSceneCached;

    public GameObject battleMapScene;

    public GameObject villageObjs;
    /// <summary>
    /// Cleared after the first battle map finishes loading; it decides which player ID
    /// loadMainPlayerGameState passes.
    /// </summary>
    private bool isLoadingFirstBattleMap;

    private bool startingTheGame;

    public event System.EventHandler<System.EventArgs> OnTransitionComplete;
    public event System.EventHandler<System.EventArgs> OnGameLoaded;


    ScenesTransition transition;

    BattleMapSceneLoader loader;


    public override void Awake() {
        base.Awake();

        isLoadingFirstBattleMap = true;
        // Until a scene loads, the current scene is a village BattleMapScene, so the is... queries
        // work from the start.
        curScene = new BattleMapScene("1", EScene.Village);
        startingTheGame = true;
        battleMapSceneCached = null;
    }    

    public void setTransition(ScenesTransition sceneTransition) {

        transition = sceneTransition;

    }



    public void loadMainPlayerGameState() {
        // The first load passes an empty player ID, and later loads pass the main player's ID.
        string otherPlayerID = string.Empty;

        if (!isLoadingFirstBattleMap) {
            Player player = Singleton<DataPersistent>.Instance.getMainPlayer();
            otherPlayerID = player.getPlayerInfo().getPlayerID();
        }

        loadScene(new BattleMapScene(otherPlayerID, EScene.Village));
    }

    public void loadVillageGUI(System.Action onFinishLoadVillageGUI) {
        StartCoroutine(loadSceneCo(VillageScene, onFinishLoadVillageGUI));
    }

    public void loadAttackGUI() {        
         StartCoroutine( loadSceneCo(AttackScene, onBattleMapSceneWasLoaded ));
     }

    public void loadReplayGUI() {
        StartCoroutine(loadSceneCo(ReplayScene, onBattleMapSceneWasLoaded));
    }

    IEnumerator loadSceneCo(string sceneName, System.Action onFinish) {
        // Additive, so the GUI scene joins the open scenes; yielding one frame lets it come into
        // place before onFinish runs.
        UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName,LoadSceneMode.Additive);
        yield return 0;
        if (onFinish != null)
            onFinish();
    }

    public void loadScene(GameScene scene) {

        bLoadingScene = true;

        loadingScene = scene;

        // Replaces any earlier loader reference, and the status callback is wired before any load
        // is tried.
        loader = new BattleMapSceneLoader(this, loadingScene);

        loader.setUpdateStatusCallback(sceneLoaderStateChanged);
        if (OnPreLoadingScene != null)
            OnPreLoadingScene(scene);

        // Readiness is read before startTransition, so a transition started just below is judged
        // by its earlier state.
        bool transitionReadyForLoad = transition.isReadyForLoad();
        bool loaderReadyForLoad = loader.isReadyForLoad();

        if (!transition.isTransitionOn()) {
            startTransition();
        }
        // When both are ready, the scene loads at once and the loader reference is dropped, so
        // sceneLoaderStateChanged is not reached from this request afterward.
        if (transitionReadyForLoad && loaderReadyForLoad) {
            loader.load();
            loader = null;

            transition.finishTransition();

        } else if (!transitionReadyForLoad && loaderReadyForLoad) {
            transition.OnTransitionIsReadyForLoad += HandleOnTransitionIsReadyForLoad;
            transition.getReadyForLoad();
        }
        
    }

    public void startTransition() {
        transition.startTransition();
    }
    /// <summary>
    /// Unsubscribes itself after loading, so each wait triggers one load.
    /// </summary>
    void HandleOnTransitionIsReadyForLoad(object sender, System.EventArgs e) {

        loader.load();
        loader = null;
        transition.OnTransitionIsReadyForLoad -= HandleOnTransitionIsReadyForLoad;
        transition.finishTransition();

    }

    void sceneLoaderStateChanged(BattleMapSceneLoader.State state) {

        // A bad request shows an error and falls back to loading the main player's village.
        if (loader.isReqInBadState()) {
            string msj = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_INVALID_BATTLEMAP_RECEIVED);
            SingletonMono<BothGUIManager>.Instance.showMessage(msj, Color.red);
            loadMainPlayerGameState();

        } else if (loader.isReadyForLoad()) {

            if (transition.isReadyForLoad()) {

                loader.load();
                loader = null;

                transition.finishTransition();

            } else {
                transition.OnTransitionIsReadyForLoad += HandleOnTransitionIsReadyForLoad;
                transition.getReadyForLoad();
            }
        }
    }


    public void clickInGoHome() {
        if (isLoadingScene()) {
            // The callback is detached before cancel, so the cancelled loader cannot start a load;
            // the main player's state is then loaded in every case.
            loader.setUpdateStatusCallback(null);
            loader.cancel();
            loader = null;
        } else if (isVillage()) {
            transition.getReadyForLoad();
        } else {
        }

        Debug.Log("============================");
        loadMainPlayerGameState();
    }

    public void onBattleMapSceneStartLoading(GameScene newScene) {

        if (!disposed && OnBattleMapSceneStartLoading != null)
            OnBattleMapSceneStartLoading(newScene);
    }

    public void onBattleMapStartClosing(GameScene newScene) {

        if (!disposed && OnBattleMapStartClosing != null)
            OnBattleMapStartClosing(curScene);
    }


    /// <summary>
    /// Listeners get OnBattleMapSceneWasLoaded before touch is enabled and the loading flags clear,
    /// and OnPostLoadingScene after. Both receive curScene, not loadingScene.
    /// </summary>
    public void onBattleMapSceneWasLoaded() {

        if (!disposed) {
            if (OnBattleMapSceneWasLoaded != null)
                OnBattleMapSceneWasLoaded(curScene);

            SingletonMono<TouchController>.Instance.setEnabled(true);

            bLoadingScene = false;

            isLoadingFirstBattleMap = false;

            if (OnPostLoadingScene != null)
                OnPostLoadingScene(curScene);

            loadingScene = null;
        }
    }
    public GameScene getCurScene() {
        return curScene;
    }

    public void setCurScene(GameScene newScene) {
        curScene = newScene;
    }

    public void setBattleMapSceneCached(BattleMapScene other) {
        battleMapSceneCached = other;
    }

    public bool isBattleMapSceneCached(BattleMapScene other) {
        // A match needs both the same scene type and the same player ID.
        return battleMapSceneCached != null && battleMapSceneCached.sceneType == other.sceneType && battleMapSceneCached.playerID == other.playerID;
    }

    public bool isMainPlayerBattleMapSceneCached() {
        return battleMapSceneCached != null &&
                   battleMapSceneCached.sceneType == EScene.Village;
    }

    public string getCurSceneBattleMapName() {
        // The explicit cast throws if the current scene is not a BattleMapScene.
        return ((BattleMapScene)curScene).playerID;
    }


    public string getCurScenePlayerID() {
        return ((BattleMapScene)curScene).playerID;
    }

    public bool isVillage() {
        return curScene.isVillage();
    }

    public bool isAttack() {
        return curScene.isAttack();
    }

    public bool isAttackOrReplay() {
        return curScene.isAttackOrReplay();
    }

    public bool isScout() {
        return curScene.isScout();
    }

    public bool isReplay() {
        return curScene.isReplay();
    }

    public bool isLoadingScene() {
        return bLoadingScene;
    }

    public GameScene getLoadingScene() {
        return loadingScene;
    }

    /// <summary>
    /// Sets only the flag; loadingScene and the loader are left as they are.
    /// </summary>
    public void setLoadingScene(bool loadingScene) {
        bLoadingScene = loadingScene;
    }

    public bool isLoadingTheFirstBattleMap() {
        return isLoadingFirstBattleMap;
    }

    public bool isStartingTheGame() {
        return startingTheGame;
    }

    public void setStartingTheGame(bool sGame) {
        startingTheGame = sGame;
        // Each call that clears the flag raises OnGameLoaded with null event args, unless
        // disposed.
        if (!startingTheGame && !disposed && OnGameLoaded != null) {
            OnGameLoaded(this, null);
        }
    }

    public ScenesTransition getTransition() {
        return transition;
    }


    public void Dispose() {
        OnDestroy();
    }

    /// <summary>
    /// Clears the scene and transition listeners once. OnGameLoaded stays subscribed, but
    /// setStartingTheGame stops raising it once disposed is set.
    /// </summary>
    void OnDestroy() {
        if (!disposed) {
            OnPreLoadingScene = null;
            OnPostLoadingScene = null;

            OnBattleMapSceneStartLoading = null;
            OnBattleMapStartClosing = null;
            OnBattleMapSceneWasLoaded = null;

            OnTransitionComplete = null;
        }
        disposed = true;
    }

    public bool isTransitionOn() {
        return transition.isTransitionOn();
    }

    public void onTransistionComplete() {
        if (OnTransitionComplete != null)
            OnTransitionComplete(this, null);
    }
}
