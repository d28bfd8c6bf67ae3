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
        prevLeague = null;
        state = LeagueState.equal;
    }

    public void checkStateChanged(int crownsAfterBattle)
    {
        int lastCrowns = p.getPlayerInfo().getCrowns();

        curLeague = BaseModel<LeaguesModel>.getByTID(p.getPlayerInfo().getLeague(), p.getPlayerInfo().getLeagueLevel());
        leagueAfterBattle = null;
        state = LeagueState.equal;
    }
    public void updateState()
    {
        int lastCrowns = p.getPlayerInfo().getCrowns();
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
