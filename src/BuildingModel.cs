/*
 * Holds one level's row of building data as a serializable model and answers the ICommonModel,
 * ICommonEffectModel and IAffectProps queries from it. Most getters return this row's own fields.
 * A few read the row that getBMFirstLevel returns for this TID, whatever level this row is: the
 * description, the cost resource types, the export base name, and the pick-up, placing and appear
 * effects. Upgrade queries look up the next and last rows by TID and answer -1 or 0 at the top
 * level. Times are turned from day, hour, minute and second columns into seconds.
 */
using System;
using UnityEngine;

/// <summary>
/// One row of the "buildings" table: a building at one level. BuildCost/BuildResource/BuildTime*
/// of level n are what it takes to build (level 1) or upgrade to level n; TownHallLevel is the town
/// hall level that level needs. Width/Height are the cells it takes on the map, BuildingW/BuildingH
/// the cells that block movement. Resource buildings produce ProducesResource at ResourcePerHour
/// up to ResourceMax and store up to MaxStored*; defenses use the battle columns.
/// </summary>
[Serializable]
public class BuildingModel : BaseModel<BuildingModel>, ICommonModel, ICommonEffectModel, IAffectProps
{
    public string Name;
    public TID TID;
    public string BuildingNameTID;
    public string InfoTID;
    public string BuildingClass;
    // build and upgrade
    public int TownHallLevel;
    /// <summary>
    /// The four BuildTime columns are summed into seconds by getTotalUpgradeInSec, so any of them
    /// may be zero.
    /// </summary>
    public int BuildTimeD;
    public int BuildTimeH;
    public int BuildTimeM;
    public int BuildTimeS;
    public string BuildResource;
    public int BuildCost;
    public string BuildResource2;
    public int BuildCost2;
    public int ConstructionXP;
    public int RepairCost;
    public int RepairTimeS;
    // graphics
    public string ExportName;
    public string ExportNameBase;
    public string ExportNameDestroyed;
    public string PVEBuildingImage;
    public string HalfDestroyedImg;
    public float StartOffsetY;
    // size
    public int Width;
    public int Height;
    public int BuildingW;
    public int BuildingH;
    public bool Passable;
    public int Hitpoints;
    // resources
    public string ProducesResource;
    public int ResourcePerHour;
    public int ResourceMax;
    public int MaxStoredGold;
    public int MaxStoredFood;
    public int MaxStoredMana;
    public int MaxStoredStone;
    public int MaxStoredGem;
    public int EnergyTimeS;
    // units, spells and mana
    public int HousingSpace;
    public int NumUnits;
    public int NumSpells;
    public int UnitProduction;
    public string DefaultUnit;
    public int TrainSpeedMultiplier;
    public string ManaResource;
    public int ManaTrainingTime;
    public int ManaTrainingCost;
    // defense
    public int Damage;
    public int Damage2;
    public int Damage3;
    public int DamageAfter3Hits;
    public int DamageAfter9Hits;
    public int DamageRadius;
    public int DamageRadius2;
    public int DamageRadius3;
    public float AttackSpeed;
    public int AttackRange;
    public int MinAttackRange;
    public string Projectile;
    public bool AirTargets;
    public bool GroundTargets;
    public bool DetectSmokeUnits;
    public bool DamageOnDestroy;
    public int NumDeploysToActivate;
    public string AffectProperties;
    /// <summary>
    /// Serves both getDuration and the IAffectProps buff time.
    /// </summary>
    public float Duration;
    public float TriggerTargetPerSec;
    /// <summary>
    /// Matched exactly, case included, by IsPreferedTarget; empty means no preferred target.
    /// </summary>
    public string PreferedTargetClass;
    public int PreferedTargetDamageMod;
    public int BoosterTowerInc;
    public bool CanBeBoosted;
    public int IceAttackSpeedInc;
    public int ChainLightingRad;
    public float ManaChargeExponentialBaseDmg;
    public int ManaChargeMaxPhases;
    public int ManaChargeManaThreshold;
    // loot in battle
    public string ChestStolen;
    public int ChestStolenLvl;
    public int MaxManaStolen;
    public float DebugDefensePowerPoints;
    // effects
    public string AttackEffect;
    public string HitEffect;
    public string DestroyEffect;
    public string PickUpEffect;
    public string PlacingEffect;
    public string AppearEffect;
    public string DoomChargeMaxEffect;
    public string ChainLightingSecondAttackEffect;

    //------------------------------------------------------------------------
    public BuildingModel getBMFirstLevel()
    {
        return getBMFirstLevel(TID);
    }

    //------------------------------------------------------------------------
    /// <summary>
    /// Seconds a repair of this building takes.
    /// </summary>
    public int getRepairTotalTime()
    {
        return RepairTimeS;
    }

    #region ICommonModel

    public string getName()
    {
        return Name;
    }

    public string getNameTID()
    {
        return BuildingNameTID;
    }

    public TID getTID()
    {
        return TID;
    }

    public string getDescription()
    {
        // InfoTID is taken from the row getBMFirstLevel returns for this TID, so every level shows
        // the same text.
        return TextModel.findByNameAndReplaceLbs(getBMFirstLevel().InfoTID);
    }

    public int getLevel()
    {
        return Level;
    }

    public int getTHLevel()
    {
        return TownHallLevel;
    }

    public int getUsageLevel()
    {
        // Returns the same value as getTHLevel.
        return TownHallLevel;
    }

    public int getTHNextLevel()
    {
        // There is a next row only while the last row's level is above this one. With levels 1 to
        // 5, level 3 returns the town hall level of level 4, and level 5 returns -1.
        if (getLastLevel().getLevel() > getLevel())
        {
            return getNextLevel().getTHLevel();
        }

        return -1;
    }

    public int getAttackStationLevelReq()
    {
        // Inherits the -1 that getTHNextLevel gives on the last level.
        return getTHNextLevel();
    }

    public EResource getResourceCost()
    {
        // The type comes from the row getBMFirstLevel returns, upper-cased before parsing, so
        // every level reports the same cost resource.
        return ParseUtils.parseEnum<EResource>(getBMFirstLevel().BuildResource.ToUpper(), string.Empty);
    }

    public EResource getResourceCost2()
    {
        return ParseUtils.parseEnum<EResource>(getBMFirstLevel().BuildResource2.ToUpper(), string.Empty);
    }

    public string getResourceCostStr()
    {
        // Unlike getBuildResource, this returns the string from the getBMFirstLevel row rather
        // than from this row.
        return getBMFirstLevel().BuildResource;
    }

    public EResource getResourceProduced()
    {
        return ParseUtils.parseEnum<EResource>(ProducesResource.ToUpper(), EResource.SIZE);
    }

    public EResource getManaResource()
    {
        return ParseUtils.parseEnum<EResource>(ManaResource.ToUpper(), EResource.MANA);
    }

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
        return ResourcePerHour;
    }

    public int getCost()
    {
        return BuildCost;
    }

    public int getCost2()
    {
        return BuildCost2;
    }

    /// <summary>
    /// Per the table's rule that level n's BuildCost is the price of reaching n, the upgrade price
    /// is the next row's BuildCost, not this row's.
    /// </summary>
    public int getUpgradeCost()
    {
        int myCost = 0;
        // A unique-level building, or one already at the last level, costs 0 to upgrade.
        if (!isUniqueLevel(TID) && getLastLevel().getLevel() != getLevel())
        {
            myCost = getBMNextLevel(TID).BuildCost;
        }
        // otherwise it's the unique level or the last one and there is nothing to pay
        return myCost;
    }

    public int getUpgradeCost2()
    {
        int myCost = 0;
        // Same gating as getUpgradeCost, applied to the second resource.
        if (!isUniqueLevel(TID) && getLastLevel().getLevel() != getLevel())
        {
            myCost = getBMNextLevel(TID).BuildCost2;
        }
        return myCost;
    }

    public int getHitPoints()
    {
        return Hitpoints;
    }

    public int getHousingSpace()
    {
        return HousingSpace;
    }

    public int getTrapHousingSpace()
    {
        return 0;
    }

    public string getExportNameBase()
    {
        // The base name comes from the getBMFirstLevel row and is shared by all levels, while
        // getExportName is per level.
        return getBMFirstLevel().ExportNameBase;
    }

    public string getExportName()
    {
        return ExportName;
    }

    public string getExportNameDestroyed()
    {
        return ExportNameDestroyed;
    }

    /// <summary>
    /// Cells that block movement.
    /// </summary>
    public Point getBlockSize()
    {
        return new Point(BuildingW, BuildingH);
    }

    /// <summary>
    /// Cells taken on the map.
    /// </summary>
    public Point getTotalSize()
    {
        return new Point(Width, Height);
    }

    public int getTotalUpgradeInSec()
    {
        // Days, hours and minutes are scaled to seconds. For example, D=1, H=2, M=3, S=4 gives
        // 86400 + 7200 + 180 + 4 = 93784.
        return BuildTimeD * 86400 + BuildTimeH * 3600 + BuildTimeM * 60 + BuildTimeS;
    }

    public int getTotalUpgradeInSec(int level)
    {
        // A level below 1 is raised to 1, so level 0 or a negative level reads level 1's build
        // time.
        return getByTID(TID, Mathf.Max(1, level)).getTotalUpgradeInSec();
    }

    public int getTotalRemoveInSec()
    {
        return 0;
    }

    public int getConstructionXP()
    {
        return ConstructionXP;
    }

    public ICommonModel getNextLevel()
    {
        return getBMNextLevel(TID);
    }

    public ICommonModel getCMLevel(int level)
    {
        // Same clamp as getTotalUpgradeInSec(level): a level of 0 or below returns the level 1
        // row.
        return getByTID(TID, Mathf.Max(1, level));
    }

    public ICommonModel getLastLevel()
    {
        return getBMLastLevel(TID);
    }

    public int getMinRange()
    {
        return MinAttackRange;
    }

    public int getMaxRange()
    {
        return AttackRange;
    }

    public bool isPassable()
    {
        return Passable;
    }

    public float getAttackSpeed()
    {
        return AttackSpeed;
    }

    public float getDamage()
    {
        // The Damage column is used as it stands whenever it is non-zero.
        float myFinalDmg = Damage;

        if (myFinalDmg == 0 && !string.IsNullOrEmpty(AffectProperties))
        {
            // The damage is read from the level 1 row of the named affect properties.
            AffectPropertiesModel apModel = AffectPropertiesModel.FindByName(AffectProperties, 1);
            if (apModel != null)
            {
                // The sign of its Hitpoints is flipped: Hitpoints of -40 gives a damage of 40. If
                // no row is found, the damage stays 0.
                myFinalDmg = -apModel.Hitpoints;
            }
        }

        return myFinalDmg;
    }

    public float getDuration()
    {
        return Duration;
    }

    public int getCardsReq()
    {
        return 0;
    }

    public Sprite getUISprite()
    {
        // The frame is looked up by this level's export name together with the base name shared by
        // all levels.
        return Prot2DSpriteCache.Instance.spriteFrameByName(getExportName(), getExportNameBase());
    }

    public Sprite getUIBigSprite()
    {
        // The big sprite is the same frame as the small one.
        return getUISprite();
    }

    public bool detectedByMindController()
    {
        return false;
    }

    public bool convertibleByMindController()
    {
        return false;
    }

    public TID getTIDType()
    {
        return TID.TID_NONE;
    }

    public int getEnergyTimeSec()
    {
        return EnergyTimeS;
    }

    #endregion

    #region ICommonEffectModel

    public string getAttackEffect()
    {
        return AttackEffect;
    }

    public string getHitEffect()
    {
        return HitEffect;
    }

    public string getDieEffect()
    {
        // Returns the same column as getDestroyEffect.
        return DestroyEffect;
    }

    public string getPickUpEffect()
    {
        // The pick-up, placing and appear effects come from the getBMFirstLevel row, so later
        // levels cannot override them.
        return getBMFirstLevel().PickUpEffect;
    }

    public string getPlacingEffect()
    {
        return getBMFirstLevel().PlacingEffect;
    }

    public string getAppearEffect()
    {
        return getBMFirstLevel().AppearEffect;
    }

    public string getDestroyEffect()
    {
        return DestroyEffect;
    }

    public string getTravelingEffect()
    {
        // Buildings have no travelling effect, so this is always empty.
        return string.Empty;
    }

    #endregion

    #region IAffectProps

    public bool applyOnce()
    {
        return false;
    }

    public bool additiveAffectProps()
    {
        return false;
    }

    public bool resetPropsOnFinish()
    {
        // Effects from this building are undone when they finish, are not applied once and are not
        // additive.
        return true;
    }

    public float getDelay()
    {
        return 0;
    }

    public float getBuffTime()
    {
        // Buff time and getDuration both return Duration.
        return Duration;
    }

    public float getBufftimeTargetPerSec()
    {
        return TriggerTargetPerSec;
    }

    public bool IsPreferedTarget(string name)
    {
        // A null or empty PreferedTargetClass never matches, even when name is empty too;
        // otherwise the comparison is exact and case-sensitive.
        return !string.IsNullOrEmpty(PreferedTargetClass) && PreferedTargetClass == name;
    }

    public int PreferedTargetMult()
    {
        // The damage modifier is returned as it stands; whether it applies depends on
        // IsPreferedTarget.
        return PreferedTargetDamageMod;
    }

    #endregion
}
