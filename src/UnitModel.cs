/*
 * Holds one level of a unit's table row as public fields, and answers level-based questions
 * through the ICommonModel and IAffectProps interfaces. Upgrade cost, second cost, upgrade time
 * and the lab level needed for the next step are read from the next level's row through
 * getNextLevel, and each of them is 0 at the last level. getUnitModelGivenDefArmyLevel uses
 * reflection to find a unit's level for an army camp, and dangerLevel compares Hitpoints with the
 * level-1 damage of a building or trap.
 */
using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// One row of the "characters" table: a unit, hero or monster at one level. UnitType is "Attack"
/// (trained in the barrack), "Hero", "Monster" (beastiary) or "Spell" (spawned by a spell).
/// Levels are researched: UpgradeCost/UpgradeResource/UpgradeTimeS of level n are what it takes
/// to reach level n, ResearchLabLevel the lab level that level needs, BuildingUnlockLevel the
/// level of the building (barrack, altar, beastiary) that trains it. The On* columns name the
/// abilities (AbilityModel) fired by each event of the unit's life.
/// </summary>
[Serializable]
public class UnitModel : BaseModel<UnitModel>, ICommonModel, IAffectProps
{
    public string Name;
    public TID TID;
    public string CharacterNameTID;
    public string InfoTID;
    public string UnitType;
    public int ElementTier;
    public bool ShowInResearchLab;
    public bool CanDonate;
    // research and training
    public int ResearchLabLevel;
    public int BuildingUnlockLevel;
    public int UpgradeTimeS;
    public string UpgradeResource;
    public int UpgradeCost;
    public string UpgradeResource2;
    public int UpgradeCost2;
    public int UpgradeExp;
    public int UpgradeCards;
    public int HousingSpace;
    // graphics
    public string ExportNameBase;
    public string ExportNameBaseTarget;
    public string IconExportName;
    public string BigPicture;
    public int AnimationLevel;
    public string DeadBody;
    public float MapRepresentation;
    // battle
    public int Hitpoints;
    public int Width;
    public float Speed;
    public bool IsFlying;
    public bool JumpWalls;
    public int Damage;
    public int DamageRadius;
    public float AttackSpeed;
    public int AttackRange;
    public string Projectile;
    public string Projectile2;
    public int Projectile2Damage;
    public string AffectProperties;
    public float Duration;
    public float TriggerPerSec;
    public int ExtraManaPerHit;
    public int ChainLightingRad;
    public int FireRadius;
    public int FireLength;
    public float PossesDuration;
    public bool ImMineController;
    public bool DetectedByMindController;
    public bool ConvertibleByMindController;
    public bool TriggerChickenTrap;
    public bool TriggerBombTrap;
    public string ReviveUnit;
    public int ReviveUnitLevel;
    public int ReviveCount;
    // targets
    public string PreferedTargetBuildingClass;
    public bool PreferedTargetAir;
    public int PreferedTargetDamageMod;
    // effects
    public string DeployEffect;
    public string AttackEffect;
    public string HitEffect;
    public string HitEffect2;
    public string OnClickEffect;
    // abilities
    public string OnSpawn;
    public string OnDeath;
    public string OnTargetDeath;
    public string OnTargetKill;
    public string OnClick;
    public string OnHit;
    public string OnAfterHit;
    public string OnHitFirst;
    public string OnHitFirstEver;
    public string OnAfterHitFirstEver;
    public string OnGetHit;

    private const string TYPE_ATTACK = "Attack";
    private const string TYPE_HERO = "Hero";
    private const string TYPE_MONSTER = "Monster";

    //------------------------------------------------------------------------
    /// <summary>
    /// The level of a unit that an army camp of the given level holds: the defense_army_levels
    /// row named after the camp level has a column per unit Name with the unit level. Level 1
    /// when the table has no entry.
    /// </summary>
    public static UnitModel getUnitModelGivenDefArmyLevel(TID unitTID, int defArmyLevel)
    {
        // Level 1 is fetched only for its Name, which is used below as the column name in the
        // army-level table.
        UnitModel firstLevel = getByTID(unitTID, 1);
        int unitLevel = 1;

        // Rows are named by the camp level as text, so camp level 3 looks up the row named "3" at
        // level 1.
        DefenseArmyLevelModel row = BaseModel<DefenseArmyLevelModel>.FindByName(defArmyLevel.ToString(), 1);
        if (row != null && firstLevel != null)
        {
            // GetField matches a public field by its exact name; when no column has that name or
            // it is not an int, unitLevel stays 1.
            FieldInfo field = typeof(DefenseArmyLevelModel).GetField(firstLevel.Name);
            if (field != null && field.FieldType == typeof(int))
            {
                // A column value of 0 or below still gives level 1, so a camp that lists 0 for
                // this unit yields the level-1 model.
                unitLevel = Mathf.Max(1, (int)field.GetValue(row));
            }
        }

        return getByTID(unitTID, unitLevel);
    }

    //------------------------------------------------------------------------
    public bool showInResearchLab()
    {
        return ShowInResearchLab;
    }

    private bool isHero()
    {
        return UnitType == TYPE_HERO;
    }

    //------------------------------------------------------------------------
    /// <summary>
    /// How dangerous a defense building or trap type (at level 1) is for this unit: 3 when one hit
    /// kills it, 2 when three hits or fewer do, 1 otherwise, 0 when it does no damage.
    /// </summary>
    public int dangerLevel(TID tid)
    {
        float damage = 0;
        // The TID is tried as a building first, and as a trap only when no building exists at
        // level 1 for it.
        BuildingModel building = BaseModel<BuildingModel>.getByTID(tid, 1);
        if (building != null)
        {
            damage = building.getDamage();
        }
        else
        {
            TrapModel trap = BaseModel<TrapModel>.getByTID(tid, 1);
            if (trap != null)
            {
                damage = trap.getDamage();
            }
        }

        // A TID that is neither a building nor a trap leaves damage at 0 and also rates 0.
        if (damage <= 0)
        {
            return 0;
        }

        // Damage is a float, so this is float division: 250 hitpoints against 100 damage gives
        // 2.5, rounded up to 3 hits, which rates 2; 80 hitpoints gives 0.8, which is 1 hit and
        // rates 3.
        int hits = Mathf.CeilToInt(Hitpoints / damage);
        if (hits <= 1)
        {
            return 3;
        }
        if (hits <= 3)
        {
            return 2;
        }

        return 1;
    }

    //------------------------------------------------------------------------
    public bool isPreferedTarget(string buildingClass)
    {
        // A unit with no preferred class never matches, even when buildingClass is also empty.
        return !string.IsNullOrEmpty(PreferedTargetBuildingClass) && PreferedTargetBuildingClass == buildingClass;
    }

    #region ICommonModel

    public string getName()
    {
        return Name;
    }

    public string getNameTID()
    {
        return CharacterNameTID;
    }

    public TID getTID()
    {
        return TID;
    }

    public string getDescription()
    {
        return TextModel.findByNameAndReplaceLbs(InfoTID);
    }

    public int getLevel()
    {
        return Level;
    }

    public int getTHLevel()
    {
        // The research lab level stands in for the town hall level requirement of a unit.
        return ResearchLabLevel;
    }

    public int getUsageLevel()
    {
        return BuildingUnlockLevel;
    }

    public int getTHNextLevel()
    {
        return getAttackStationLevelReq();
    }

    public int getAttackStationLevelReq()
    {
        // The current level is compared with the number of levels of this TID, and getNextLevel's
        // ICommonModel result is cast back to reach ResearchLabLevel.
        if (getLevel() != getLevelCount(getTID()))      // if it's not last level
        {
            return ((UnitModel)getNextLevel()).ResearchLabLevel;
        }

        return 0;
    }

    public EResource getResourceCost()
    {
        // The resource name is upper-cased before parsing into EResource, and FOOD is passed as
        // the fallback value.
        return ParseUtils.parseEnum(UpgradeResource.ToUpper(), EResource.FOOD);
    }

    public EResource getResourceCost2()
    {
        return ParseUtils.parseEnum(UpgradeResource2.ToUpper(), EResource.FOOD);
    }

    public string getResourceCostStr()
    {
        return UpgradeResource;
    }

    public EResource getResourceProduced()
    {
        // EResource.SIZE is returned because units produce no resource.
        return EResource.SIZE;
    }

    public EResource getManaResource()
    {
        return EResource.SIZE;
    }

    public string getBuildResource()
    {
        return UpgradeResource;
    }

    public string getBuildResource2()
    {
        return UpgradeResource2;
    }

    public int getResourcePerHour()
    {
        return 0;
    }

    public int getCost()
    {
        return UpgradeCost;
    }

    public int getCost2()
    {
        return UpgradeCost2;
    }

    public int getUpgradeCost()
    {
        if (getLevel() != getLevelCount(getTID()))      // if it's not last level
        {
            // With 5 levels, level 3 returns level 4's UpgradeCost, and level 5 returns 0.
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
        return HousingSpace;
    }

    public string getExportNameBase()
    {
        return ExportNameBase;
    }

    public string getExportName()
    {
        return IconExportName;
    }

    public string getExportNameDestroyed()
    {
        return DeadBody;
    }

    public Point getBlockSize()
    {
        // Width is used for both dimensions, so a unit always takes up a square.
        return new Point(Width, Width);
    }

    public Point getTotalSize()
    {
        return new Point(Width, Width);
    }

    public int getTotalUpgradeInSec()
    {
        if (getLevel() != getLevelCount(getTID()))   // if it's not last level
        {
            // The time to reach the next level is kept on the next level's row, so level 2 of 3
            // returns level 3's UpgradeTimeS.
            return ((UnitModel)getNextLevel()).UpgradeTimeS;
        }

        return 0;
    }

    public int getTotalUpgradeInSec(int level)
    {
        // the time to reach a level is kept on the level before it; levels start at 1
        return getByTID(getTID(), Mathf.Max(1, level - 1)).getTotalUpgradeInSec();
    }

    public int getTotalRemoveInSec()
    {
        return 0;
    }

    public int getConstructionXP()
    {
        return UpgradeExp;
    }

    public ICommonModel getNextLevel()
    {
        return getBMNextLevel(getTID());
    }

    public ICommonModel getCMLevel(int level)
    {
        // The search starts from the last level, so any level above it gives the last level. With
        // 5 levels, 7 gives level 5, while 0 is clamped to 1 and gives level 1.
        ICommonModel myModel = getLastLevel();
        if (level < myModel.getLevel())
        {
            myModel = getByTID(TID, Mathf.Max(1, level));
        }
        return myModel;
    }

    public ICommonModel getLastLevel()
    {
        return getBMLastLevel(getTID());
    }

    public int getMinRange()
    {
        return 0;
    }

    public int getMaxRange()
    {
        return AttackRange;
    }

    public bool isPassable()
    {
        return true;
    }

    public float getAttackSpeed()
    {
        return AttackSpeed;
    }

    public float getDamage()
    {
        return Damage;
    }

    public float getDuration()
    {
        return Duration;
    }

    public int getCardsReq()
    {
        return UpgradeCards;
    }

    public Sprite getUIBigSprite()
    {
        if (string.IsNullOrEmpty(BigPicture))
        {
            // Units with no big picture fall back to their icon sprite.
            return getUISprite();
        }

        return Prot2DSpriteCache.Instance.getGUISprite(BigPicture);
    }

    public Sprite getUISprite()
    {
        return Prot2DSpriteCache.Instance.getGUISprite(IconExportName);
    }

    public bool detectedByMindController()
    {
        return DetectedByMindController;
    }

    public bool convertibleByMindController()
    {
        return ConvertibleByMindController;
    }

    public TID getTIDType()
    {
        // Only an exact, case-sensitive "Hero" is typed as a hero; attack units, monsters and
        // spell units all count as units.
        return isHero() ? TID.TID_TYPE_HERO : TID.TID_TYPE_UNIT;
    }

    public int getEnergyTimeSec()
    {
        return 0;
    }

    #endregion

    #region IAffectProps

    /// <summary>
    /// These IAffectProps answers are the same for every unit. Only buff time, trigger rate and the
    /// preferred-target values come from the row.
    /// </summary>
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
        return true;
    }

    public float getDelay()
    {
        return 0;
    }

    public float getBuffTime()
    {
        // A unit's effect reuses its Duration and TriggerPerSec columns as the buff time and the
        // rate.
        return Duration;
    }

    public float getBufftimeTargetPerSec()
    {
        return TriggerPerSec;
    }

    public bool IsPreferedTarget(string name)
    {
        // This forwards to isPreferedTarget, so the empty-class rule holds here as well.
        return isPreferedTarget(name);
    }

    public int PreferedTargetMult()
    {
        // The modifier is returned as the raw integer from the row.
        return PreferedTargetDamageMod;
    }

    #endregion
}
