/*
 * The main player's league tournament. A player who is in no tournament enters one by winning stars in
 * multiplayer battles (BattleAttackMode calls AddStarsToEnterTournament): at MaxEnterStarsTournament stars the
 * player joins the tournament of the current league (CMD.TournamentJoin(leagueTid, leagueLevel), answered with the
 * tournament as TournamentData.Read reads it). While joined, the stars won in a row make the win streak, which gives
 * extra crowns per star (GetWinStreakCrownsBonus); a battle without stars ends it. When the tournament's complete
 * time passes, its final board (CMD.TournamentLeaderboard) gives the player's place (0 = first); the first three places
 * earn the league's gems (sent with CMD.AddResource), the tournament moves to the front of History and
 * IsAnyTournamentFinishDetails stays true until the result has been shown. PvP stars also count towards the
 * showdown's entry (Showdown.AddStarsToEnterShowdown).
 *
 * Game state "tour": {"c":current tournament or absent, "h":[finished tournaments, newest first],
 *   "ws":win streak, "es":stars towards entering, "fd":1 while a finished tournament's result waits to be shown}.
 * The win streak, the entry stars and the finish flag are also kept with SaveSys.
 * PropertyChanged names: "CurrentTournament", "WinStreak", "EnterStars", "FinishDetails".
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Prot2D.Game;
using SimpleJSON;
using UnityEngine;

public class Tournament : INotifyPropertyChanged
{
	public const int ENTER_STARS = 3;                    // stars won to enter a tournament
	public const int STARS_PER_STREAK_STEP = 3;          // streak stars for one more bonus crown per star
	public const int MAX_STREAK_STEPS = 5;               // most bonus crowns per star
	public const int MIN_PLAYERS_PROMOTION_DEMOTION = 10;
	public const int MAX_HISTORY = 20;
	public const float RETRY_SEC = 30f;                  // wait before asking again for a board that did not come

	private const string SAVE_WIN_STREAK = "TOURNAMENT_WIN_STREAK";
	private const string SAVE_ENTER_STARS = "TOURNAMENT_ENTER_STARS";
	private const string SAVE_FINISH_DETAILS = "TOURNAMENT_FINISH_DETAILS";

	public event PropertyChangedEventHandler PropertyChanged;

	private Player _player;
	private TournamentData _current;
	private List<TournamentData> _history = new List<TournamentData>();
	private TournamentLeaderboard _leaderboard;
	private int _winStreak;
	private int _enterStars;
	private bool _finishDetails;
	private bool _joining;
	private bool _finishing;
	private int _finishPlannerId = -1;
	private bool _disposed;

	public Tournament(Player player)
	{
		_player = player;
		_leaderboard = new TournamentLeaderboard(this);
	}

	//---------------------------------------------------------------------------------------------

	public void Read(JSONNode node)
	{
		SaveSys save = Singleton<SaveSys>.Instance;
		_winStreak = readInt(node, "ws", save.getString(SAVE_WIN_STREAK, "0"));
		_enterStars = readInt(node, "es", save.getString(SAVE_ENTER_STARS, "0"));
		_finishDetails = readInt(node, "fd", save.getString(SAVE_FINISH_DETAILS, "0")) != 0;

		_history.Clear();
		_current = null;
		if (node == null)
		{
			return;
		}

		JSONArray history = node["h"].AsArray;
		for (int i = 0; history != null && i < history.Count && _history.Count < MAX_HISTORY; i++)
		{
			TournamentData data = new TournamentData();
			data.Read(history[i]);
			data.Completed = true;
			_history.Add(data);
		}

		JSONNode current = node["c"];
		if (current != null && current["id"].AsInt > 0)
		{
			TournamentData data = new TournamentData();
			data.Read(current);
			setCurrent(data);
		}
	}

	public void Dispose()
	{
		_disposed = true;
		stopFinishPlanner();
		PropertyChanged = null;
	}

	//---------------------------------------------------------------------------------------------

	public TournamentData Current
	{
		get { return _current; }
	}

	// Finished tournaments, the newest first
	public List<TournamentData> History
	{
		get { return _history; }
	}

	public TournamentLeaderboard TournamentLeaderboard
	{
		get { return _leaderboard; }
	}

	public bool IsJoininedTournament
	{
		get { return _current != null; }
	}

	// Stars won in a row in multiplayer battles (a battle without stars sets it back to 0)
	public int WinStreak
	{
		get { return _winStreak; }
		set
		{
			int streak = Math.Max(0, value);
			if (streak > _winStreak)
			{
				starsWon(streak - _winStreak);
			}
			if (streak == _winStreak)
			{
				return;
			}
			_winStreak = streak;
			Singleton<SaveSys>.Instance.setString(SAVE_WIN_STREAK, _winStreak.ToString(), SaveSys.Mode.LocalAndServer);
			notify("WinStreak");
		}
	}

	// Extra crowns for winning the stars now: one more per star for every full step of the streak
	public int GetWinStreakCrownsBonus(int stars)
	{
		if (stars <= 0 || !IsJoininedTournament)
		{
			return 0;
		}
		int steps = Math.Min(_winStreak / STARS_PER_STREAK_STEP, MAX_STREAK_STEPS);
		return stars * steps;
	}

	public int EnterStarsTournament
	{
		get { return _enterStars; }
	}

	public int MaxEnterStarsTournament
	{
		get { return ENTER_STARS; }
	}

	public bool CanEnterTournament
	{
		get { return !IsJoininedTournament && !_joining && _enterStars >= ENTER_STARS; }
	}

	// Stars won in a multiplayer battle while in no tournament; enough of them enter one
	public void AddStarsToEnterTournament(int stars)
	{
		if (stars <= 0)
		{
			return;
		}
		starsWon(stars);
		if (IsJoininedTournament)
		{
			return;
		}
		_enterStars = Math.Min(_enterStars + stars, ENTER_STARS);
		Singleton<SaveSys>.Instance.setString(SAVE_ENTER_STARS, _enterStars.ToString(), SaveSys.Mode.LocalAndServer);
		notify("EnterStars");

		if (CanEnterTournament)
		{
			TournamentJoin();
		}
	}

	// Joins the tournament of the player's league (once enough stars were won)
	public void TournamentJoin()
	{
		if (!CanEnterTournament || _disposed)
		{
			return;
		}
		PlayerInfo info = _player.getPlayerInfo();
		_joining = true;
		Client.sendCmd(CMD.TournamentJoin, onJoined, ((int)info.getLeague()).ToString(), info.getLeagueLevel().ToString());
	}

	public int MinPlayerToEnablePromotionDemotion
	{
		get { return MIN_PLAYERS_PROMOTION_DEMOTION; }
	}

	// A finished tournament whose result has not been shown yet
	public bool IsAnyTournamentFinishDetails
	{
		get { return _finishDetails && _history.Count > 0; }
	}

	public void ResetFinishTournamentStatus()
	{
		setFinishDetails(false);
	}

	//---------------------------------------------------------------------------------------------

	private void onJoined(ClientAction action)
	{
		_joining = false;
		if (_disposed)
		{
			return;
		}
		if (!action.success())
		{
			return;
		}

		JSONNode node = JSONNode.Parse(action.Response.Result, false);
		if (node["id"].AsInt <= 0)
		{
			return;
		}

		TournamentData data = new TournamentData();
		data.Read(node);
		_enterStars = 0;
		Singleton<SaveSys>.Instance.setString(SAVE_ENTER_STARS, "0", SaveSys.Mode.LocalAndServer);
		setCurrent(data);
		notify("CurrentTournament");
	}

	private void setCurrent(TournamentData data)
	{
		_current = data;
		stopFinishPlanner();
		if (_current == null)
		{
			return;
		}

		double remaining = SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec((double)_current.CompleteCt);
		armFinishPlanner(Math.Max(0, remaining));
	}

	private void armFinishPlanner(double seconds)
	{
		stopFinishPlanner();
		_finishPlannerId = AdminID.getNextValidID();
		SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(_finishPlannerId, seconds, new Battle(finishCurrent), 1f, 1f);
	}

	private void stopFinishPlanner()
	{
		if (_finishPlannerId >= 0)
		{
			GlobalTimePlanner planner = SingletonMono<GlobalTimePlanner>.InstanceNoNCreating;
			if (planner != null)
			{
				planner.unRegisterPlanner(_finishPlannerId);
			}
			_finishPlannerId = -1;
		}
	}

	// The complete time has passed: the final board (asked here, apart from the board the views show) decides the
	// place
	private void finishCurrent()
	{
		_finishPlannerId = -1;
		if (_disposed || _current == null || _finishing)
		{
			return;
		}
		_finishing = true;
		TournamentData finished = _current;
		Client.sendCmd(CMD.TournamentLeaderboard, delegate(ClientAction action) { onFinalBoard(finished, action); }, finished.Id.ToString());
	}

	private void onFinalBoard(TournamentData finished, ClientAction action)
	{
		_finishing = false;
		if (_disposed || _current != finished)
		{
			return;
		}

		JSONNode node = action.success() ? JSONNode.Parse(action.Response.Result, false) : null;
		if (node == null || node["id"].AsInt != finished.Id)
		{
			// No answer: ask again a little later
			armFinishPlanner(RETRY_SEC);
			return;
		}

		TournamentData result = new TournamentData();
		result.Read(node);
		result.Completed = true;
		JSONArray players = node["players"].AsArray;
		result.PromotionDemotionEnabled = players != null && players.Count >= MinPlayerToEnablePromotionDemotion;

		int gems = getGemsReward(result);
		if (gems > 0)
		{
			_player.getResourceManager().modifyCurrentValue(EResource.GEMS, gems, null);
			Client.sendCmd(CMD.AddResource, CMDExtensions.sharedObjCMD, "0", "0", gems.ToString(), "0");
		}

		_history.Insert(0, result);
		while (_history.Count > MAX_HISTORY)
		{
			_history.RemoveAt(_history.Count - 1);
		}
		_current = null;
		setFinishDetails(true);
		notify("CurrentTournament");
	}

	// The league's gems for the first three places (0 = first)
	public static int getGemsReward(TournamentData data)
	{
		LeaguesModel league = BaseModel<LeaguesModel>.getAllExcelRows() != null ? BaseModel<LeaguesModel>.getByTID(data.LeagueTid, data.LeagueLevel) : null;
		if (league == null)
		{
			return 0;
		}
		switch (data.Position)
		{
			case (int)TournamentFinishedPosition.FIRST: return league.TournamentGemsRewardFirst;
			case (int)TournamentFinishedPosition.SECOND: return league.TournamentGemsRewardSecond;
			case (int)TournamentFinishedPosition.THIRD: return league.TournamentGemsRewardThird;
		}
		return 0;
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

	// Every star won in a multiplayer battle also counts to enter the showdown
	private void starsWon(int stars)
	{
		Showdown showdown = _player.Showdown;
		if (showdown != null)
		{
			showdown.AddStarsToEnterShowdown(stars);
		}
	}

	private void notify(string property)
	{
		if (PropertyChanged != null)
		{
			PropertyChanged(this, new PropertyChangedEventArgs(property));
		}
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
