/*
 * ICommonModel for the squad attack item, which declares no fields of its own. Its identity,
 * level, secondary cost, energy time, quality and element tier are fixed values. Its icon is one
 * fixed frame from the building textures in the shared sprite cache.
 */
using System;
using UnityEngine;

public class SquadItemModel : BaseModel<SquadItemModel>, ICommonModel
{
    /// <summary>
    /// Empty constructor; the class declares no fields to set.
    /// </summary>
    public SquadItemModel()
    {
        
    }

    public string getName()
    {
        throw new NotImplementedException();
    }

    public string getNameTID()
    {
        throw new NotImplementedException();
    }


    /// <summary>
    /// Always the squad attack-item TID, whatever the instance.
    /// </summary>
    public TID getTID()
    {
        return TID.TID_ATTACK_ITEM_SQUAD;
    }

    public string getDescription()
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Level is fixed at 0.
    /// </summary>
    public int getLevel()
    {
        return 0;
    }

    public int getTHNextLevel()
    {
        throw new NotImplementedException();
    }

    public EResource getResourceCost()
    {
        throw new NotImplementedException();
    }

    public string getResourceCostStr()
    {
        throw new NotImplementedException();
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

    public int getResourcePerHour()
    {
        throw new NotImplementedException();
    }

    public int getCost()
    {
        throw new NotImplementedException();
    }

    public int getUpgradeCost()
    {
        throw new NotImplementedException();
    }

    public int getHitPoints()
    {
        throw new NotImplementedException();
    }

    public int getHousingSpace()
    {
        throw new NotImplementedException();
    }

    public string getExportNameBase()
    {
        throw new NotImplementedException();
    }

    public int getTrapHousingSpace()
    {
        throw new NotImplementedException();
    }

    public string getExportName()
    {
        throw new NotImplementedException();
    }

    public string getExportNameDestroyed()
    {
        throw new NotImplementedException();
    }

    public Point getBlockSize()
    {
        throw new NotImplementedException();
    }
    public Point getTotalSize()
    {
        throw new NotImplementedException();
    }

    public int getTotalUpgradeInSec()
    {
        throw new NotImplementedException();
    }

    public int getTotalUpgradeInSec(int level)
    {
        throw new NotImplementedException();
    }

    public int getTotalRemoveInSec()
    {
        throw new NotImplementedException();
    }

    public int getConstructionXP()
    {
        throw new NotImplementedException();
    }

    public ICommonModel getNextLevel()
    {
        throw new NotImplementedException();
    }
    
    public ICommonModel getLastLevel()
    {
        throw new NotImplementedException();
    }

    public int getMinRange()
    {
        throw new NotImplementedException();
    }
    
    public int getMaxRange()
    {
        throw new NotImplementedException();
    }

    public bool isPassable()
    {
        throw new NotImplementedException();
    }

    public float getAttackSpeed()
    {
        throw new NotImplementedException();
    }
    
    public float getDamage()
    {
        throw new NotImplementedException();
    }

    public float getDuration()
    {
        throw new NotImplementedException();
    }
    
    public Sprite getUIBigSprite()
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Loads the fixed frame support_army_lvl1 from the textures/buildings set, so every squad item
    /// shares one icon.
    /// </summary>
    public Sprite getUISprite()
    {
        Sprite cachedSprite = Prot2DSpriteCache.Instance.spriteFrameByName("support_army_lvl1", "textures/buildings");

        return cachedSprite;
    }

    public EResource getResourceCost2()
    {
        throw new NotImplementedException();
    }

    public string getBuildResource2()
    {
        throw new NotImplementedException();
    }

    public int getUpgradeCost2()
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// No secondary cost: always 0.
    /// </summary>
    public int getCost2()
    {
        return 0;
    }

    public int getAttackStationLevelReq()
    {
        throw new NotImplementedException();
    }
    
    public ICommonModel getCMLevel(int level)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Reports TID_NONE as its type.
    /// </summary>
    public TID getTIDType()
    {
        return TID.TID_NONE;
    }

    /// <summary>
    /// Quality is an empty string.
    /// </summary>
    public string getQuality()
    {
        return string.Empty;
    }

    /// <summary>
    /// Element tier is fixed at 0.
    /// </summary>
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

    public int getTHLevel()
    {
        throw new NotImplementedException();
    }

    public int getUsageLevel()
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// No energy time: always 0.
    /// </summary>
    public int getEnergyTimeSec()
    {
        return 0;
    }
}
