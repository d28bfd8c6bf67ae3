/*
 * The application's life: pause and quit notices for the game, and the reload that throws the
 * running game away and starts the start flow again (as loading the first scene does).
 * reLoading is true from doReload until the first scene is loaded again (the old game's tasks and
 * coroutines stop on it; the new StartGameFlow waits while it is set); quitting is true once the
 * application is closing. Objects read both to skip work while being torn down.
 */
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

public class GameApplication : SingletonMono<GameApplication>
{
	public static bool reLoading;
	public static bool quitting;

	public class GameAppEventArgs : EventArgs
	{
		public bool pause;
		public double pausedSec; // seconds the application stayed paused (0 when pausing)

		public GameAppEventArgs(bool pause, double pausedSec) {
			this.pause = pause;
			this.pausedSec = pausedSec;
		}
	}

	public event EventHandler<GameAppEventArgs> OnAppPauseEvent;
	public event EventHandler OnAppQuitEvent;

	// The start flow's component, found by name: it is built from start tasks of its own, and the
	// application's life does not wait for them.
	private const string START_GAME_FLOW_TYPE = "Prot2D.Loading.StartGameFlow";
	// the first scene of the game (SceneManager.ZLogoScene), where the start flow lives
	private const string FIRST_SCENE = "Z.LogoScene";

	private bool paused;
	private DateTime pausedAt;
	private bool reloadOnUnpause;
	private bool purchasing;
	private bool reloadRunning;

	public override void Awake() {
		base.Awake();
		DontDestroyOnLoad(gameObject);
	}

	//-----------------------------------------------------------------------------------------
	// Pause and quit, sent by the engine

	void OnApplicationPause(bool pauseStatus) {
		if (pauseStatus == paused) {
			return;
		}
		paused = pauseStatus;

		double pausedSec = 0;
		if (pauseStatus) {
			pausedAt = DateTime.UtcNow;
		} else {
			pausedSec = (DateTime.UtcNow - pausedAt).TotalSeconds;
		}

		if (OnAppPauseEvent != null) {
			OnAppPauseEvent(this, new GameAppEventArgs(pauseStatus, pausedSec));
		}

		if (!pauseStatus && reloadOnUnpause) {
			doReload();
		}
	}

	void OnApplicationQuit() {
		quitting = true;
		if (OnAppQuitEvent != null) {
			OnAppQuitEvent(this, EventArgs.Empty);
		}
	}

	//-----------------------------------------------------------------------------------------
	// Reload

	// Asks for a reload once the application runs again (at once when it is not paused).
	public void setReload(bool reload) {
		reloadOnUnpause = reload;
	}

	public bool willReloadOnUnpause() {
		return reloadOnUnpause;
	}

	public bool isPurchasing() {
		return purchasing;
	}

	public void setPurchasing(bool purchasing) {
		this.purchasing = purchasing;
	}

	void Update() {
		if (reloadOnUnpause && !paused) {
			doReload();
		}
	}

	public void doReload() {
		reloadOnUnpause = false;
		if (reloadRunning || quitting) {
			return;
		}
		reloadRunning = true;
		reLoading = true;

		// The listeners belong to objects of the game that goes away.
		OnAppPauseEvent = null;
		OnAppQuitEvent = null;

		// The plain singletons start again empty; the scene objects go with the scene load
		// (this object is kept) and the component singletons are found or made anew.
		resetPlainSingletons();

		UnityEngine.SceneManagement.SceneManager.LoadScene(FIRST_SCENE);
		StartCoroutine(startAgainCo());
	}

	// Once the first scene is loaded again, its start flow runs again.
	private IEnumerator startAgainCo() {
		yield return null;
		reloadRunning = false;
		reLoading = false;
		if (GameObject.Find("StartGameFlow") == null) {
			Type flowType = typeof(GameApplication).Assembly.GetType(START_GAME_FLOW_TYPE);
			new GameObject("StartGameFlow").AddComponent(flowType);
		}
	}

	// Sets Singleton<T>._instance back to null for every class of the game derived from a
	// Singleton<T>.
	private static void resetPlainSingletons() {
		Type[] types = typeof(GameApplication).Assembly.GetTypes();
		for (int i = 0; i < types.Length; i++) {
			for (Type t = types[i].BaseType; t != null; t = t.BaseType) {
				if (t.IsGenericType && !t.ContainsGenericParameters && t.GetGenericTypeDefinition() == typeof(Singleton<>)) {
					FieldInfo field = t.GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic);
					if (field != null) {
						field.SetValue(null, null);
					}
					break;
				}
			}
		}
	}
}
