/*
 * The main player's showdowns: a small bracket of players (ShowdownModel row = the player's bracket) who attack
 * each other's villages once each while it runs. A player whose town hall reaches SHOWDOWN_TOWNHALL_LEVEL_REQ and
 * who has won MaxEnterStarsShowdown stars in multiplayer battles (Tournament passes them on) can join
 * (ShowdownJoin -> CMD.ShowdownJoin(bracket), answered with the showdown as ShowdownLogData.Read reads it) and,
 * while it still waits for players, leave (ShowdownLeave -> CMD.ShowdownLeave(id); the stars are given back).
 * While joined it asks the server for the showdown's board (CMD.ShowdownLeaderboard(id)) every POLL_SEC seconds as
 * long as it waits for players, on every return to the village, and when its complete time passes. A finished
 * showdown gives the bracket's gems and crowns for the player's place (0 = first; the gems sent with
 * CMD.AddResource), moves the player one bracket up or down (ShowdownModel.GemsPromotionStateAt), goes to the front
 * of History and leaves IsAnyShowdownFinishDetails true until the result has been shown.
 *
 * Game state "show": {"c":current showdown or absent, "h":[finished showdowns, newest first],
 *   "es":stars towards entering, "fd":1 while a finished showdown's result waits to be shown}; the entry stars and
 *   the finish flag are also kept with SaveSys.
 * PropertyChanged names: "CurrentShowdown" (joined, left, started or finished), "RequestingData", "EnterStars",
 *   "FinishDetails".
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Prot2D.Game;
using SimpleJSON;
using UnityEngine;

public class Showdown : INotifyPropertyChanged
{
	public const int ENTER_STARS = 6;          // multiplayer stars won to enter a showdown
	public const float POLL_SEC = 5f;          // how often a showdown waiting for players is asked for
	public const int MAX_HISTORY = 20;
	public const float RETRY_SEC = 30f;        // wait before asking again for a showdown that did not come

	private const string SAVE_ENTER_STARS = "SHOWDOWN_ENTER_STARS";
	private const string SAVE_FINISH_DETAILS = "SHOWDOWN_FINISH_DETAILS";

	public event PropertyChangedEventHandler PropertyChanged;

	private Player _player;
	private ShowdownLog _current;
	private List<ShowdownLog> _history = new List<ShowdownLog>();
	private ShowdownLeaderboard _leaderboard;
	private ShowdownBattleLogLeaderboard _battleLogLeaderboard;
	private ShowdownPlayerAttackOrder _attackOrder;
	private bool _requestingData;
	private bool _refreshing;
	private int _enterStars;
	private bool _finishDetails;
	private int _plannerId = -1;
	private bool _sceneListener;
	private bool _disposed;

	public Showdown(Player player)
	{
		_player = player;
		_leaderboard = new ShowdownLeaderboard(this);
		_battleLogLeaderboard = new ShowdownBattleLogLeaderboard(this);
		_attackOrder = new ShowdownPlayerAttackOrder(this);
	}

	//---------------------------------------------------------------------------------------------

	public void Read(JSONNode node)
	{
		SaveSys save = Singleton<SaveSys>.Instance;
		_enterStars = readInt(node, "es", save.getString(SAVE_ENTER_STARS, "0"));
		_finishDetails = readInt(node, "fd", save.getString(SAVE_FINISH_DETAILS, "0")) != 0;

		// A player who has no bracket yet starts in the first one
		PlayerInfo info = _player.getPlayerInfo();
		if (info != null && string.IsNullOrEmpty(info.getBracket()))
		{
			ShowdownModel[] brackets = BaseModel<ShowdownModel>.getAllExcelRows();
			if (brackets != null && brackets.Length > 0)
			{
				info.setBracket(brackets[0].Name);
			}
		}

		_history.Clear();
		_current = null;
		if (node != null)
		{
			JSONArray history = node["h"].AsArray;
			for (int i = 0; history != null && i < history.Count && _history.Count < MAX_HISTORY; i++)
			{
				_history.Add(new ShowdownLog(history[i]));
			}

			JSONNode current = node["c"];
			if (current != null && current["id"].AsInt > 0)
			{
				setCurrent(new ShowdownLog(current));
			}
		}

		if (!_sceneListener)
		{
			_sceneListener = true;
			SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onSceneLoaded;
		}
	}

	public void Dispose()
	{
		_disposed = true;
		stopPlanner();
		if (_sceneListener)
		{
			_sceneListener = false;
			SceneManager scenes = SingletonMono<SceneManager>.InstanceNoNCreating;
			if (scenes != null)
			{
				scenes.OnBattleMapSceneWasLoaded -= onSceneLoaded;
			}
		}
		_battleLogLeaderboard.Dispose();
		PropertyChanged = null;
	}

	//---------------------------------------------------------------------------------------------

	public Player Player
	{
		get { return _player; }
	}

	public ShowdownLog Current
	{
		get { return _current; }
	}

	// Finished showdowns, the newest first
	public List<ShowdownLog> History
	{
		get { return _history; }
	}

	public ShowdownLeaderboard ShowdownLeaderboard
	{
		get { return _leaderboard; }
	}

	public ShowdownBattleLogLeaderboard ShowdownBattleLogLeaderboard
	{
		get { return _battleLogLeaderboard; }
	}

	public ShowdownPlayerAttackOrder ShowdownPlayerAttackOrder
	{
		get { return _attackOrder; }
	}

	// A join or leave is waiting for the server's answer
	public bool RequestingData
	{
		get { return _requestingData; }
	}

	public bool ReachesMinTownhallLevelRequired
	{
		get { return Singleton<BuildingManager>.Instance.getMainBaseLevel() >= globalInt("SHOWDOWN_TOWNHALL_LEVEL_REQ", 1); }
	}

	public bool IsJoininedShowdown
	{
		get { return _current != null; }
	}

	public int EnterStarsShowdown
	{
		get { return _enterStars; }
	}

	public int MaxEnterStarsShowdown
	{
		get { return ENTER_STARS; }
	}

	public bool CanEnterShowdown
	{
		get { return !IsJoininedShowdown && !_requestingData && _enterStars >= ENTER_STARS && ReachesMinTownhallLevelRequired; }
	}

	// A finished showdown whose result has not been shown yet
	public bool IsAnyShowdownFinishDetails
	{
		get { return _finishDetails && _history.Count > 0; }
	}

	public void ResetFinishShowdownStatus()
	{
		setFinishDetails(false);
	}

	// Stars won in a multiplayer battle count towards entering
	public void AddStarsToEnterShowdown(int stars)
	{
		if (stars <= 0 || IsJoininedShowdown || _enterStars >= ENTER_STARS)
		{
			return;
		}
		setEnterStars(Math.Min(_enterStars + stars, ENTER_STARS));
	}

	//---------------------------------------------------------------------------------------------
	// Join and leave

	public void ShowdownJoin()
	{
		if (_disposed || !CanEnterShowdown)
		{
			return;
		}
		setRequestingData(true);
		Client.sendCmd(CMD.ShowdownJoin, onJoined, _player.getPlayerInfo().getBracket());
	}

	private void onJoined(ClientAction action)
	{
		if (_disposed)
		{
			return;
		}
		JSONNode node = action.success() ? JSONNode.Parse(action.Response.Result, false) : null;
		if (node != null && node["id"].AsInt > 0)
		{
			setEnterStars(0);
			_attackOrder = new ShowdownPlayerAttackOrder(this);
			setCurrent(new ShowdownLog(node));
			setRequestingData(false);
			notify("CurrentShowdown");
		}
		else
		{
			setRequestingData(false);
		}
	}

	public void ShowdownLeave()
	{
		if (_disposed || _current == null || _requestingData)
		{
			return;
		}
		if (_current.IsStarted)
		{
			SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_TEXT_CANT_LEAVE_SHOWDOWN_STARTED, Color.red);
			return;
		}
		setRequestingData(true);
		Client.sendCmd(CMD.ShowdownLeave, onLeft, _current.Data.Id.ToString());
	}

	private void onLeft(ClientAction action)
	{
		if (_disposed)
		{
			return;
		}
		if (action.success())
		{
			setCurrent(null);
			setEnterStars(ENTER_STARS);
			setRequestingData(false);
			notify("CurrentShowdown");
		}
		else
		{
			setRequestingData(false);
		}
	}

	//---------------------------------------------------------------------------------------------
	// Following the current showdown

	private void setCurrent(ShowdownLog log)
	{
		_current = log;
		schedule();
	}

	// The next look at the current showdown: soon while it waits for players, at its end once it has started
	private void schedule(bool retry = false)
	{
		stopPlanner();
		if (_current == null || _disposed)
		{
			return;
		}
		GlobalTimePlanner planner = SingletonMono<GlobalTimePlanner>.Instance;
		double wait = _current.IsWaitingForPlayers ? POLL_SEC : Math.Max(0, planner.remainingTimeSec((double)_current.Data.CompleteCt));
		if (retry)
		{
			wait = Math.Max(wait, RETRY_SEC);
		}
		_plannerId = AdminID.getNextValidID();
		planner.createAndRegisterTimePlanerNow(_plannerId, wait, new Battle(onPlannerComplete), 1f, 1f);
	}

	private void stopPlanner()
	{
		if (_plannerId >= 0)
		{
			GlobalTimePlanner planner = SingletonMono<GlobalTimePlanner>.InstanceNoNCreating;
			if (planner != null)
			{
				planner.unRegisterPlanner(_plannerId);
			}
			_plannerId = -1;
		}
	}

	private void onPlannerComplete()
	{
		_plannerId = -1;
		refresh();
	}

	private void onSceneLoaded(GameScene scene)
	{
		if (!isAlive())
		{
			return;
		}
		if (scene != null && scene.isVillage())
		{
			refresh();
		}
	}

	// Asks the server how the current showdown stands
	private void refresh()
	{
		if (!isAlive() || _current == null || _refreshing)
		{
			return;
		}
		_refreshing = true;
		int id = _current.Data.Id;
		Client.sendCmd(CMD.ShowdownLeaderboard, delegate(ClientAction action) { onRefreshed(action, id); }, id.ToString());
	}

	private void onRefreshed(ClientAction action, int id)
	{
		_refreshing = false;
		if (!isAlive() || _current == null || _current.Data.Id != id)
		{
			return;
		}

		JSONNode node = action.success() ? JSONNode.Parse(action.Response.Result, false) : null;
		if (node == null || node["id"].AsInt != id)
		{
			schedule(true);
			return;
		}

		bool wasStarted = _current.IsStarted;
		_current.update(node);
		bool ended = _current.IsFinished || (_current.IsStarted && SingletonMono<GlobalTimePlanner>.Instance.isComplete(_current.Data.CompleteCt));
		if (ended)
		{
			finish();
			return;
		}

		schedule();
		if (wasStarted != _current.IsStarted)
		{
			notify("CurrentShowdown");
		}
	}

	// The showdown is over: rewards for the place, the bracket moves, and it goes to the history
	private void finish()
	{
		ShowdownLog finished = _current;
		ShowdownLogData data = finished.Data;
		ShowdownModel bracket = ShowdownLog.findBracket(data.Bracket);
		if (bracket != null)
		{
			int gems = bracket.GemsRewardAt(data.Position);
			if (gems > 0)
			{
				_player.getResourceManager().modifyCurrentValue(EResource.GEMS, gems, null);
				Client.sendCmd(CMD.AddResource, CMDExtensions.sharedObjCMD, "0", "0", gems.ToString(), "0");
			}

			int crowns = bracket.CrownsRewardAt(data.Position);
			if (crowns > 0)
			{
				PlayerInfo info = _player.getPlayerInfo();
				info.setCrowns(info.getCrowns() + crowns);
			}

			int promotion = ShowdownModel.GemsPromotionStateAt(data.Position, finished.MaxPlayers, true, bracket);
			ShowdownModel next = promotion > 0 ? bracket.Next() : promotion < 0 ? bracket.Previous() : null;
			if (next != null)
			{
				_player.getPlayerInfo().setBracket(next.Name);
			}
		}

		_history.Insert(0, finished);
		while (_history.Count > MAX_HISTORY)
		{
			_history.RemoveAt(_history.Count - 1);
		}
		setCurrent(null);
		setFinishDetails(true);
		notify("CurrentShowdown");
	}

	//---------------------------------------------------------------------------------------------

	// Still the main player's showdown (a reload makes another player)
	private bool isAlive()
	{
		if (_disposed)
		{
			return false;
		}
		DataPersistent persistent = Singleton<DataPersistent>.InstanceNoNCreating;
		if (persistent != null && persistent.getMainPlayer() != null && persistent.getMainPlayer() != _player)
		{
			Dispose();
			return false;
		}
		return true;
	}

	private void setRequestingData(bool on)
	{
		if (_requestingData == on)
		{
			return;
		}
		_requestingData = on;
		notify("RequestingData");
	}

	private void setEnterStars(int stars)
	{
		if (_enterStars == stars)
		{
			return;
		}
		_enterStars = stars;
		Singleton<SaveSys>.Instance.setString(SAVE_ENTER_STARS, stars.ToString(), SaveSys.Mode.LocalAndServer);
		notify("EnterStars");
	}

	private void setFinishDetails(bool on)
	{
		if (_finishDetails == on)
		{
			return;
		}
		_finishDetails = on;
		Singleton<SaveSys>.Instance.setString(SAVE_FINISH_DETAILS, on ? "1" : "0", SaveSys.Mode.LocalAndServer);
		notify("FinishDetails");
	}

	private void notify(string property)
	{
		if (PropertyChanged != null)
		{
			PropertyChanged(this, new PropertyChangedEventArgs(property));
		}
	}

	private static int globalInt(string name, int defaultValue)
	{
		GlobalsModel global = BaseModel<GlobalsModel>.getAllExcelRows() != null ? BaseModel<GlobalsModel>.FindByName(name, 1) : null;
		return global != null ? global.NumberValue : defaultValue;
	}

	private static int readInt(JSONNode node, string key, string fallback)
	{
		if (node != null && node[key] != null)
		{
			return node[key].AsInt;
		}
		int value;
		return int.TryParse(fallback, out value) ? value : 0;
	}
}
