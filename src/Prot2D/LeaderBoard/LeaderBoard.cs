/*
 * The top players and top clans of the rank dialog, asked of the server over HTTP (Warlanders.Networking):
 *   GET <server>/leaderboard/players?n=<capacity> -> {"players":[{pos,pid,pn,l,cr,h,league,leaguelevel,ci,cn,ct
 *       [,x,y]}],"pos":the caller's place (1 = first, 0 = not ranked),"total"[,"cct":season end,"lct":last season
 *       end,"last":[the last season's first three, as players]]}
 *   GET <server>/leaderboard/clans?n=<capacity>   -> {"clans":[clan as ClanInfo(JSONNode) reads it, with "pos"],
 *       "pos":the caller's clan's place (0 = none),"total","hpct":next honor payout[,"last":[last season's three]]}
 * reqLeaderBoard / reqClanLeaderBoard start a request; when its answer (or a failure, which gives an empty board)
 * has arrived, doesReqArrived is true and OnReqArrived / OnClanReqArrived are raised on the main thread. The lists
 * the getters return change only on loadLeaderBoardSync / loadClanLeaderBoardSync, which take in the answer that
 * arrived. A season ends on Monday 00:00 UTC when the server names no end. getPlayers/getClans hold capacity
 * entries, the places past the last one empty; getLastTopThree* always hold three.
 */
using System;
using SimpleJSON;
using UnityEngine;
using Warlanders.Networking;

namespace Prot2D.LeaderBoard
{
	public class LeaderBoard
	{
		public const string PLAYERS_ROUTE = "/leaderboard/players";
		public const string CLANS_ROUTE = "/leaderboard/clans";

		private const double DAY_SEC = 24 * 60 * 60;
		private const double SEASON_SEC = 7 * DAY_SEC;
		private const int TOP_THREE = 3;

		public delegate void ReqArrived();

		public event ReqArrived OnReqArrived;
		public event ReqArrived OnClanReqArrived;

		private int _capacity;
		private GameClient _client;
		private bool _reqArrived = true;
		private bool _disposed;

		private JSONNode _playersAnswer;
		private JSONNode _clansAnswer;

		private LBEntry[] _players;
		private LBEntry[] _clans;
		private LBEntry[] _lastTopThreePlayers;
		private LBEntry[] _lastTopThreeClans;
		private int _playerRank = -1;
		private int _clanRank;
		private double _nextHonorPayoutCt;

		// When the last season ended and when the current one ends (unix seconds)
		public double LastSeasonCT;
		public double CurrSeasonCT;

		public LeaderBoard(int capacity)
		{
			_capacity = Math.Max(0, capacity);
			_players = emptyEntries(_capacity);
			_clans = emptyEntries(_capacity);
			_lastTopThreePlayers = emptyEntries(TOP_THREE);
			_lastTopThreeClans = emptyEntries(TOP_THREE);
			setSeason(null);
			_nextHonorPayoutCt = CurrSeasonCT;
		}

		//---------------------------------------------------------------------------------------------
		// Requests

		public void reqLeaderBoard()
		{
			request(PLAYERS_ROUTE, onPlayersAnswer);
		}

		public void reqClanLeaderBoard()
		{
			request(CLANS_ROUTE, onClansAnswer);
		}

		public bool doesReqArrived()
		{
			return _reqArrived;
		}

		private void request(string route, Action<Response> onAnswer)
		{
			if (_disposed)
			{
				return;
			}
			if (_client == null)
			{
				_client = new GameClient();
			}
			_reqArrived = false;
			string url = URL.getServer() + route + "?n=" + Math.Max(1, _capacity);
			_client.GET(url, null, onAnswer);
		}

		private void onPlayersAnswer(Response response)
		{
			_playersAnswer = readAnswer(response, "players");
			_reqArrived = true;
			if (OnReqArrived != null)
			{
				OnReqArrived();
			}
		}

		private void onClansAnswer(Response response)
		{
			_clansAnswer = readAnswer(response, "clans");
			_reqArrived = true;
			if (OnClanReqArrived != null)
			{
				OnClanReqArrived();
			}
		}

		private static JSONNode readAnswer(Response response, string what)
		{
			if (response == null || !response.Succeeded)
			{
				Debug.LogWarning("LeaderBoard: no " + what + " board: " + (response != null && response.Exception != null ? response.Exception.Message : string.Empty));
				return new JSONClass();
			}
			return JSONNode.Parse(response.Result, false);
		}

		//---------------------------------------------------------------------------------------------
		// Taking in what arrived

		public void loadLeaderBoardSync()
		{
			if (_playersAnswer == null)
			{
				return;
			}
			JSONNode answer = _playersAnswer;
			_players = emptyEntries(_capacity);
			JSONArray list = answer["players"].AsArray;
			for (int i = 0; list != null && i < list.Count && i < _capacity; i++)
			{
				_players[i] = readPlayer(list[i]);
			}

			_playerRank = answer["pos"].AsInt - 1;
			_lastTopThreePlayers = readTopThree(answer["last"], false);
			setSeason(answer);
		}

		public void loadClanLeaderBoardSync()
		{
			if (_clansAnswer == null)
			{
				return;
			}
			JSONNode answer = _clansAnswer;
			_clans = emptyEntries(_capacity);
			JSONArray list = answer["clans"].AsArray;
			for (int i = 0; list != null && i < list.Count && i < _capacity; i++)
			{
				_clans[i] = readClan(list[i]);
			}

			_clanRank = answer["pos"].AsInt;
			_lastTopThreeClans = readTopThree(answer["last"], true);
			setSeason(answer);
			double payout = answer["hpct"].AsDouble;
			_nextHonorPayoutCt = payout > 0 ? payout : CurrSeasonCT;
		}

		//---------------------------------------------------------------------------------------------
		// What the views read

		public LBEntry[] getPlayers()
		{
			return _players;
		}

		public LBEntry[] getClans()
		{
			return _clans;
		}

		// 0 for the first player, -1 when the player is not ranked
		public int getPlayerRank()
		{
			return _playerRank;
		}

		// 1 for the first clan, 0 when the player's clan is not ranked
		public int getClanRank()
		{
			return _clanRank;
		}

		public LBEntry[] getLastTopThreePlayers()
		{
			return _lastTopThreePlayers;
		}

		public LBEntry[] getLastTopThreeClans()
		{
			return _lastTopThreeClans;
		}

		public double getNextHonorPayoutCt()
		{
			return _nextHonorPayoutCt;
		}

		public void dispose()
		{
			_disposed = true;
			if (_client != null)
			{
				_client.cancel();
			}
			OnReqArrived = null;
			OnClanReqArrived = null;
		}

		//---------------------------------------------------------------------------------------------

		private void setSeason(JSONNode answer)
		{
			double current = answer != null ? answer["cct"].AsDouble : 0;
			if (current <= 0)
			{
				current = nextMonday(nowSec());
			}
			double last = answer != null ? answer["lct"].AsDouble : 0;
			if (last <= 0)
			{
				last = current - SEASON_SEC;
			}
			CurrSeasonCT = current;
			LastSeasonCT = last;
		}

		private static double nowSec()
		{
			return (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
		}

		// The first Monday 00:00 UTC after the time (1970-01-01 was a Thursday)
		private static double nextMonday(double sec)
		{
			double day = Math.Floor(sec / DAY_SEC);
			double sinceMonday = (day + 3) % 7;
			return (day - sinceMonday + 7) * DAY_SEC;
		}

		private static LBEntry[] emptyEntries(int count)
		{
			LBEntry[] entries = new LBEntry[count];
			for (int i = 0; i < count; i++)
			{
				entries[i] = new LBEntry();
			}
			return entries;
		}

		private static LBEntry[] readTopThree(JSONNode node, bool clans)
		{
			LBEntry[] entries = emptyEntries(TOP_THREE);
			JSONArray list = node.AsArray;
			for (int i = 0; list != null && i < list.Count && i < TOP_THREE; i++)
			{
				entries[i] = clans ? readClan(list[i]) : readPlayer(list[i]);
			}
			return entries;
		}

		private static LBEntry readPlayer(JSONNode node)
		{
			LBEntry entry = new LBEntry();
			entry.playerId = node["pid"].Value;
			entry.name = node["pn"].Value;
			entry.level = node["l"].AsInt;
			entry.crows = node["cr"].AsInt;
			entry.honor = node["h"].AsInt;
			entry.leagueTID = (TID)node["league"].AsInt;
			entry.leagueLevel = node["leaguelevel"].AsInt;
			entry.cell = new Point(node["x"].AsInt, node["y"].AsInt);
			entry.clanId = node["ci"].Value;
			entry.clanName = node["cn"].Value;
			entry.clanTag = node["ct"].Value;
			entry.clanRole = node["cro"].Value;
			return entry;
		}

		private static LBEntry readClan(JSONNode node)
		{
			ClanInfo clan = new ClanInfo(node);
			LBEntry entry = new LBEntry();
			entry.clanId = clan.id ?? string.Empty;
			entry.clanName = clan.name ?? string.Empty;
			entry.clanTag = clan.tag ?? string.Empty;
			entry.clanDescription = clan.description ?? string.Empty;
			entry.clanMembers = clan.numMembers;
			entry.clanHonor = clan.honor;
			entry.clanIconSymbol = clan.iconSymbol;
			entry.clanIconSymbolColor = clan.iconSymbolColor;
			entry.clanBannerColor = clan.iconBannerColor;
			entry.clanCountry = clan.country;
			entry.clanCrownRequired = clan.reqCrowns;
			entry.crows = clan.crowns;
			entry.honor = clan.honor;
			entry.name = entry.clanName;
			return entry;
		}
	}
}
