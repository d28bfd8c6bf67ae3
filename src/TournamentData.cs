/*
 * Holds one tournament's summary as read from a JSON node. The league id is cast to TID, and the
 * promotion/demotion flag is left untouched by Read and is set afterwards by
 * TournamentLeaderboardData.
 */
using SimpleJSON;

public class TournamentData
{
    public int Id;
    public TID LeagueTid;
    public int LeagueLevel;
    public int CompleteCt;
    public int Position;          // Initial backend position
    public int TotalPlayers;      // Initial backend total players

    public bool Completed;
    public int Score;

    public bool PromotionDemotionEnabled;

    public TournamentData()
    {
    }

    public void Read(JSONNode node)
    {
        Id = (node["id"].AsInt);
        LeagueTid = (TID)(node["league"].AsInt);
        LeagueLevel = (node["leaguelevel"].AsInt);
        CompleteCt = (node["ct"].AsInt);
        Position = (node["pos"].AsInt);
        Score = (node["score"].AsInt);
        // Any value other than 1, such as 0 or 2, leaves Completed false.
        Completed = (node["completed"].AsInt == 1);
        TotalPlayers = (node["totalplayers"].AsInt);
    }
}
