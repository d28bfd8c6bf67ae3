/*
 * Switches the showdown panel among its sub-views and records the open one in _section, so Close
 * shuts only that view. RefreshWindow picks the view from the main player's Showdown state, in
 * this order: a forced leaderboard, loading, the townhall requirement, entry, waiting for players,
 * started, or the leaderboard. Except for the forced leaderboard, RefreshWindow subscribes to
 * Showdown PropertyChanged and runs again on CurrentShowdown or RequestingData changes; Close
 * removes that subscription. Call init before use. It hides every view and hooks battle-map scene
 * loads, which clear the forced-leaderboard flag.
 */
using System.ComponentModel;
using UnityEngine;


public class GUIShowdownManagementView : MonoBehaviour
{
	/// <summary>
	/// None means no sub-view is open; Close resets _section to it.
	/// </summary>
	public enum Section
	{
		None,
		ShowdownEnter,
		ShowdownPrestart,
		ShowdownStarted,
		ShowdownLeaderboard,
		ShowdownHistory,
		ShowdownBattleLeaderboard,
		ShowdownLoading,
		ShowdownTownhallRequired
	}

	// Views
	public EnterShowdownView EnterShowdownView;
	public GUIShowdownLeaderboardView ShowdownLeaderboardView;
	public GUIShowdownHistoryView ShowdownHistoryView;
	public GUIShowdownBattleLogLeaderboardView ShowdownBattleLogLeaderboardView;
	public GUIShowdownLoadingView Showdownloading;
	public GUIShowdownTownhallRequiredView ShowdownTownhallReq;
	public GUIShowdownPrestartView ShowdownPreStartView;
	public GUIShowdownStarted ShowdownStartedView;

	// Current
	private Section _section = Section.None;
	private ShowdownLog _battleLogMem;

	// Force
	public bool ForceShowLeaderboard = false;

	/// <summary>
	/// Read-only access to the section that is currently open.
	/// </summary>
	public Section GetSection
	{
		get
		{
			return _section;
		}
	}

	// init
	public void init()
	{
		// Hide ALL
		this.EnterShowdownView.Close();

		// Only the leaderboard, history, battle-log and started views are null-checked; the other
		// four are closed without a check and must be assigned.
		if (ShowdownLeaderboardView != null)
		{
			ShowdownLeaderboardView.Close();
		}

		if (ShowdownHistoryView != null)
		{
			ShowdownHistoryView.Close();
		}

		if (ShowdownBattleLogLeaderboardView != null)
		{
			ShowdownBattleLogLeaderboardView.Close();
		}

		if (ShowdownStartedView != null)
		{
			ShowdownStartedView.Close();
		}

		this.Showdownloading.Close();
		this.ShowdownTownhallReq.Close();
		this.ShowdownPreStartView.Close();

		// Registering
		SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= SceneManager_Instance_OnBattleMapSceneWasLoaded;
		// Removing the handler before adding it keeps repeated init calls from registering it
		// twice.
		SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += SceneManager_Instance_OnBattleMapSceneWasLoaded;
		_section = Section.None;
	}

	private void SceneManager_Instance_OnBattleMapSceneWasLoaded(GameScene newScene)
	{
		// When a battle map loads, the rank dialog stops opening on the showdown, and a pending
		// forced leaderboard is cancelled.
		GUIRankDialog dialogContent = (GUIRankDialog)SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.RankDialog);

		if (dialogContent != null)
		{
			dialogContent.ShowShowdownOnOpenStart = false;
		}

		ForceShowLeaderboard = false;
	}

	// update data
	public void updateData()
	{
		// Go right section
		this.RefreshWindow();
	}

	// Where to go
	private void RefreshWindow()
	{
		// All close
		this.Close();

		// Just check
		Player player = Singleton<DataPersistent>.Instance.getMainPlayer();

		// This branch returns before subscribing, so the forced leaderboard does not redraw itself
		// when the showdown state changes.
		if (ForceShowLeaderboard)
		{
			ShowdownLeaderboardView.Init(player.Showdown.ShowdownLeaderboard);
			ShowdownLeaderboardView.Open(player.Showdown.ShowdownLeaderboard.ShowdownLeaderboardData.ShowdownData);
			_section = Section.ShowdownLeaderboard;
			ForceShowLeaderboard = false;
			return;
		}

		// The Close call at the top removed this handler, so repeated refreshes leave exactly one
		// subscription.
		player.Showdown.PropertyChanged += Player_Showdown_PropertyChanged;

		// A pending data request takes priority over the townhall check and the showdown state.
		if (player.Showdown.RequestingData)
		{
			Showdownloading.Init(player.Showdown);
			Showdownloading.Open();
			_section = Section.ShowdownLoading;
		}

		else if (!player.Showdown.ReachesMinTownhallLevelRequired)
		{
			ShowdownTownhallReq.Init(player.Showdown);
			ShowdownTownhallReq.Open();
			_section = Section.ShowdownTownhallRequired;
		}

		else
		{
			ShowdownLog log = player.Showdown.Current;

			if (log == null)
			{
				// Just enter
				this.EnterShowdownView.Init(player.Showdown);
				this.EnterShowdownView.Open();
				_section = Section.ShowdownEnter;
				return;
			}

			if (log.IsWaitingForPlayers)
			{
				// Is waiting for players to join
				ShowdownPreStartView.Init(player.Showdown);
				ShowdownPreStartView.Open();
				_section = Section.ShowdownPrestart;
				return;
			}

			// When no started view is assigned, a running showdown falls through to the
			// leaderboard with null data.
			if (ShowdownStartedView != null)
			{
				// Showdown has begun
				ShowdownStartedView.Init(player.Showdown);
				ShowdownStartedView.Open();
				_section = Section.ShowdownStarted;
				return;
			}

			ShowdownLeaderboardView.Init(player.Showdown.ShowdownLeaderboard);
			ShowdownLeaderboardView.Open(null);
			_section = Section.ShowdownLeaderboard;
		}
	}

	public void Close()
	{
		Player player = Singleton<DataPersistent>.Instance.getMainPlayer();
		// The handler is removed even when _section is None, which makes Close safe to call
		// repeatedly.
		player.Showdown.PropertyChanged -= Player_Showdown_PropertyChanged;

		switch (_section)
		{
			case Section.ShowdownEnter:
				this.EnterShowdownView.Close();
				break;

			case Section.ShowdownLeaderboard:
				ShowdownLeaderboardView.Close();
				break;

			case Section.ShowdownHistory:
				ShowdownHistoryView.Close();
				break;

			case Section.ShowdownBattleLeaderboard:
				ShowdownBattleLogLeaderboardView.Close();
				break;

			case Section.ShowdownTownhallRequired:
				this.ShowdownTownhallReq.Close();
				break;

			case Section.ShowdownLoading:
				this.Showdownloading.Close();
				break;

			case Section.ShowdownPrestart:
				this.ShowdownPreStartView.Close();
				break;

			case Section.ShowdownStarted:
				ShowdownStartedView.Close();
				break;
		}

		_section = Section.None;
	}

	// Player info updated
	void Player_Showdown_PropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		// Any other property change is ignored.
		if (e.PropertyName == "CurrentShowdown")
		{
			this.RefreshWindow();
		}

		else if (e.PropertyName == "RequestingData")
		{
			this.RefreshWindow();
		}
	}

	// On log more, change section to log
	public void ClickInLogHistory()
	{
		// Close
		this.Close();

		// Open all logs
		Player player = Singleton<DataPersistent>.Instance.getMainPlayer();
		// The history view gets this manager as its parent, so it can navigate back through it.
		ShowdownHistoryView.Init(this, player.Showdown);
		ShowdownHistoryView.Open();
		_section = Section.ShowdownHistory;
	}

	// On log log
	public void ViewDetails(ShowdownLog data)
	{
		// Close
		this.Close();

		Player player = Singleton<DataPersistent>.Instance.getMainPlayer();
		ShowdownLeaderboardView.Init(player.Showdown.ShowdownLeaderboard);
		// Opens the leaderboard with the chosen log's stored data. No change subscription is
		// added, because RefreshWindow is not used here.
		ShowdownLeaderboardView.Open(data.Data);
		_section = Section.ShowdownLeaderboard;
	}

	// Battle log
	public void ClickInBattleLog()
	{
		// Close
		this.Close();

		// Open all logs
		Player player = Singleton<DataPersistent>.Instance.getMainPlayer();
		ShowdownBattleLogLeaderboardView.Init(player.Showdown.ShowdownBattleLogLeaderboard);
		ShowdownBattleLogLeaderboardView.Open(null);
		_section = Section.ShowdownBattleLeaderboard;
		// Flags the next RefreshWindow to show the leaderboard directly; the flag is cleared when
		// it is used or when a battle map loads.
		ForceShowLeaderboard = true;
	}

	// Back
	public void ClickInBack()
	{
		// Back from history returns to the section picked from the live state; from any other
		// section it goes to history.
		if (_section == Section.ShowdownHistory)
		{
			Close();
			RefreshWindow();
		}

		else if (_section == Section.ShowdownBattleLeaderboard)
		{
			ClickInLogHistory();
		}

		else
		{
			ClickInLogHistory();
		}
	}

	private void OnDisable()
	{
		// Closing on disable removes the Showdown subscription while the panel is inactive.
		Close();
	}

	private void OnDestroy()
	{
		// Removes the scene hook added in init, so the scene manager does not call into a
		// destroyed view.
		SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= SceneManager_Instance_OnBattleMapSceneWasLoaded;
	}
}
