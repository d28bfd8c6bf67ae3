/*
 * Builds a leaderboard from a JSON reply: the tournament summary, one entry per listed player and,
 * while the tournament is open, placeholder entries up to the league's maximum size. RealPlayers
 * counts only the listed players, so placeholders do not count toward the promotion/demotion
 * threshold applied afterwards by UpdatePromotionDemotion. IsOpen derives a time from CompleteCt
 * and two global settings and asks the time planner about it.
 */
using SimpleJSON;
using System.Collections.Generic;

public class TournamentLeaderboardData
{
    public TournamentData TournamentData;
    public List<TournamentPlayerData> TournamentPlayers;

    public int RealPlayers;

    public TournamentLeaderboardData()
    {
        TournamentPlayers = new List<TournamentPlayerData>(30);
    }
    
	public void Read(JSONNode node)
	{
        // read the tournament data first...
        TournamentData = new TournamentData();
        TournamentData.Read(node);

        JSONArray players = node["players"].AsArray;
        for (int i = 0; i < players.Count; i++)
        {
            TournamentPlayerData tpd = new TournamentPlayerData();
            tpd.Read(players[i]);
            TournamentPlayers.Add(tpd);
        }
        
        // Taken before any padding, so it never includes placeholders.
        RealPlayers = players.Count;

        if (IsOpen(TournamentData.CompleteCt))
        {
            TID leagueTid = TournamentData.LeagueTid;
            int leagueLevel = TournamentData.LeagueLevel;
            LeaguesModel leagueModel = LeaguesModel.getByTID(leagueTid, leagueLevel);

            int maxTournamentPlayers = leagueModel.MaxTournamentPlayers;
            // Example: with a league maximum of 30 and 22 listed players, 8 placeholders are
            // added, while a zero or negative result adds none.
            int remainingSlots = maxTournamentPlayers - players.Count;
            for (int i = 0; i < remainingSlots; ++i)
            {
                TournamentPlayerData tpd = new TournamentPlayerData();
                tpd.Id = "0";
                tpd.Name = "Empty";
                // Each placeholder's Level holds its index: 0, 1, 2 and so on.
                tpd.Level = i;
                tpd.Score = 0;
                tpd.TournamentId = TournamentData.Id;
                tpd.Empty = true;
                TournamentPlayers.Add(tpd);
            }
        }
    }

    public void UpdatePromotionDemotion(int minPlayersToPromoteOrDemote)
    {
        // Example: with a minimum of 10, nine real players disable promotion/demotion and ten
        // enable it.
        TournamentData.PromotionDemotionEnabled = RealPlayers >= minPlayersToPromoteOrDemote;
    }

    public void Reset()
    {
    }

    private bool IsOpen(int completedCt)
    {
        int hoursUntilOpen = BaseModel<GlobalsModel>.FindByName("TOURNAMNENT_OPEN_HOURS_SINCE_CREATION", 1).NumberValue;
        int durationDays = BaseModel<GlobalsModel>.FindByName("TOURNAMNENT_DURATION_IN_DAYS", 1).NumberValue;
        int tournamentDurationSeconds = durationDays * 24 * 60 * 60;
        int hoursSinceOpenSeconds = hoursUntilOpen * 60 * 60;

        // Example: with a 7-day duration and 1 hour, CompleteCt 1000000 gives 1000000 - 604800 =
        // 395200, plus 3600 = 398800; IsOpen is true while the planner does not report that time
        // complete.
        int secondsSinceCreation = completedCt - tournamentDurationSeconds;
        int secondsSinceOpen = secondsSinceCreation + hoursSinceOpenSeconds;
        return !SingletonMono<GlobalTimePlanner>.Instance.isComplete(secondsSinceOpen);
    }
}
