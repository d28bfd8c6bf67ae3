/*
 * Fetches a showdown's player leaderboard from the server. Request skips sending when the same id
 * was asked under five seconds ago, comparing against the id in the last parsed reply. OnComplete
 * replaces the data, or sets it to null for an empty reply. It then initializes the parent's
 * attack order before calling the stored callback.
 */
using System;
using Prot2D.Game;
using UnityEngine;

public class ShowdownLeaderboard {
    public Showdown Parent;

    ShowdownLeaderboardData _leaderboardData;
    Action _onComplete;

    DateTime _lastRequested;

    public ShowdownLeaderboard(Showdown parent) {
        this.Parent = parent;
        this._lastRequested = DateTime.UtcNow;
    }

    public bool Request(int showdownId, Action onComplete) {
        bool wait = false;

        if (this._leaderboardData != null) {
            // Compares with the id from the last reply, not the last id requested.
            bool check = this._leaderboardData.ShowdownData.Id == showdownId;
            if (check) {
                // Has been requested any time in less than 5 seconds
                if ((DateTime.UtcNow - this._lastRequested).TotalSeconds < 5)
                    wait = true;
            }
        }

        if (wait)
            return wait;

        this._lastRequested = DateTime.UtcNow;
        this._onComplete = onComplete;

        Client.sendCmd(CMD.ShowdownLeaderboard, this.OnComplete, showdownId.ToString());

        return wait;
    }

    private void OnComplete(ClientAction action) {
        string result = action.Response.Result;
        SimpleJSON.JSONNode nodeData = SimpleJSON.JSONNode.Parse(result);

        // Old data is discarded first; an empty reply leaves it null, so readers must check.
        this._leaderboardData = null;
        if (nodeData.Count > 0) {
            this._leaderboardData = new ShowdownLeaderboardData();
            this._leaderboardData.Read(nodeData);
            // Runs before the callback, so the callback sees the attack order set for this
            // showdown.
            this.Parent.ShowdownPlayerAttackOrder.Init(this._leaderboardData.ShowdownData.Id);
        }

        if ((this._onComplete != null))
            this._onComplete();
    }


    public ShowdownLeaderboardData ShowdownLeaderboardData {
        get { return this._leaderboardData; }
    }
}
