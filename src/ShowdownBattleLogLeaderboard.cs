/*
 * Fetches a showdown's battle log leaderboard from the server and keeps the parsed result. Request
 * sends the command unless the same showdown id was requested under five seconds ago and a reply
 * has already arrived. OnComplete parses the reply into a reused ShowdownBatteLogLeaderboardData,
 * then invokes the callback stored by the latest Request.
 */
using System;
using System.Collections.Generic;
using Prot2D.Game;
using UnityEngine;

public class ShowdownBattleLogLeaderboard {
    public Showdown Parent;

    List<ShowdownBattleLog> Battles;
    ShowdownBatteLogLeaderboardData _leaderboardData;
    Action _onComplete;

    DateTime _lastRequested;

    /// <summary>
    /// Id of the last sent request, compared by Request for throttling.
    /// </summary>
    int _showdownReqId = 0;
     
    public ShowdownBattleLogLeaderboard(Showdown parent) {
        this.Parent = parent;
        this._lastRequested = DateTime.UtcNow;
        Battles = new List<ShowdownBattleLog>(30);
    }

    public bool Request(int showdownId, Action onComplete) {
        bool wait = false;

        // Before the first reply creates the data object, every call sends.
        if (this._leaderboardData != null) {
            bool check = this._showdownReqId == showdownId;
            if (check) {
                // Has been requested any time in less than 5 seconds
                if ((DateTime.UtcNow - this._lastRequested).TotalSeconds < 5)
                    wait = true;
            }
        }

        // True means skipped: the callback is neither stored nor called.
        if (wait)
            return wait;

        this._showdownReqId = showdownId;
        this._lastRequested = DateTime.UtcNow;
        // Only one callback is kept, so a newer Request replaces a pending one.
        this._onComplete = onComplete;

        Client.sendCmd(CMD.ShowdownBattleLeaderboard, this.OnComplete, showdownId.ToString());

        return wait;
    }

    private void OnComplete(ClientAction action) {
        string result = action.Response.Result;
        SimpleJSON.JSONNode nodeData = SimpleJSON.JSONNode.Parse(result);

        // The same object is cleared and reused, so holders of LeaderboardData see the new
        // entries.
        if (this._leaderboardData != null)
            this._leaderboardData.Clear();
        else
            this._leaderboardData = new ShowdownBatteLogLeaderboardData(Parent);
        // An empty reply leaves the data cleared but not null.
        if (nodeData.Count > 0)
            this._leaderboardData.Read(nodeData);

        if ((this._onComplete != null))
            this._onComplete();
    }


    public ShowdownBatteLogLeaderboardData LeaderboardData {
        get { return this._leaderboardData; }
    }

    /// <summary>
    /// Clears the entries but keeps the object.
    /// </summary>
    public void Dispose() {
        if (this._leaderboardData != null)
            this._leaderboardData.Clear();
    }
}
