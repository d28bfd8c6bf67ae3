/*
 * Describes a chest row with an item-level range and probability columns, and maps between chest
 * types and their kart types in both directions.
 */
using UnityEngine;

[System.Serializable]
public class ChestModel : BaseModel<ChestModel>
{
    /// <summary>
    /// Stays 0 until OnLoadComplete runs, then holds the count of first-level rows.
    /// </summary>
    public static int MAX_CHEST_TYPES;
    //MAKE SURE THIS CLASS IS IN SYNC WITH THE SERVER CLASS

    public string Name;
    public TID TID;
    public string InCardImage;
    public string ItemCategory;
    public int MinItemLevel;
    public int MaxItemLevel;

    public int ChoosenNormalItemProbability;
    public int ChoosenRareItemProbability;
    public int ChoosenEpicItemProbability;
    public int ChoosenLegendaryItemProbability;

    public int CloseCallNormalItemProbability;
    public int CloseCallRareItemProbability;
    public int CloseCallEpicItemProbability;
    public int CloseCallLegendaryItemProbability;

    public TID ItemAssociated;
    public int OthersNormalItemProbability;
    public int OthersRareItemProbability;
    public int OthersEpicItemProbability;
    public int OthersLegendaryItemProbability;

    public static void OnLoadComplete()
    {
        MAX_CHEST_TYPES = BaseModel<ChestModel>.getAllExcelRowsFirstLevel().Length;
    }

    /// <summary>
    /// Only two kart TIDs map to a chest. Any other TID throws a UnityException, so callers must
    /// pass a kart TID.
    /// </summary>
    public static TID chestBuildingToChestTID(TID tid)
    {
        switch (tid)
        {
            case TID.TID_CHEST_UNITS_KART: return TID.TID_CHEST_UNITS;
            case TID.TID_CHEST_BUILDING_KART: return TID.TID_CHEST_BUILDINGS;
            default: throw new UnityException("No chest found for this chest building");
        }
    }

    /// <summary>
    /// The inverse of chestBuildingToChestTID, applied to this row's own TID; rows with any other
    /// TID throw.
    /// </summary>
    public TID chestTIDtoChestTIDCart()
    {
        switch (TID)
        {
            case TID.TID_CHEST_UNITS: return TID.TID_CHEST_UNITS_KART;
            case TID.TID_CHEST_BUILDINGS: return TID.TID_CHEST_BUILDING_KART;
            default: throw new UnityException("No cart found for this chest");
        }
    }
}
