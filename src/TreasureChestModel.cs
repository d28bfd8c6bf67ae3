/*
 * Serializable chest data row: export names, a size label, normal and close-call probabilities for
 * resource, item and consumable loot, and an associated item TID.
 */
using System;

[Serializable()]
public class TreasureChestModel : BaseModel<TreasureChestModel>
{
    public string Name;
    public TID TID;
    public string ExportName;
    public string ExportNameBase;
    public string ExportNameBaseNpc;
    public string ChestSize;
    public int ResourceProb;
    public int ItemProb;
    public int ConsumableProb;
    public int CloseCallResourceProb;
    public int CloseCallItemProb;
    public int CloseCallConsumableProb;
    public TID ItemAssociated;
}
