/*
 * Describes an environment object on the map and exposes it through ICommonModel and
 * ICommonEffectModel. Most getters return a column unchanged. A few derive their value.
 * getTotalRemoveInSec adds the day, hour, minute and second columns together, and getResourceCost
 * parses the ClearResource text into an EResource. getCMLevel and getPickUpEffect look up the
 * sibling row that has the same TID through BaseModel.getByTID. Sprites come from the shared
 * SpriteCache, keyed by the two export names. Members that have no meaning for environment objects
 * throw NotImplementedException.
 */
using System;

using UnityEngine;

[Serializable]
public class EnvironmentModel : BaseModel<EnvironmentModel>, ICommonEffectModel, ICommonModel
{
    public string Name;
    public TID TID;
    public string EnvironmentNameTID;
    public string VolcanoExportName;
    public string ExportName;
    public string ExportNameBase;
    public int ClearTimeSeconds;
    /// <summary>
    /// Compared case-sensitively with "big" and "small" by isBig and isSmall; any other text,
    /// including "Big", makes both false.
    /// </summary>
    public string Size;
    /// <summary>
    /// Width and Height give getTotalSize; EnvWidth and EnvHeight give getBlockSize.
    /// </summary>
    public int Width;
    public int Height;
    public int EnvWidth;
    public int EnvHeight;
    public bool Passable;
    public bool Interactuable;
    public string ClearResource;
    public int ClearCost;
    /// <summary>
    /// ClearTimeD, H, M and S are summed into seconds by getTotalRemoveInSec.
    /// </summary>
    public int ClearTimeD;
    public int ClearTimeH;
    public int ClearTimeM;
    public int ClearTimeS;
    public int RespawnWeight;
    public int TownHallLevel;
    public bool DynamicSprite;

    public bool DynamicBlocking;
    public bool HasGround;

    public bool CountAsObstacle;

    /// <summary>
    /// getPickUpEffect reads this column from the level-1 row that has the same TID, so values on
    /// other levels' rows are not returned there.
    /// </summary>
    public string PickUpEffect;

    /// <summary>
    /// Example: 1 minute 30 seconds gives 89 seconds after the one-second reduction, then 89000 ms.
    /// </summary>
    public int getTotalRemoveInMS()
    {
        return getTotalRemoveInSec() * 1000;
    }

    public string getName()
    {
        return Name;
    }

    public TID getTID()
    {
        return TID;
    }

    public string getDescription()
    {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// Level is not declared in this class, so it comes from BaseModel.
    /// </summary>
    public int getLevel()
    {
        return Level;
    }

    public int getTHNextLevel()
    {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// Upper-cases the column text before parsing and passes EResource.GOLD's name as
    /// ParseUtils.parseEnum's second argument; a null ClearResource throws at ToUpper.
    /// </summary>
    public EResource getResourceCost()
    {
        return ParseUtils.parseEnum<EResource>(ClearResource.ToUpper(), EResource.GOLD.ToString());
    }

    /// <summary>
    /// Returns the raw column text in its original case, not the parsed enum.
    /// </summary>
    public string getResourceCostStr()
    {
        return ClearResource;
    }

    public EResource getResourceProduced()
    {
        throw new System.NotImplementedException();
    }

    public EResource getManaResource()
    {
        throw new NotImplementedException();
    }

    public int getResourcePerHour()
    {
        throw new System.NotImplementedException();
    }

    public int getCost()
    {
        return ClearCost;
    }

    /// <summary>
    /// Environment rows have no second cost, so this is always 0.
    /// </summary>
    public int getCost2()
    {
        return 0;
    }

    public int getHitPoints()
    {
        throw new System.NotImplementedException();
    }

    public int getHousingSpace()
    {
        throw new System.NotImplementedException();
    }

    public string getExportNameBase()
    {
        return ExportNameBase;
    }

    public string getExportName()
    {
        return ExportName;
    }

    /// <summary>
    /// Uses EnvWidth/EnvHeight, while getTotalSize uses Width/Height; the two sizes come from
    /// different columns.
    /// </summary>
    public Point getBlockSize()
    {
        return new Point(EnvWidth, EnvHeight);
    }

    public Point getTotalSize()
    {
        return new Point(Width, Height);
    }

    public EResource getResourceCost2()
    {
        throw new System.NotImplementedException();
    }

    public string getBuildResource2()
    {
        throw new System.NotImplementedException();
    }

    public int getUpgradeCost2()
    {
        throw new System.NotImplementedException();
    }

    public string getBuildResource()
    {
        throw new System.NotImplementedException();
    }

    public int getUpgradeCost()
    {
        throw new System.NotImplementedException();
    }

    public int getTotalUpgradeInSec()
    {
        throw new System.NotImplementedException();
    }

    public int getTotalRemoveInSec()
    {
        // Example: D=0, H=1, M=2, S=3 gives 3600 + 120 + 3 - 1 = 3722. All-zero columns give -1.
        // The arithmetic is plain int, so very large day counts overflow.
        return ClearTimeD * 24 * 3600 + ClearTimeH * 3600 + ClearTimeM * 60 + ClearTimeS - 1;//decrease 1sec to have the effect sync with removal
    }

    public int getConstructionXP()
    {
        throw new System.NotImplementedException();
    }

    public ICommonModel getNextLevel()
    {
        throw new System.NotImplementedException();
    }


    /// <summary>
    /// Returns this row itself; no level chain is walked.
    /// </summary>
    public ICommonModel getLastLevel()
    {
        return this;
    }

    public int getTotalUpgradeInSec(int level)
    {
        throw new System.NotImplementedException();
    }

    public int getMinRange()
    {
        throw new System.NotImplementedException();
    }

    public int getMaxRange()
    {
        throw new System.NotImplementedException();
    }

    public bool isPassable()
    {
        return Passable;
    }

    public string getExportNameDestroyed()
    {
        throw new System.NotImplementedException();
    }

    public float getDamage()
    {
        throw new System.NotImplementedException();
    }

    public float getDuration()
    {
        throw new System.NotImplementedException();
    }

    public Sprite getUISprite()
    {
        // Looks the frame up by export name and export base in the shared Prot2DSpriteCache
        // instance.
        var ret = SpriteCache<Prot2DSpriteCache>.Instance.spriteFrameByName(getExportName(), getExportNameBase());
        return ret;
    }

    public float getAttackSpeed()
    {
        throw new System.NotImplementedException();
    }

    public Sprite getUIBigSprite()
    {
        // The big and small UI sprites are the same frame.
        return getUISprite();
    }

    public string getAttackEffect()
    {
        throw new NotImplementedException();
    }

    public string getHitEffect()
    {
        throw new NotImplementedException();
    }

    public string getDieEffect()
    {
        throw new NotImplementedException();
    }

    public string getPickUpEffect()
    {
        // Looks up the level-1 row by TID on every call rather than reading this row's own
        // PickUpEffect.
        return BaseModel<EnvironmentModel>.getByTID(TID, 1).PickUpEffect;
    }

    public string getPlacingEffect()
    {
        throw new NotImplementedException();
    }

    public string getAppearEffect()
    {
        throw new NotImplementedException();
    }

    public string getDestroyEffect()
    {
        throw new NotImplementedException();
    }

    public string getTravelingEffect()
    {
        throw new NotImplementedException();
    }

    public int getTrapHousingSpace()
    {
        throw new NotImplementedException();
    }


    public bool isBig()
    {
        return Size == "big";
    }

    public bool isSmall()
    {
        return Size == "small";
    }

    public string getNameTID()
    {
        return EnvironmentNameTID;
    }

    public int getAttackStationLevelReq()
    {
        throw new NotImplementedException();
    }

    //Return the level model
    public ICommonModel getCMLevel(int level)
    {
        // Asks BaseModel for the row that shares this TID at the requested level, so each level of
        // an environment object is a separate row.
        return BaseModel<EnvironmentModel>.getByTID(getTID(), level);
    }


    public TID getTIDType()
    {
        // Every environment row reports TID_NONE as its type, whatever its own TID is.
        return TID.TID_NONE;
    }

    public string getQuality()
    {
        return string.Empty;
    }

    public int getElementTier()
    {
        return 0;
    }

    public int getCardsReq()
    {
        throw new NotImplementedException();
    }

    public float getTrainingTime()
    {
        throw new NotImplementedException();
    }

    public int getTrainCost()
    {
        throw new NotImplementedException();
    }

    public EResource getTrainResource()
    {
        throw new NotImplementedException();
    }

    public bool detectedByMindController()
    {
        throw new NotImplementedException();
    }

    public bool convertibleByMindController()
    {
        throw new NotImplementedException();
    }

    public int getQuestMustUse()
    {
        throw new NotImplementedException();
    }

	public int getTHLevel(){
		throw new NotImplementedException();
	}

	public int getUsageLevel(){
		throw new NotImplementedException();
	}

    public int getEnergyTimeSec()
    {
        // Fixed 0; environment rows carry no energy time column.
        return 0;
    }
}
