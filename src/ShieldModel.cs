/*
 * A serializable shield row exposed through ICommonModel. It answers identity, price, art and
 * duration queries. The price is always Gems in EResource.GEMS, the duration is TimeH converted to
 * seconds, and the description is one shared localized text rather than data from the row. Other
 * interface members either return constants (0, empty string, TID_NONE) or throw
 * NotImplementedException.
 */
using UnityEngine;

/*
 * Generated code don't edit
 */

[System.Serializable]
public class ShieldModel : BaseModel<ShieldModel>, ICommonModel
{
    /// <summary>
    /// A row name constant; nothing in this class compares Name against it.
    /// </summary>
    public const string OneStarShield = "1 Star Shield";

	public string Name;
	public TID TID;
	public string InfoName;
	public int TimeH;
	public int Gems;
	public string ExportName;
	public string IconExportName;
	/// <summary>
	/// CooldownS and ShowInShop are not read by any method in this class.
	/// </summary>
	public int CooldownS;
	public bool ShowInShop;

    public string getName() { return Name; }

    public string getNameTID() { return InfoName; }

    public TID getTID() { return TID; }

    /// <summary>
    /// Looks up the text by the fixed key TID_SHOP_SHIELD_TEXT, so every shield row returns the
    /// same description regardless of its Name or InfoName.
    /// </summary>
    public string getDescription() 
    { 
        return TextModel.findByNameAndReplaceLbs(TID.TID_SHOP_SHIELD_TEXT); 
    }

    public int getLevel() { throw new System.NotImplementedException(); }

    public int getTHNextLevel() { throw new System.NotImplementedException(); }

    /// <summary>
    /// Pairs with getCost: the price is always the Gems amount in EResource.GEMS. There is no
    /// second resource, since getCost2 returns 0.
    /// </summary>
    public EResource getResourceCost() { return EResource.GEMS; }

    public string getResourceCostStr() { throw new System.NotImplementedException(); }

    public EResource getResourceProduced() { throw new System.NotImplementedException(); }

    public EResource getManaResource() { throw new System.NotImplementedException(); }

    public string getBuildResource() { throw new System.NotImplementedException(); }

    public int getResourcePerHour() { throw new System.NotImplementedException(); }

    public int getCost() { return Gems; }

    public int getUpgradeCost() { throw new System.NotImplementedException(); }

    public int getTrapHousingSpace() { throw new System.NotImplementedException(); }

    public int getHitPoints() { throw new System.NotImplementedException(); }

    public int getHousingSpace() { throw new System.NotImplementedException(); }

    /// <summary>
    /// getExportNameBase returns IconExportName and getExportName returns ExportName, so a request
    /// for the base name gets the icon's export name.
    /// </summary>
    public string getExportNameBase() { return IconExportName; }

    public string getExportName() { return ExportName; }

    public string getExportNameDestroyed() { throw new System.NotImplementedException(); }

    public Point getBlockSize() { throw new System.NotImplementedException(); }

    public Point getTotalSize() { throw new System.NotImplementedException(); }

    public int getTotalUpgradeInSec() { throw new System.NotImplementedException(); }

    public int getTotalUpgradeInSec(int level) { throw new System.NotImplementedException(); }

    public int getTotalRemoveInSec() { throw new System.NotImplementedException(); }

    public int getConstructionXP() { throw new System.NotImplementedException(); }

    public ICommonModel getNextLevel() { throw new System.NotImplementedException(); }

    public ICommonModel getLastLevel() { throw new System.NotImplementedException(); }

    public int getMinRange() { throw new System.NotImplementedException(); }

    public int getMaxRange() { throw new System.NotImplementedException(); }

    public bool isPassable() { throw new System.NotImplementedException(); }

    public float getAttackSpeed() { throw new System.NotImplementedException(); }

    public float getDamage() { throw new System.NotImplementedException(); }

    /// <summary>
    /// Converts hours to seconds as a float. TimeH 8 gives 8 × SECONDS_IN_HOUR, which is 28800 when
    /// that constant is 3600, and TimeH 0 gives 0.
    /// </summary>
    public float getDuration() 
    {
        return (float)this.TimeH * Globals.SECONDS_IN_HOUR;
    }

    public Sprite getUIBigSprite() { throw new System.NotImplementedException(); }

    public Sprite getUISprite() { throw new System.NotImplementedException(); }

    public EResource getResourceCost2() { throw new System.NotImplementedException(); }

    public string getBuildResource2() { throw new System.NotImplementedException(); }

    public int getUpgradeCost2() { throw new System.NotImplementedException(); }

	public int getCost2() { return 0; }

    public int getAttackStationLevelReq() { throw new System.NotImplementedException(); }

    public ICommonModel getCMLevel(int level) { throw new System.NotImplementedException(); }

    /// <summary>
    /// Returns TID_NONE for every row, independent of the TID field.
    /// </summary>
    public TID getTIDType()
    {
        return TID.TID_NONE;
    }

    /// <summary>
    /// Returns constant answers shared by every row: empty quality, tier 0, no second cost and 0
    /// energy time.
    /// </summary>
    public string getQuality() { return System.String.Empty; }

    public int getElementTier() { return 0; }

    public int getCardsReq() { throw new System.NotImplementedException(); }

    public float getTrainingTime() { throw new System.NotImplementedException(); }

    public int getTrainCost() { throw new System.NotImplementedException(); }

    public EResource getTrainResource() { throw new System.NotImplementedException(); }

    public bool detectedByMindController() { throw new System.NotImplementedException(); }

    public bool convertibleByMindController() { throw new System.NotImplementedException(); }

    public int getTHLevel() { throw new System.NotImplementedException(); }

    public int getQuestMustUse() { throw new System.NotImplementedException(); }

	public int getUsageLevel() { throw new System.NotImplementedException(); }

	public int getEnergyTimeSec() { return 0; }
}
