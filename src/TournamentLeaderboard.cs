/*
 * Fetches a tournament's leaderboard from the server and keeps the last parsed result. Request
 * sends a command with the tournament id and stores the callback. OnComplete then parses the
 * reply, applies the parent's minimum player count for promotion/demotion and runs that callback.
 * A repeat request for the same tournament within five seconds is refused.
 */
using System;
using Prot2D.Game;
using SimpleJSON;

public class TournamentLeaderboard
{
	public Tournament Parent;
    private TournamentLeaderboardData _leaderboardData;
    Action _onComplete;
    DateTime _lastRequested;

    public TournamentLeaderboard(Tournament parent)
	{
        Parent = parent;
        _lastRequested = DateTime.UtcNow;
    }
	
	/// <summary>
	/// Returns true when the request was skipped, in which case the callback passed in is neither
	/// stored nor called.
	/// </summary>
	public bool Request(int tournamentId, Action onComplete)
    {
        bool delayed = false;
        if(_leaderboardData != null)
        {
            bool sameTournamentId = _leaderboardData.TournamentData.Id == tournamentId;
            if (sameTournamentId)
            {
                // Example: a request for the same id 3 seconds after the last send is skipped,
                // while one at 5 seconds or later, or for another id, is sent.
                if ((DateTime.UtcNow - _lastRequested).TotalSeconds < 5)
                {
                    delayed = true;
                }
            }
        }

        if (delayed)
        {
            return delayed;
        }
        _lastRequested = DateTime.UtcNow;

        // Only one callback is kept, so a second request sent before the reply replaces the first
        // one's callback.
        _onComplete = onComplete;
        Client.sendCmd(CMD.TournamentLeaderboard, OnComplete, new string[] { tournamentId.ToString() });

        return delayed;
    }

    void OnComplete(ClientAction action)
    {
        string response = action.Response.Result;
        JSONNode obj = JSONNode.Parse(response, false);

        // Cleared first so that an empty reply object leaves the property null rather than showing
        // stale data.
        _leaderboardData = null;
        if (obj.Count > 0)
        {
            _leaderboardData = new TournamentLeaderboardData();
            _leaderboardData.Read(obj);
            _leaderboardData.UpdatePromotionDemotion(Parent.MinPlayerToEnablePromotionDemotion);
        }
        if (_onComplete != null)
            _onComplete();
    }

    public TournamentLeaderboardData TournamentLeaderboardData
    {
        get { return _leaderboardData; }
    }
}
