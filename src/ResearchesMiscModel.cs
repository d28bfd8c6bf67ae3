/*
 * Wraps one level row of a research item and answers ICommonModel queries for it. Rows that share
 * a TID form a level chain, which is reached through the base helpers getBMFirstLevel,
 * getBMNextLevel, getBMLastLevel, getByTID and getLevelCount. Answers that depend on the level
 * (upgrade cost, time, XP and lab requirement) read the next level's row. They return 0 once
 * getLevel equals getLevelCount, while resource types are read from the first level's row.
 */
using UnityEngine;
using System;

/*
 * Generated code don't edit
 */

[System.Serializable]
public class ResearchesMiscModel : BaseModel<ResearchesMiscModel>, ICommonModel
{
    public string Name;
    public TID TID;
    public string NameTID;
    public float ShowCaseInfo;
    public int ResearchLabLevel;
    public float TimeMultiplier;
    public string UpgradeResource;
    public int UpgradeCost;
    public string UpgradeResource2;
    public int UpgradeCost2;
    public int UpgradeExp;
    public int UpgradeTimeH;
    public string IconSWF;
    public string IconExportName;

    public string getName() { return Name; }

    public string getNameTID() { return NameTID; }

    public TID getTID() { return TID; }

    public string getDescription() { throw new System.NotImplementedException(); }

    /// <summary>
    /// Level is not declared in this class; it comes from the BaseModel&lt;ResearchesMiscModel&gt;
    /// base.
    /// </summary>
    public int getLevel()
    {
        return this.Level;
    }

    /// <summary>
    /// Gives the same value as getAttackStationLevelReq: the next level's ResearchLabLevel, or 0 at
    /// the last level.
    /// </summary>
    public int getTHNextLevel()
    {
        return getAttackStationLevelReq();
    }

    /// <summary>
    /// Reads UpgradeResource from the first level's row rather than from this row, uppercases it
    /// and parses it to EResource with FOOD passed as the default. Every level of one TID therefore
    /// reports the same resource.
    /// </summary>
    public EResource getResourceCost()
    {
        return ParseUtils.parseEnum<EResource>(getBMFirstLevel(this.TID).UpgradeResource.ToUpper(), EResource.FOOD);
    }

    /// <summary>
    /// Follows the same pattern as getResourceCost, applied to UpgradeResource2 of the first
    /// level's row.
    /// </summary>
    public EResource getResourceCost2()
    {
        return ParseUtils.parseEnum<EResource>(getBMFirstLevel(this.TID).UpgradeResource2.ToUpper(), EResource.FOOD);
    }

    /// <summary>
    /// Unlike getResourceCost, this returns this row's own UpgradeResource string, unparsed and in
    /// its stored case.
    /// </summary>
    public string getResourceCostStr()
    {
        return UpgradeResource;
    }
    public EResource getResourceProduced()
    {
        throw new NotImplementedException();
    }

    public int getTrapHousingSpace() { throw new System.NotImplementedException(); }

    public EResource getManaResource() { throw new System.NotImplementedException(); }

    public string getBuildResource() { throw new System.NotImplementedException(); }

    public string getBuildResource2() { throw new System.NotImplementedException(); }

    public int getResourcePerHour() { throw new System.NotImplementedException(); }

    public int getCost()
    {
        return UpgradeCost;
    }

    public int getCost2()
    {
        return UpgradeCost2;
    }

    /// <summary>
    /// Returns 0 at the last level; otherwise it reads the next row's cost. With getLevelCount 3,
    /// level 3 returns 0 and level 2 returns the level-3 row's UpgradeCost, so a row's own
    /// UpgradeCost is the price of reaching that row.
    /// </summary>
    public int getUpgradeCost()
    {
        if (getLevel() == getLevelCount(getTID()))
        {
            return 0;
        }
        return getNextLevel().getCost();
    }

    public int getUpgradeCost2()
    {
        if (getLevel() == getLevelCount(getTID()))
        {
            return 0;
        }
        return getNextLevel().getCost2();
    }

    public int getHitPoints() { throw new NotImplementedException(); }

    public int getHousingSpace() { throw new System.NotImplementedException(); }

    /// <summary>
    /// Returns IconExportName, while getExportName below returns IconSWF, not an export name.
    /// </summary>
    public string getExportNameBase()
    {
        return IconExportName;
    }

    public string getExportName()
    {
        return IconSWF;
    }

    public string getExportNameDestroyed() { throw new NotImplementedException(); }

    public Point getBlockSize() { throw new NotImplementedException(); }

    public Point getTotalSize() { throw new NotImplementedException(); }

    /// <summary>
    /// Converts the next row's UpgradeTimeH to seconds, and the cast expects that row to be a
    /// ResearchesMiscModel. For example, UpgradeTimeH 4 gives 4 × SECONDS_IN_HOUR.
    /// </summary>
    public int getTotalUpgradeInSec()
    {
        if (getLevel() == getLevelCount(getTID()))
        {
            return 0;
        }
        return ((ResearchesMiscModel)getNextLevel()).UpgradeTimeH * Globals.SECONDS_IN_HOUR;
    }

    /// <summary>
    /// Fetches a row with getByTID(getTID(), level - 1) and returns that row's upgrade time to its
    /// next level. getCMLevel passes its level to getByTID unchanged, so the same argument selects
    /// rows one apart in the two methods.
    /// </summary>
    public int getTotalUpgradeInSec(int level)
    {
        return getByTID(getTID(), level - 1).getTotalUpgradeInSec();
    }

    public int getTotalRemoveInSec() { throw new System.NotImplementedException(); }

    /// <summary>
    /// The XP comes from the next row's UpgradeExp, or is 0 at the last level.
    /// </summary>
    public int getConstructionXP()
    {
        if (getLevel() == getLevelCount(getTID()))
        {
            return 0;
        }
        return ((ResearchesMiscModel)getNextLevel()).UpgradeExp;
    }

    public ICommonModel getNextLevel()
    {
        return getBMNextLevel(getTID());
    }

    public ICommonModel getLastLevel()
    {
        return getBMLastLevel(getTID());
    }

    public int getMinRange() { throw new System.NotImplementedException(); }

    public int getMaxRange() { throw new System.NotImplementedException(); }

    public bool isPassable() { throw new System.NotImplementedException(); }

    public float getAttackSpeed() { throw new System.NotImplementedException(); }

    public float getDamage() { throw new System.NotImplementedException(); }

    public float getDuration() { throw new System.NotImplementedException(); }

    /// <summary>
    /// getUIBigSprite and getUISprite make the same spriteFrameByName call with IconSWF and
    /// IconExportName, so both return the same sprite.
    /// </summary>
    public Sprite getUIBigSprite()
    {
        string name = IconExportName;
        return Prot2DSpriteCache.Instance.spriteFrameByName(IconSWF, name);
    }

    public Sprite getUISprite()
    {
        string name = IconExportName;

		return Prot2DSpriteCache.Instance.spriteFrameByName(IconSWF, name);
    }

    /// <summary>
    /// Returns the next row's ResearchLabLevel, or 0 when this row is already at the last level;
    /// getTHNextLevel forwards here.
    /// </summary>
    public int getAttackStationLevelReq()
    {
        if (getLevel() == getLevelCount(getTID()))
        {
            return 0;
        }
        return ((ResearchesMiscModel)getNextLevel()).ResearchLabLevel;
    }

    public ICommonModel getCMLevel(int level)
    {
        return getByTID(getTID(), level);
    }

    /// <summary>
    /// Returns the same type tag for every research row, whatever the TID field holds.
    /// </summary>
    public TID getTIDType()
    {
        return TID.TID_TYPE_MISC;
    }

    public string getQuality() { return String.Empty; }

    public int getElementTier() { return 0; }

    public int getCardsReq() { throw new System.NotImplementedException(); }

    public float getTrainingTime() { throw new NotImplementedException(); }

    public int getTrainCost() { throw new NotImplementedException(); }

    public EResource getTrainResource() { throw new NotImplementedException(); }

    public bool detectedByMindController() { throw new NotImplementedException(); }

    public bool convertibleByMindController() { throw new NotImplementedException(); }

    public int getQuestMustUse() { throw new System.NotImplementedException(); }

    public int getTHLevel() { throw new System.NotImplementedException(); }

	public int getUsageLevel() { throw new NotImplementedException(); }

	public int getEnergyTimeSec() { return 0; }
}
