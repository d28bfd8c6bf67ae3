/*
 * Serializable row giving a chest resource, its probability, and loot amounts for small, medium,
 * big and adjusted big chests.
 */
using System;

[Serializable()]
public class TreasureChestResourceModel : BaseModel<TreasureChestResourceModel>
{
    public string Name;
    public string ExportName;
    public string ExportNameBase;
    public string ExportNameBaseNpc;
    public string Resource;
    public int ResourceProbability;
    public int SmallLootAmount;
    public int MediumLootAmount;
    public int BigLootAmount;
    public int BigAdjustedLootAmount;
}
