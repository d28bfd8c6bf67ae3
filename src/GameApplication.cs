/*
 * The application's life: pause and quit notices for the game, and the reload that throws the
 * running game away and starts the start flow again (as loading the first scene does).
 * reLoading is true from doReload until StartGameFlow has finished all its tasks; quitting is
 * true once the application is closing. Objects read both to skip work while being torn down.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Prot2D.Loading;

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

	// Plain singletons made since the last reload; each entry forgets its instance.
	private static List<Action> singletonResets = new List<Action>();

	private bool paused;
	private DateTime pausedAt;
	private bool reloadOnUnpause;
	private bool purchasing;
	private bool reloadRunning;

	public override void Awake() {
		base.Awake();
		DontDestroyOnLoad(gameObject);
	}

	public static void registerSingletonReset(Action reset) {
		singletonResets.Add(reset);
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
		List<Action> resets = singletonResets;
		singletonResets = new List<Action>();
		for (int i = 0; i < resets.Count; i++) {
			resets[i]();
		}

		UnityEngine.SceneManagement.SceneManager.LoadScene(SceneManager.ZLogoScene);
		StartCoroutine(startAgainCo());
	}

	// Once the first scene is loaded again, its start flow runs again (StartGameFlow sets
	// reLoading back to false when it has finished).
	private IEnumerator startAgainCo() {
		yield return null;
		reloadRunning = false;
		if (GameObject.Find("StartGameFlow") == null) {
			new GameObject("StartGameFlow").AddComponent<StartGameFlow>();
		}
	}
}
