/*
 * Serializable per-level trap data row, exposed through the common-model, effect, unit-transform
 * and affect-properties interfaces. Cost, range, duration, footprint and town-hall level come from
 * this row. Description, resource types and the pick-up, placing and appear effects are read from
 * the level-1 row for the same TID, and the export base from the first-level row, so these stay
 * the same across levels. Upgrade cost and the next town-hall requirement look ahead to the next
 * level's row. Build time is stored as days, hours, minutes and seconds and summed to seconds.
 */
using System;
using UnityEngine;

[Serializable()]
public class TrapModel : BaseModel<TrapModel>, IAffectProps, ICommonEffectModel, ICommonModel, IUnitTransform
{
    public string Name;
    public TID TID;
    public string TrapNameTID;
    public string InfoTID;
    public string ExportNameBase;
    public string ExportName;
    public bool AvailableInShop;
    /// <summary>
    /// Build time is split into days, hours, minutes and seconds; getTotalUpgradeInSec sums them.
    /// </summary>
    public int BuildTimeD;
    public int BuildTimeH;
    public int BuildTimeM;
    public int BuildTimeS;
    /// <summary>
    /// Resource name. Only the level-1 row's value drives getResourceCost and getResourceCostStr,
    /// while getBuildResource returns this row's own value.
    /// </summary>
    public string BuildResource;
    public int BuildCost;
    public string BuildResource2;
    public int BuildCost2;
    public int DamageRadius;
    /// <summary>
    /// Reported as the maximum range; the minimum range is always 0.
    /// </summary>
    public int TriggerRadius;
    /// <summary>
    /// Width and Height give the footprint in blocks for both the block size and the total size.
    /// </summary>
    public int Width;
    public int Height;
    public string Effect;
    public string Effect2;
    public string DamageEffect;
    public bool Passable;
    public bool EjectVictims;
    public int MinTriggerHousingLimit;
    public int EjectHousingLimit;
    public string ExportNameTriggered;
    public int ActionFrame;
    public string PickUpEffect;
    public string PlacingEffect;
    public string AppearEffect;
    /// <summary>
    /// Used as the effect duration, the buff time and the transform duration.
    /// </summary>
    public float Duration;
    public int SpeedMod;
    public int DamageMod;
    public bool AirTrigger;
    public bool GroundTrigger;
    public float HitDelay;
    /// <summary>
    /// Reported as the unit-transform maximum unit count.
    /// </summary>
    public int HitCnt;
    public string Projectile;
    public int TownHallLevel;
    public float TriggerTargetPerSec;

    /// <summary>
    /// Unit name for the transform; its level is fixed at 1.
    /// </summary>
    public string Unit;
    public int HousingSpace;
    public int ConstructionXP;

    /// <summary>
    /// Name of the AffectPropertiesModel whose negated Hitpoints is the trap's damage.
    /// </summary>
    public string AffectProperties;
    public float DebugDefensePowerPoints;

    public bool IsChickenTrap;

    // methods

    #region ICommonModel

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
        // Uses the level-1 row's InfoTID, so every level shows the same text.
        string nameTid = getByTID(getTID(), 1).InfoTID;

        return TextModel.findByNameAndReplaceLbs(nameTid);
    }

    public int getTrapHousingSpace()
    {
        throw new NotImplementedException();
    }

    public int getLevel()
    {
        return Level;
    }

    public int getTHNextLevel()
    {
        // Returns the town-hall level the next row needs, or -1 on the top level.
        if (getLastLevel().getLevel() > getLevel())
        {
            return getNextLevel().getTHLevel();
        }
        else
        {
            return -1;
        }
    }

    public EResource getResourceCost()
    {
        // Upper-cases the level-1 row's BuildResource and parses it with an empty default string;
        // that row's BuildResource must be non-null.
        return ParseUtils.parseEnum<EResource>(getByTID(TID, 1).BuildResource.ToUpper(), string.Empty);
    }

    public EResource getResourceCost2()
    {
        return ParseUtils.parseEnum<EResource>(getByTID(TID, 1).BuildResource2.ToUpper(), string.Empty);
    }

    public string getResourceCostStr()
    {
        return getByTID(TID, 1).BuildResource;
    }

    public EResource getResourceProduced()
    {
        throw new NotImplementedException();
    }

    public EResource getManaResource()
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Returns this row's own resource name, unlike getResourceCostStr.
    /// </summary>
    public string getBuildResource()
    {
        return BuildResource;
    }

    public string getBuildResource2()
    {
        return BuildResource2;
    }

    public int getResourcePerHour()
    {
        throw new NotImplementedException();
    }

    public int getCost()
    {
        return BuildCost;
    }

    public int getCost2()
    {
        return BuildCost2;
    }

    public int getUpgradeCost()
    {
        // Reads the next row's BuildCost only when the TID has several levels and this is not the
        // last one; a unique-level or top-level trap costs 0 here. Example: level 2 of 4 returns
        // level 3's BuildCost.
        int myCost = 0;
        if (!isUniqueLevel(TID) && getLastLevel().getLevel() != getLevel())     // level is starting at 1 in xml so this is < not <=
        {
            myCost = getBMNextLevel(TID).BuildCost;
        }
        // otherwise, it's the unique level and we take the unique level value, or it's the last one and the value is 0
        return myCost;
    }

    public int getUpgradeCost2()
    {
        // Same rule as getUpgradeCost, using BuildCost2.
        int myCost = 0;
        if (!isUniqueLevel(TID) && getLastLevel().getLevel() != getLevel())     // level is starting at 1 in xml so this is < not <=
        {
            myCost = getBMNextLevel(TID).BuildCost2;
        }
        // otherwise, it's the unique level and we take the unique level value, or it's the last one and the value is 0
        return myCost;
    }

    public int getHitPoints()
    {
        throw new NotImplementedException();
    }

    public int getHousingSpace()
    {
        return HousingSpace;
    }

    /// <summary>
    /// Reads the first-level row's ExportNameBase, so every level resolves its sprites from one
    /// base.
    /// </summary>
    public string getExportNameBase()
    {
        //compatibility to human need jump
        return getBMFirstLevel(getTID()).ExportNameBase;
    }

    public string getExportName()
    {
        return ExportName;
    }


    /// <summary>
    /// Gets the blocks that the trap consumes. This is the eatable rectangle, to know if it fits on the map.
    /// </summary>
    /// <returns>The block size.</returns>
    public Point getBlockSize ()
    {
        // Same Width by Height rectangle that getTotalSize returns.
        return new Point(Width, Height);
    }

    public Point getTotalSize()
    {
        return new Point(Width, Height);
    }

    /// <summary>
    /// Looks up the row for the given level and sums that row's own build time, so level 3 returns
    /// row 3's duration.
    /// </summary>
    public int getTotalUpgradeInSec(int level)
    {
        TrapModel tm = getByTID(TID, level);
        return tm.getTotalUpgradeInSec();
    }

    public int getTotalUpgradeInSec()
    {
        // Example: 1 day, 2 hours, 3 minutes and 4 seconds gives 86400 + 7200 + 180 + 4 = 93784
        // seconds.
        return BuildTimeD * 86400 + BuildTimeH * 3600 + BuildTimeM * 60 + BuildTimeS;
    }

    public int getTotalRemoveInSec()
    {
        throw new NotImplementedException();
    }

    public int getConstructionXP()
    {
        return ConstructionXP;
    }

    public ICommonModel getNextLevel()
    {
        return getBMNextLevel(TID);
    }
    public ICommonModel getLastLevel()
    {
        return getBMLastLevel(TID);
    }

    public int getMinRange ()
    {
        return 0;
    }
    public int getMaxRange ()
    {
        return TriggerRadius;
    }

    public bool isPassable()
    {
        return Passable;
    }

    public float getDamage()
    {
        float myFinalDmg = 0f;

        // Damage is the negated Hitpoints of the named AffectPropertiesModel, and an empty name
        // gives 0. Example: Hitpoints of -100 gives a damage of 100.
        if (AffectProperties != string.Empty)
        {
            myFinalDmg = -AffectPropertiesModel.FindByName(AffectProperties).Hitpoints;
        }

        return myFinalDmg;
    }

    public float getDuration()
    {
        return Duration;
    }

    public string getExportNameDestroyed()
    {
        return ExportNameTriggered;
    }

    public Sprite getUISprite()
    {
        // Frame named by this row's ExportName, taken from the first-level ExportNameBase set.
        Sprite cachedSprite = Prot2DSpriteCache.Instance.spriteFrameByName(getExportName(), getExportNameBase());

        return cachedSprite;
    }

	#endregion

    #region IUnitTransform

    public string getUnitName()
    {
        return Unit;
    }

    public int getUnitLevel()
    {
        // Spawned units always use level 1.
        return 1;
    }

    public float getTransfDuration()
    {
        return Duration;
    }

    public int getMaxUnits()
    {
        // HitCnt doubles as the maximum number of transformed units.
        return HitCnt;
    }

    #endregion

    #region ICommonEffectModel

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
        // Effects come from the level-1 row, so they match across levels.
        return getByTID(TID, 1).PickUpEffect;
    }

    public string getPlacingEffect()
    {
        return getByTID(TID, 1).PlacingEffect;
    }

    public string getAppearEffect()
    {
        return getByTID(TID, 1).AppearEffect;
    }

    public string getDestroyEffect()
    {
        throw new NotImplementedException();
    }

    public string getTravelingEffect()
    {
        throw new NotImplementedException();
    }

    #endregion

    public float getAttackSpeed()
    {
        // Fixed attack speed of 1.
        return 1;
    }

    public Sprite getUIBigSprite()
    {
        return getUISprite();
    }

    public string getNameTID()
    {
        return TrapNameTID;
    }

    // *** PROT 2.0 ***
    public int getAttackStationLevelReq()
    {
        throw new NotImplementedException();
    }

    public ICommonModel getCMLevel(int level)
    {
        // Direct lookup by level with no clamping to the top level.
        return BaseModel<TrapModel>.getByTID(TID, level);
    }

    public TID getTIDType()
    {
        // Reports TID_NONE as its type.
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

    public int getTHLevel()
    {
        // Town-hall level this row requires; getTHNextLevel reads it from the next row.
        return TownHallLevel;
    }

    public int getQuestMustUse()
    {
        throw new NotImplementedException();
    }

    #region IAffectProps

    public bool applyOnce()
    {
        // Props are not one-shot, are not additive and are reset on finish; they start with no
        // delay and last Duration.
        return false;
    }

    public bool additiveAffectProps()
    {
        return false;
    }

    public bool resetPropsOnFinish()
    {
        return true;
    }

    public float getDelay()
    {
        return 0;
    }

    public float getBuffTime()
    {
        return Duration;
    }

    public float getBufftimeTargetPerSec()
    {
        return 0;
    }

    #endregion

    public int getEnergyTimeSec()
    {
        return 0;
    }

    public int getUsageLevel()
    {
        throw new NotImplementedException();
    }

    public bool IsPreferedTarget(string name)
    {
        // No preferred targets: never matches any name, and the multiplier is a neutral 1.
        return false;
    }

    public int PreferedTargetMult()
    {
        return 1;
    }
}
