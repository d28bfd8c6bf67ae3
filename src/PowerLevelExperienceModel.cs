using UnityEngine;

/*
 * Generated code don't edit
 */

[System.Serializable]
public class PowerLevelExperienceModel : BaseModel<PowerLevelExperienceModel>
{
	public string Name;
	public int MaxExp;
	public int TargetCrowns;



    public static int getAcumXP(int level)
    {
        int totalXP = 0;

        for (int i = 1; i <= level; i++)
        {
            totalXP += findByProperty("Name", i.ToString()).MaxExp;
        }

        return totalXP;
    }

    public static int getMaxXP(int level)
    {
        PowerLevelExperienceModel power = findByProperty("Name", level.ToString());
        return power.MaxExp;
    }

    public static void getLevelAndRemainingXP(int totalXP, out int level, out int xp)
    {
        level = 1;//base level
        xp = totalXP;

        PowerLevelExperienceModel[] levels = getAllExcelRows();
        for (int i = 0; i < levels.Length; i++)
        {
            if (levels[i].MaxExp <= xp)
            {
                xp = xp - levels[i].MaxExp;
                level++;
            }
            else
            {
                break;
            }
        }
    }

    public static PowerLevelExperienceModel getPowerLevelExp(int level)
    {
        PowerLevelExperienceModel[] levels = getAllExcelRows();
        for (int i = 0; i < levels.Length; i++)
        {
            if (level == int.Parse(levels[i].Name))
                return levels[i];
        }
        return levels[levels.Length - 1];//return max we have
    }

    public static int getPlayerSoftCrowns(int playerLevel, int playerCrowns)
    {
        PowerLevelExperienceModel[] powerleves = getAllExcelRows();

        //if player crowns is less this that the target use this crowns as his value
        if (playerCrowns <= powerleves[playerLevel - 1].TargetCrowns)
        {
            if (playerLevel - 1 - 2 < 0)//not enough crowns in his level and there is no other lower level
                return playerCrowns;//use is regular crowns

            //over level 0
            int lowCap = powerleves[playerLevel - 1 - 2].TargetCrowns;
            return Mathf.Max(playerCrowns, lowCap);
        }
        else//use current level target
        {
            if (playerLevel - 1 + 5 >= powerleves.Length)//not enough crowns in his level and there is no other higher level
                return playerCrowns;//use is regular crowns

            //over level 0
            int upCap = powerleves[playerLevel - 1 + 5].TargetCrowns;
            return Mathf.Min(playerCrowns, upCap);
        }
    }
}
