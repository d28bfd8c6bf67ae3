/*
 * Serializable per-level spell data row, exposed through the common-model, unit-transform and
 * affect-properties interfaces. Most getters return this row's own fields. Level-dependent values
 * are the upgrade cost, upgrade time and research-lab requirement: these compare this row's Level
 * with the level count for its TID and, below the top level, read the value from the next level's
 * row. Hit points and damage come from the spawned unit's model or from a named
 * AffectPropertiesModel. Text and sprites are resolved by name through TextModel and the shared
 * sprite cache.
 */
using System;
using UnityEngine;

[Serializable()]
public class SpellModel : BaseModel<SpellModel>, IAffectProps, ICommonModel, IUnitTransform
{
    public string Name;
    public TID TID;
    public string SpellNameTID;
    public string InfoTID;
    public int ElementTier;
    public bool ShowInResearchLab;
    public int SpellHouseLevel;
    public int ResearchLabLevel;
    /// <summary>
    /// Seconds needed to upgrade into this level; getTotalUpgradeInSec reads it from the next
    /// level's row.
    /// </summary>
    public int UpgradeTimeS;
    /// <summary>
    /// Resource name that getResourceCost upper-cases and parses, so it must be non-null.
    /// </summary>
    public string UpgradeResource;
    public int UpgradeCost;
    public string UpgradeResource2;
    public int UpgradeCost2;
    public int UpgradeExp;
    public int MinRadius;
    /// <summary>
    /// Reported as the spell's maximum range.
    /// </summary>
    public int Radius;
    public string IconExportName;
    public string BigPicture;
    public string DragEffect;
    public string PreDeployEffect;
    public string DeployEffect;
    public int DeployEffect2Delay;
    public string DeployEffect2;
    public float BuffTime;
    public float StartDelay;
    /// <summary>
    /// Returned by getDuration as the active duration.
    /// </summary>
    public float DurationActive;
    public float TriggerTargetPerSec;
    public bool Shared;
    public string AffectTeam;
    public bool SpawnRandOffset;
    /// <summary>
    /// Unit lifetime, reported as the transform duration.
    /// </summary>
    public float UnitDuration;
    public int MinUnitsPerWave;
    public int MaxUnitsPerWave;
    public int MaxUnits;
	public int ManaCost;
    public bool DestroyWhenSpawnUnitDies;
    public string UnitOnSpawn;
    /// <summary>
    /// Spawned unit name; when set, hit points and damage are looked up from that unit's model at
    /// UnitLevel.
    /// </summary>
    public string Unit;
    public int UnitLevel;
    public string Unit2;
    public int UnitLevel2;
    public int HousingPerMana;
    public int HousingSpace;
    public int ResurectHPPercentage;
    public bool CanModifyEndBattleResult;

    /// <summary>
    /// Name of an AffectPropertiesModel looked up at level 1; when set and found, it supplies hit
    /// points and replaces the unit-based damage.
    /// </summary>
    public string AffectProperties;
    public bool TargetsAttacker;
    public bool TargetsDefender;
    public bool TargetUnits;
    public bool TargetBuildings;
    public bool TargetsTraps;
    public bool TargetsDeadCharacters;
    public bool AirTargets;
    public bool GroundTargets;
    /// <summary>
    /// Damage modifier and class name used by IsPreferedTarget and PreferedTargetMult.
    /// </summary>
    public int PreferedTargetDamageMod;
    public string PreferedTargetClass;
    public bool OnlyPreferedTarget;

    #region IUnitTransform

    string IUnitTransform.getUnitName()
    {
        throw new NotImplementedException();
    }
    int IUnitTransform.getUnitLevel()
    {
        throw new NotImplementedException();
    }
    float IUnitTransform.getTransfDuration()
    {
        throw new NotImplementedException();
    }
    int IUnitTransform.getMaxUnits()
    {
        throw new NotImplementedException();
    }
    public string getUnitName()
    {
        return Unit;
    }
    /// <summary>
    /// Returns 0 for every spell.
    /// </summary>
    public int getCardsReq()
    {
        return 0;
    }

    public int getUnitLevel()
    {
        return UnitLevel;
    }

    public int getTrapHousingSpace()
    {
        throw new NotImplementedException();
    }

    public float getTransfDuration()
    {
        return UnitDuration;
    }

    public int getMaxUnits()
    {
        return MaxUnits;
    }

    /// <summary>
    /// Spells report a fixed attack speed of 1.
    /// </summary>
    public float getAttackSpeed()
    {
        return 1.0f;
    }

    /// <summary>
    /// Reuses the normal GUI sprite as the big sprite.
    /// </summary>
    public Sprite getUIBigSprite()
    {
        return getUISprite();
    }

    public string getExportNameDestroyed()
    {
        throw new NotImplementedException();
    }

    #endregion

    #region ICOMMONMODEL

    public string getName()
    {
        return Name;
    }

    public TID getTID()
    {
        return TID;
    }

    /// <summary>
    /// Localizes InfoTID through TextModel with no tag replacements; the result is null when no
    /// text row has that name.
    /// </summary>
    public string getDescription()
    {
        return TextModel.findByNameAndReplaceLbs(InfoTID);
    }

    public int getLevel()
    {
        return Level;
    }

    /// <summary>
    /// Research-lab level stored on this row.
    /// </summary>
    public int getTHLevel()
    {
        return ResearchLabLevel;
    }

    /// <summary>
    /// Next level's research-lab requirement, or 0 on the top level.
    /// </summary>
    public int getTHNextLevel()
    {
        return getAttackStationLevelReq();
    }

    /// <summary>
    /// Upper-cases UpgradeResource and parses it to EResource, passing FOOD as the default value.
    /// </summary>
    public EResource getResourceCost()
    {
        return ParseUtils.parseEnum(UpgradeResource.ToUpper(), EResource.FOOD);
    }

    public EResource getResourceCost2()
    {
        return ParseUtils.parseEnum(UpgradeResource2.ToUpper(), EResource.FOOD);
    }

    /// <summary>
    /// Raw resource name, not parsed.
    /// </summary>
    public string getResourceCostStr()
    {
        return UpgradeResource;
    }

    public EResource getResourceProduced()
    {
        throw new NotImplementedException();
    }

    public EResource getManaResource()
    {
        throw new NotImplementedException();
    }

    public string getBuildResource()
    {
        throw new NotImplementedException();
    }

    public string getBuildResource2()
    {
        throw new NotImplementedException();
    }

    public int getResourcePerHour()
    {
        throw new NotImplementedException();
    }

    public int getCost()
    {
        return UpgradeCost;
    }

    public int getCost2()
    {
        return UpgradeCost2;
    }

    /// <summary>
    /// Cost of reaching the next level, taken from that level's row; 0 once Level equals the level
    /// count. Example: at level 2 of 5, it returns level 3's UpgradeCost.
    /// </summary>
    public int getUpgradeCost()
    {
        if (getLevel() != getLevelCount(getTID()))      // if it's not last level
        {
            return getNextLevel().getCost();
        }

        return 0;
    }

    public int getUpgradeCost2()
    {
        if (getLevel() != getLevelCount(getTID()))      // if it's not last level
        {
            return getNextLevel().getCost2();
        }

        return 0;
    }

    /// <summary>
    /// Checks the spawned unit first and returns its hit points if that unit model is found.
    /// Otherwise it uses the level-1 AffectPropertiesModel's Hitpoints, and it returns 0 when
    /// neither name is set.
    /// </summary>
    public int getHitPoints()
    {
        ICommonModel myModel;
        if (!string.IsNullOrEmpty(Unit))
        {
            myModel = UnitModel.FindByName(Unit, UnitLevel);
            if (myModel != null)
            {
                return myModel.getHitPoints();
            }
        }
        if (!string.IsNullOrEmpty(AffectProperties))
        {
            AffectPropertiesModel myAffectPropertiesModel = AffectPropertiesModel.FindByName(AffectProperties, 1);
            return myAffectPropertiesModel.Hitpoints;
        }
        return 0;
    }

    public int getHousingSpace()
    {
        return 1;
    }

    public string getExportNameBase()
    {
        return IconExportName;
    }

    public string getExportName()
    {
        return IconExportName;
    }

    public Point getBlockSize()
    {
        throw new NotImplementedException();
    }
    public Point getTotalSize()
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Time to upgrade from this level, read from the next level's UpgradeTimeS; 0 on the top
    /// level.
    /// </summary>
    public int getTotalUpgradeInSec()
    {
        if (getLevel() != getLevelCount(getTID()))   // if it's not last level
        {
            return ((SpellModel)getNextLevel()).UpgradeTimeS;
        }

        return 0;
    }

    /// <summary>
    /// Time to reach the given level: fetches the row for level - 1 and asks it for its next-level
    /// time. Example: level 3 reads row 2, which returns row 3's UpgradeTimeS.
    /// </summary>
    public int getTotalUpgradeInSec(int level)
    {
        return getByTID(getTID(), level - 1).getTotalUpgradeInSec();
    }

    public int getTotalRemoveInSec()
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Experience granted for the upgrade.
    /// </summary>
    public int getConstructionXP()
    {
        return UpgradeExp;
    }

    public ICommonModel getNextLevel()
    {
        return getBMNextLevel(getTID());
    }

    public ICommonModel getLastLevel()
    {
        return getBMLastLevel(getTID());
    }

    public int getMinRange()
    {
        throw new NotImplementedException();
    }

    public int getMaxRange()
    {
        return Radius;
    }

    public bool isPassable()
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Starts from the spawned unit's damage when that unit model is found. A set AffectProperties
    /// whose model is found replaces that value with the negated HitpointsBuilding, so a
    /// HitpointsBuilding of -50 gives a damage of 50.
    /// </summary>
    public float getDamage()
    {
        float myDmg = 0f;
        ICommonModel myModel;

        if (!string.IsNullOrEmpty(Unit))
        {
            myModel = UnitModel.FindByName(Unit, UnitLevel);
            if (myModel != null)
            {
                myDmg = myModel.getDamage();
            }
        }
        if (!string.IsNullOrEmpty(AffectProperties))
        {
            AffectPropertiesModel myAffectPropertiesModel = AffectPropertiesModel.FindByName(AffectProperties, 1);
            if (myAffectPropertiesModel != null)
            {
                return -myAffectPropertiesModel.HitpointsBuilding;
            }
        }
        return myDmg;
    }

    public float getDuration()
    {
        return DurationActive;
    }

    /// <summary>
    /// Fetches the GUI sprite named by IconExportName from the shared sprite cache.
    /// </summary>
    public Sprite getUISprite()
    {
        Sprite cachedSprite = Prot2DSpriteCache.Instance.getGUISprite(getExportName());

        return cachedSprite;
    }

    public string getNameTID()
    {
        return SpellNameTID;
    }

    #endregion

    // *** PROT 2.0 ***
    public int getAttackStationLevelReq()
    {
        // Returns the next level's ResearchLabLevel, or 0 on the top level; getTHNextLevel reports
        // this value.
        if (getLevel() != getLevelCount(getTID()))      // if it's not last level
        {
            return ((SpellModel)getNextLevel()).ResearchLabLevel;
        }

        return 0;
    }

    /// <summary>
    /// Clamps to the top level. A request at or above the last row's Level returns the last row,
    /// and anything lower is looked up by TID. Example: with 5 levels, 7 gives level 5 and 3 gives
    /// level 3.
    /// </summary>
    public ICommonModel getCMLevel(int level)
    {
        ICommonModel myModel = getLastLevel();
        if (level < myModel.getLevel())
        {
            myModel = SpellModel.getByTID(TID, level);
        }
        return myModel;
    }

    /// <summary>
    /// Every spell row reports the spell TID type.
    /// </summary>
    public TID getTIDType()
    {
        return TID.TID_TYPE_SPELL;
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

    /// <summary>
    /// Affect properties are not applied once only, are not additive, and are reset when the effect
    /// finishes.
    /// </summary>
    public bool applyOnce()
    {
        return false;
    }

    public bool additiveAffectProps()
    {
        return false;
    }

    #region IAffectsProps

    public bool resetPropsOnFinish()
    {
        return true;
    }

    /// <summary>
    /// StartDelay delays the effect and BuffTime sets how long it lasts.
    /// </summary>
    public float getDelay()
    {
        return StartDelay;
    }

    public float getBuffTime()
    {
        return BuffTime;
    }

    public float getBufftimeTargetPerSec()
    {
        return 0;
    }

    /// <summary>
    /// SpellHouseLevel is reported as the usage level.
    /// </summary>
    public int getUsageLevel()
    {
        return SpellHouseLevel;
    }

    public int getEnergyTimeSec()
    {
        return 0;
    }

    #endregion

    #region Prefered Target
    /// <summary>
    /// Exact, case-sensitive match against PreferedTargetClass; two null values also match.
    /// </summary>
    public bool IsPreferedTarget(string target)
    {
        return PreferedTargetClass == target;
    }

    /// <summary>
    /// Raw PreferedTargetDamageMod, returned without scaling.
    /// </summary>
    public int PreferedTargetMult()
    {
        return PreferedTargetDamageMod;
    }
    #endregion
}
