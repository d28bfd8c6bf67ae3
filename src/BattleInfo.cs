/*
 * Holds one battle's scoreboard: stars, countdown seconds, destroyed fraction, hero XP, victory,
 * chest counts per model and a reward table indexed by resource and reward kind. The seconds start
 * at the pre-battle length until BattleController replaces them with the battle length. The crown
 * methods look up both players and town hall level models through singletons and pass them to
 * BattleUtils.calculateCrowns.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Prot2D;

public class BattleInfo {

    /// <summary>
    /// cur, total and extra are column indices into rewards, and len is their count, used to size
    /// the table.
    /// </summary>
    public enum ETypeReward : byte
    {
        cur,
        total,
        extra,
        len
    }

    private int curStars;
    private int totalStars;

    private float curSec;
    private float battleTotalSec;

    private float curPercentageDestroyed;

    private int curHeroXP;
    private int totalHeroXP;

    private bool victory;

    private int atkerCrownsDiff;

    //resType, rewardType
    private ObscuredInt[,] rewards;
    protected IDictionary<ChestModel, int> totalChests;
    protected IDictionary<ChestModel, int> curChests;
    protected int curTreasures;
    
    public BattleInfo(int totalStars, int preBattleTotalSec, int battleTotalSec)
    {
        // The row count comes from getMapResTypes, so that list must stay aligned with
        // getResourceIndex.
        this.rewards = new ObscuredInt[this.getMapResTypes().Length, (int)ETypeReward.len];
        this.curStars = 0;
        this.totalStars = totalStars;
        this.curSec = preBattleTotalSec;
        this.battleTotalSec = battleTotalSec;
        this.curPercentageDestroyed = 0;
        this.curChests = new Dictionary<ChestModel, int>();
        this.totalChests = new Dictionary<ChestModel, int>();
    }

    public int getLevel()
    {
        return Singleton<DataPersistent>.Instance.getDefender().getPlayerInfo().getPlayerLevel();
    }

    public string getName()
    {
		return Singleton<DataPersistent>.Instance.getDefender().getPlayerInfo().getPlayerName();
	}

    public void incCurStars()
    {
        this.curStars += 1;
    }

    public void addCurStars(int s)
    {
        this.curStars += s;
    }

    public void incTotalStars()
    {
        this.totalStars += 1;
    }

    public int getCurStars()
    {
        return this.curStars;
    }

    public int getTotalStars()
    {
        return this.totalStars;
    }

    /// <summary>
    /// Any resource outside the four listed gives -1, and the reward methods would then index row
    /// -1 and throw IndexOutOfRangeException.
    /// </summary>
    private int getResourceIndex(EResource resource)
    {
        switch (resource)
        {
            case EResource.GOLD:
                return 0;
            case EResource.FOOD:
                return 1;
            case EResource.STONES:
                return 2;
            case EResource.MANA:
                return 3;
        }

        return -1;
    }

    public bool handlesResource(EResource res)
    {
        return (this.getResourceIndex(res) != -1);
    }

    /// <summary>
    /// Returns a new array on each call, in the same order as the row indices.
    /// </summary>
    public EResource[] getMapResTypes()
    {
        return new EResource[] {EResource.GOLD, EResource.FOOD, EResource.STONES, EResource.MANA };
    }

    public void setReward(EResource res, ETypeReward typeReward, int amount)
    {
        this.rewards[this.getResourceIndex(res), (byte)typeReward] = amount;
    }

	public int StreakCrownsBonus{get;set;}

    /// <summary>
    /// The current reward is capped at the total, so totals must be added first. Example: with a
    /// total of 1000 and a current 900, adding 300 gives 1200, which is clamped to 1000.
    /// </summary>
    public void addCurrentReward(EResource res, int amount)
    {
        int rewardType = (int)ETypeReward.cur;
        int resIndex = this.getResourceIndex(res);
        this.rewards[resIndex, rewardType] += amount;
        
        if (this.rewards[resIndex, rewardType] > this.rewards[resIndex, (int)ETypeReward.total])
        {
            this.rewards[resIndex, rewardType] = this.rewards[resIndex, (int)ETypeReward.total];
        }
    }

    public void addTotalReward(EResource res, int amount)
    {

        this.rewards[this.getResourceIndex(res), (int)ETypeReward.total] += amount;
    }

    public void addExtraReward(EResource res, int amount)
    {
        this.rewards[this.getResourceIndex(res), (int)ETypeReward.extra] += amount;
    }

    public int getReward(EResource res, ETypeReward typeReward)
    {
        return this.rewards[this.getResourceIndex(res), (byte)typeReward];
    }

    public float getCurSec()
    {
        return this.curSec;
    }

    public int getCurSecAsInt()
    {
        return Mathf.RoundToInt(this.curSec);
    }

    public void setCurSec(float sec)
    {
        this.curSec = sec;
    }

    public float getTotalSec()
    {
        return this.battleTotalSec;
    }

    /// <summary>
    /// Example: with a battle length of 180 and 150 left, elapsed is 30. During pre-battle curSec
    /// holds the pre-battle countdown, so the result does not measure battle time.
    /// </summary>
    public float getBattleElapsedSec()
    {
        return this.battleTotalSec - this.curSec;
    }

    public void setTotalSec(float sec)
    {
        this.battleTotalSec = sec;
    }

    public int getCurHeroXP()
    {
        return this.curHeroXP;
    }

    public int getTotalHeroXP()
    {
        return this.totalHeroXP;
    }

    public void setCurHeroXP(int newHeroXP)
    {
        this.curHeroXP = newHeroXP;
    }

    public void setTotalHeroXP(int newHeroXP)
    {
        this.totalHeroXP = newHeroXP;
    }

    public void setVictory(bool vic)
    {
        this.victory = vic;
    }

    public bool isVictory()
    {
        return this.victory;
    }

    public float getCurPercentageDestroyed()
    {
        return this.curPercentageDestroyed;
    }

    public void setCurPercentageDestroyed(float newPercentage)
    {
        this.curPercentageDestroyed = newPercentage;
    }
    

    /// <summary>
    /// Counts occurrences per chest model, starting at 1 for the first, and keys by the model's
    /// dictionary equality.
    /// </summary>
    public virtual void addTotalChest(ChestModel chestModel)
    {
        int nChests = 0;
        if (!this.totalChests.TryGetValue(chestModel, out nChests))
        {
            this.totalChests.Add(chestModel, 1);
        }
        else
        {
            ++nChests;
            this.totalChests[chestModel] = nChests;
        }
    }

    public virtual void collectChest(ChestModel chestModel)
    {
        int nChests = 0;
        if (!this.curChests.TryGetValue(chestModel, out nChests))
        {
            this.curChests.Add(chestModel, 1);
        }
        else
        {
            ++nChests;
            this.curChests[chestModel] = nChests;
        }
    }

    /// <summary>
    /// Returns the live dictionary, so callers see later changes and can alter the counts.
    /// </summary>
    public virtual IDictionary<ChestModel, int> getCurTreasures()
    {
        return this.curChests;
    }

    public virtual IDictionary<ChestModel, int> getTotalTreasures()
    {
        return this.totalChests;
    }

    /// <summary>
    /// atkTownHallLevel actually holds the defender's town hall level, which is -1 with no town
    /// hall and makes the defender's model crowns 0. The attacker's model crowns come from the main
    /// base level. The last flag also counts showdown opponents.
    /// </summary>
    public int getAtkWinCrownsMax() 
    {
		Player attacker = Singleton<DataPersistent>.Instance.getMainPlayer();
		Player defender = Singleton<DataPersistent>.Instance.getDefender();

		Building townHall = defender.getEntitties().getBuildingByTID(TID.TID_BUILDING_TOWN_HALL);
		int atkTownHallLevel = townHall != null ? townHall.buildingModel.Level : -1;
		int atkAccLevel = Singleton<BuildingManager>.Instance.getMainBaseLevel();		
		int atkTownHallModelCrowns = BaseModel<TownHallLevelModel>.FindByName(atkAccLevel.ToString(), 1).BattleCrowns;
		int defTownHallModelCrowns = atkTownHallLevel != -1 ? BaseModel<TownHallLevelModel>.FindByName(atkTownHallLevel.ToString(), 1).BattleCrowns : 0;			

		return BattleUtils.calculateCrowns(
			attacker.getPlayerInfo().getCrowns(),
			atkTownHallModelCrowns,
			defender.getPlayerInfo().getCrowns(),
			defTownHallModelCrowns,
			defender.getPlayerInfo().getTID().isPVP() || defender.getPlayerInfo().getTID().isShowdown()
		).atkWinCrownsMax;
	}

    /// <summary>
    /// Same inputs as getAtkWinCrownsMax, except the last flag checks only PvP.
    /// </summary>
    public int getAtkLoseCrownsMax()
    {
		Player attacker = Singleton<DataPersistent>.Instance.getMainPlayer();
		Player defender = Singleton<DataPersistent>.Instance.getDefender();
		
		Building townHall = defender.getEntitties().getBuildingByTID(TID.TID_BUILDING_TOWN_HALL);
		int atkTownHallLevel = townHall != null ? townHall.buildingModel.Level : -1;
		int atkAccLevel = Singleton<BuildingManager>.Instance.getMainBaseLevel();		
		int atkTownHallModelCrowns = BaseModel<TownHallLevelModel>.FindByName(atkAccLevel.ToString(), 1).BattleCrowns;
		int defTownHallModelCrowns = atkTownHallLevel != -1 ? BaseModel<TownHallLevelModel>.FindByName(atkTownHallLevel.ToString(), 1).BattleCrowns : 0;			

		return BattleUtils.calculateCrowns(
			attacker.getPlayerInfo().getCrowns(),
			atkTownHallModelCrowns,
			defender.getPlayerInfo().getCrowns(),
			defTownHallModelCrowns,
			defender.getPlayerInfo().getTID().isPVP()
		).atkLoseCrownsMax;
	}

    public void setAtkCrownsDiff(int atkerCrownsDiff)
    {
        this.atkerCrownsDiff = atkerCrownsDiff;
    }

    public int getAtkCrownsDiff()
    {
        return this.atkerCrownsDiff;
    }
}
