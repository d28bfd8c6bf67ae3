/*
 * Holds one leaderboard row read from a JSON player node. Read never sets Empty, which marks the
 * placeholder rows that TournamentLeaderboardData adds to fill open slots.
 */
using SimpleJSON;

public class TournamentPlayerData
{
    public string Id;
    public string Name;
    public int Level;
    public int Pos;
    public int Score;
    public int TournamentId;

    public bool Empty;

    public TournamentPlayerData()
    {
    }

    public void Read(JSONNode node)
    {
        Id = (string)(node["id"]);
        Name = (string)(node["name"]);
        Level = (node["level"].AsInt);
        Pos = (node["pos"].AsInt);
        Score = (node["score"].AsInt);
        TournamentId = (node["tournamentid"].AsInt);
    }
}
