/*
 * Tracks a player's league and whether it has just gone up or down, by comparing league rows found
 * from crown counts. The constructor compares the league for the crowns held before recent
 * defender losses with the league for the current crowns. checkStateChanged compares the stored
 * league with the one for crowns after a battle, and writes the new league to player info when
 * they differ. The has* methods report the last comparison.
 */
using UnityEngine;


public class Leagues
{
    private LeaguesModel curLeague = null;
    private LeaguesModel prevLeague = null;
    private LeaguesModel leagueAfterBattle = null;
    LeagueState state;
    Player p;

    enum LeagueState : byte
    {
        equal,
        upgrade,
        downgrade,
    } 
    public void updateStateChangeLeagueWithLastDefenders()
    {
        int lastCrowns = p.getPlayerInfo().getCrowns();

        int crownsLostInDefenderBattles = p.getReplaySys().getCrownsLostInDefenderBattles();

        curLeague = BaseModel<LeaguesModel>.getByTID(p.getPlayerInfo().getLeague(), p.getPlayerInfo().getLeagueLevel());
        // the league the crowns were in before the defenses not seen yet changed them
        prevLeague = getLeagueByCrowns(lastCrowns - crownsLostInDefenderBattles);
        // Compares against the league for the current crowns, not curLeague. For example, with
        // 1,000 crowns after losing 150, the league for 1,150 is compared with the league for
        // 1,000.
        state = compareLeagues(prevLeague, getLeagueByCrowns(lastCrowns));
        leagueAfterBattle = curLeague;
    }

    /// <summary>
    /// The league (and level) of a crown count: the row with the highest MinCrownReq the crowns reach.
    /// </summary>
    private static LeaguesModel getLeagueByCrowns(int crowns)
    {
        // Rows with MinCrownReq 0, 400 and 800 give the 400 row for 650 crowns. Crowns below every
        // minimum give null.
        LeaguesModel result = null;
        LeaguesModel[] rows = BaseModel<LeaguesModel>.getAllExcelRows();
        for (int i = 0; rows != null && i < rows.Length; i++)
        {
            if (rows[i].MinCrownReq <= crowns && (result == null || rows[i].MinCrownReq > result.MinCrownReq))
            {
                result = rows[i];
            }
        }
        return result;
    }

    private static LeagueState compareLeagues(LeaguesModel before, LeaguesModel after)
    {
        // A null league on either side counts as equal, so no promotion or demotion is reported.
        if (before == null || after == null || before.MinCrownReq == after.MinCrownReq)
        {
            return LeagueState.equal;
        }
        return after.MinCrownReq > before.MinCrownReq ? LeagueState.upgrade : LeagueState.downgrade;
    }

    public void checkStateChanged(int crownsAfterBattle)
    {
        int lastCrowns = p.getPlayerInfo().getCrowns();

        curLeague = BaseModel<LeaguesModel>.getByTID(p.getPlayerInfo().getLeague(), p.getPlayerInfo().getLeagueLevel());
        leagueAfterBattle = getLeagueByCrowns(crownsAfterBattle);
        state = compareLeagues(curLeague, leagueAfterBattle);
        if (state != LeagueState.equal)
        {
            // Player info is written only when the league row changes.
            p.getPlayerInfo().setLeague(leagueAfterBattle.TID, leagueAfterBattle.Level);
        }
    }
    public void updateState()
    {
        int lastCrowns = p.getPlayerInfo().getCrowns();
        // Moves the current league into the previous slot; state and curLeague are left as they
        // were.
        prevLeague = curLeague;
    }
    public bool hasAnyPromoteLeague()
    {
        return hasDowngradeLeague() || hasUpgradeLeague();
    }
    public bool hasDowngradeLeague()
    {
        return state == LeagueState.downgrade;
    }
    public bool hasUpgradeLeague()
    {
        return state == LeagueState.upgrade;
    }
    public LeaguesModel getAfterBattle()
    {
        return leagueAfterBattle;
    }
    public LeaguesModel getCurrent()
    {
        return curLeague;
    }
    public LeaguesModel getPrevious()
    {
        return prevLeague;
    }

    public Leagues(Player p)
    {
        this.p = p;
        updateStateChangeLeagueWithLastDefenders();
    }
}
