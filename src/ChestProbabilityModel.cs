/*
 * Describes chest contents and costs per chest type and league. Linear scans pick rows by league
 * and type, and helpers resolve a row's sprite and display name.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ChestProbabilityModel : BaseModel<ChestProbabilityModel>
{
    public string Name;
    public string ChestType;
    public string ChestName;
    public string League;
    public int MagicDust;
    public int GemCost;
    public int MagicDustCost;
    public int Cards;
    public int UniqueElements;

    public float ChestCommonFactor;
    public float ChestRareFactor;
    public float ChestEpicFactor;
    public float ChestLegendaryFactor;

    public int GuaranteeCommon;
    public int GuaranteeRare;
    public int GuaranteeEpic;

    public string ExportName;
    public string ExportNameBase;

    /// <summary>
    /// Returns the first row, in table order, whose League and ChestType both equal the arguments
    /// by exact string comparison. The loop stops as soon as a row matches, and null means no
    /// match.
    /// </summary>
    public static ChestProbabilityModel getChestProbability(string chestSize, string league)
    {
        ChestProbabilityModel result = null;

        ChestProbabilityModel[] resources = getAllExcelRows();
        int arrayLenght = resources.Length;
        for (int i = 0; result == null && i < arrayLenght; i++)
        {
            if (resources[i].League == league && resources[i].ChestType == chestSize)
                result = resources[i];
        }
        return result;
    }

    /// <summary>
    /// Collects the league's rows in table order and stops after the fourth. A league with fewer
    /// rows gives a shorter list, and an unknown league gives an empty one.
    /// </summary>
    public static List<ChestProbabilityModel> getChestProbabilityByLeague(string league)
    {
        List<ChestProbabilityModel> result = new List<ChestProbabilityModel>();

        ChestProbabilityModel[] resources = getAllExcelRows();
        int arrayLenght = resources.Length;
        bool found = false;
        for (int i = 0; !found && i < arrayLenght; i++)
        {
            if (resources[i].League == league)
            {
                result.Add(resources[i]);
                if (result.Count >= 4)
                    found = true;
            }
        }
        return result;
    }

    public static Sprite getChestSprite(ChestProbabilityModel chest)
    {
        return SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite(chest.ExportName);
    }

    /// <summary>
    /// Instance form of the static overload, which looks up ExportName in the GUI sprite cache.
    /// </summary>
    public Sprite getChestSprite()
    {
        return getChestSprite(this);
    }

    /// <summary>
    /// ChestName is passed through TextModel.findByNameAndReplaceLbs rather than shown as it is.
    /// </summary>
    public static string getChestName(ChestProbabilityModel model)
    {
        return TextModel.findByNameAndReplaceLbs(model.ChestName);
    }
}
