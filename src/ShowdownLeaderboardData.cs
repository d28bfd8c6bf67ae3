/*
 * Parses a showdown leaderboard reply: the top-level node gives the showdown's own log data, and
 * each "players" element becomes a ShowdownPlayerData.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class ShowdownLeaderboardData {
    public ShowdownLogData ShowdownData;
    public List<ShowdownPlayerData> Players;

    public ShowdownLeaderboardData() {
        Players = new List<ShowdownPlayerData>(30);
    }

    public void Read(JSONNode node) {
        this.ShowdownData = new ShowdownLogData();
        this.ShowdownData.Read(node);

        JSONArray arrPlayers = node["players"].AsArray;
        this.Players.Clear();
        for (int i = 0; i < arrPlayers.Count; i++) {
            ShowdownPlayerData playerData = new ShowdownPlayerData();
            playerData.Read(arrPlayers[i]);
            // Rank comes from array order, zero-based.
            playerData.Pos = i;
            this.Players.Add(playerData);
        }
    }
}
