using System;
using EvtaDor.Quality;

/// <summary>
/// One row of the "leagues" table: a league (TID_LEAGUE_*) at one of its levels, in ascending
/// order of crowns. Name is the key of the league in chest_probability and cards_shop; LeagueName
/// is its text key.
/// </summary>
[Serializable]
public class LeaguesModel : BaseModel<LeaguesModel>
{
    public string Name;
    public TID TID;
    public string LeagueName;
    public string ExportName;
    public int MinCrownReq;
    // rewards of a won battle
    public int BattleBonusGold;
    public int BattleBonusStone;
    public int BronzeBountyRewardGoldFood;
    public int BronzeBountyRewardStones;
    // daily rewards
    public int GoldFoodReward;
    public int FoodReward;
    // tournament
    public int TournamentGemsRewardFirst;
    public int TournamentGemsRewardSecond;
    public int TournamentGemsRewardThird;
    public int MaxTournamentPlayers;

    //------------------------------------------------------------------------
    /// <summary>
    /// Position of the league row in the table (0 for the lowest one), or -1 when it is not a row
    /// of the table.
    /// </summary>
    public static int getIndexLeague(LeaguesModel league)
    {
        LeaguesModel[] rows = getAllExcelRows();
        if (rows == null || league == null)
        {
            return -1;
        }

        for (int i = 0; i < rows.Length; i++)
        {
            if (rows[i] == league)
            {
                return i;
            }
        }

        return -1;
    }

    //------------------------------------------------------------------------
    /// <summary>
    /// Size of the chest that a quest of the given quality gives in this league: qualities and
    /// sizes go up together (Common gives a Small chest, Legendary a Fantasy one). The result is
    /// the ChestType key of chest_probability, looked up together with this league's Name.
    /// </summary>
    public string getChestSize(Quality quality)
    {
        int index = quality.getIndex();
        int last = (int)EChestSizeType.Fantasy;
        if (index > last)
        {
            index = last;
        }

        return ((EChestSizeType)index).ToString();
    }
}
