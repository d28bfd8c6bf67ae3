/*
 * Serializable showdown bracket rows, kept in table order, with helpers for promotion state,
 * neighbouring rows and placement rewards. Positions are zero-based, so 0 is first place.
 */
using UnityEngine;

/*
 * Generated code don't edit
 */

[System.Serializable]
public class ShowdownModel : BaseModel<ShowdownModel>
{
	public string Name;
	public string BracketName;
	public string ExportName;
	public string ExportNameBase;
	public int MaxShowdownPlayers;
	public int ShowdownPromotionPlayers;
	public int ShowdownDemotionPlayers;
	public int ShowdownGemsRewardFirst;
	public int ShowdownGemsRewardSecond;
	public int ShowdownCrownsRewardFirst;
	public int ShowdownCrownsRewardSecond;
	public int ShowdownCrownsRewardThird;

    /// <summary>
    /// Returns 1 for the top zone, -1 for the bottom zone and 0 otherwise, and always 0 when
    /// disabled. The quotas are scaled by playerCount / MaxShowdownPlayers, with promotion rounded
    /// up and demotion rounded down. With Max 10, promotion 3, demotion 2 and playerCount 7, the
    /// zones are 3 and 1, so positions 0–2 return 1, position 6 returns -1 and positions 3–5 return
    /// 0. Promotion is tested first, so positions in overlapping zones return 1.
    /// </summary>
    public static int GemsPromotionStateAt(int pos, int playerCount, bool promotedDemotedEnabled, ShowdownModel current)
    {
        int state = 0;

        if (!promotedDemotedEnabled)
        {
            return state;
        }

        int promotion = Mathf.CeilToInt(current.ShowdownPromotionPlayers / (float)current.MaxShowdownPlayers * playerCount);
        int demotion = Mathf.FloorToInt(current.ShowdownDemotionPlayers / (float)current.MaxShowdownPlayers * playerCount);

        if (pos < promotion)
        {
            state = 1;
        }
        else if (pos >= playerCount - demotion)
        {
            state = -1;
        }

        return state;
    }

    /// <summary>
    /// Finds this row by Name in getAllExcelRows order and returns the row before it. It returns
    /// null for the first row or when no row has this Name, and Next mirrors this at the end of the
    /// table.
    /// </summary>
    public ShowdownModel Previous()
    {
        ShowdownModel[] all = getAllExcelRows();

        for (int i = 0; i < all.Length; ++i)
        {
            if (all[i].Name == Name)
            {
                return i > 0 ? all[i - 1] : null;
            }
        }

        return null;
    }

    public ShowdownModel Next()
    {
        ShowdownModel[] all = getAllExcelRows();

        for (int i = 0; i < all.Length; ++i)
        {
            if (all[i].Name == Name)
            {
                return i + 1 < all.Length ? all[i + 1] : null;
            }
        }

        return null;
    }

    /// <summary>
    /// Only positions 0 and 1 pay gems and positions 0–2 pay crowns; any other position, including
    /// a negative one, returns 0.
    /// </summary>
    public int GemsRewardAt(int pos)
    {
        int reward = 0;

        switch (pos)
        {
            case 0: reward = ShowdownGemsRewardFirst; break;
            case 1: reward = ShowdownGemsRewardSecond; break;
        }

        return reward;
    }

    public int CrownsRewardAt(int pos)
    {
        int reward = 0;
        
        switch (pos)
        {
            case 0: reward = ShowdownCrownsRewardFirst; break;
            case 1: reward = ShowdownCrownsRewardSecond; break;
            case 2: reward = ShowdownCrownsRewardThird; break;
        }

        return reward;
    }
}
