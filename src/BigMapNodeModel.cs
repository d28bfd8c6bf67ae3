/*
 * Holds one row of the big-map node sheet, loaded and looked up through
 * BaseModel<BigMapNodeModel>, and adds checks that sort a node into PVE, PVP, quest or environment
 * groups by its TID, plus lookups of related rows.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class BigMapNodeModel : BaseModel<BigMapNodeModel>
{
    public string Name;
    public TID TID;
    public string NodeNameTID;
    public string ExportName;
    public string DestroyedExportName;
    public string ExportNameBase;
    public bool Interactuable;
    public bool ShowName;
    public bool ShowLevel;
    public bool UsePlayerName;
    public bool CanCapture;
    public int GoldCaptureH;
    public int FoodCaptureH;
    public bool IsGenericNode;
    public bool SkipCrownsFormula;
    public String BattleHint;

    /// <summary>
    /// Activator.CreateInstance&lt;T&gt; in the loader needs this public parameterless constructor.
    /// </summary>
    public BigMapNodeModel()
    {
    }

    /// <summary>
    /// Membership is a fixed list of TID values; any TID not listed is not PVE.
    /// </summary>
    public static bool isPVE(TID TID)
    {
        return
        TID == TID.TID_BIG_MAP_NODE_PVE_DESTROYED ||
        TID == TID.TID_BIG_MAP_NODE_PVE_RESPAWN ||
        TID == TID.TID_BIG_MAP_NODE_PVE_TUTORIAL ||

        TID == TID.TID_BIG_MAP_NODE_PVE_GOLD_A ||
        TID == TID.TID_BIG_MAP_NODE_PVE_FOOD_A ||
        TID == TID.TID_BIG_MAP_NODE_PVE_GOLDFOOD_A ||

        TID == TID.TID_BIG_MAP_NODE_PVE_CHEST_A ||
        TID == TID.TID_BIG_MAP_NODE_PVE_BOSS_A ||

        TID == TID.TID_BIG_MAP_NODE_PVE_FOOD_MINE_A ||
        TID == TID.TID_BIG_MAP_NODE_PVE_GOLD_MINE_A ||
        TID == TID.TID_BIG_MAP_NODE_PVE_GOLDFOOD_MINE_A ||

        TID == TID.TID_BIG_MAP_NODE_PVE_VOLCANO ||
        TID == TID.TID_BIG_MAP_NODE_PVE_VOLCANO_BOSS ||
        TID == TID.TID_BIG_MAP_NODE_PVE_DYNAMIC;
    }

    public static bool isPVP(TID TID)
    {
        return TID == TID.TID_BIG_MAP_NODE_PVP || TID == TID.TID_BIG_MAP_NODE_PVP_DESTROYED;
    }

    public static bool isQuestGuy(TID TID)
    {
        return TID == TID.TID_BIG_MAP_NODE_QUEST_GUY_A || TID == TID.TID_BIG_MAP_NODE_QUEST_GUY_B;
    }

    public static bool isEnv(TID TID)
    {
        return
        TID == TID.TID_BIG_MAP_NODE_ENV_000 ||
        TID == TID.TID_BIG_MAP_NODE_ENV_001 ||
        TID == TID.TID_BIG_MAP_NODE_ENV_002 ||
        TID == TID.TID_BIG_MAP_NODE_ENV_003 ||
        TID == TID.TID_BIG_MAP_NODE_ENV_004 ||
        TID == TID.TID_BIG_MAP_NODE_ENV_005 ||
        TID == TID.TID_BIG_MAP_NODE_ENV_006 ||
        TID == TID.TID_BIG_MAP_NODE_ENV_RUINS;
    }

    public bool isEnv()
    {
        return isEnv(this.TID);
    }

    public bool isPVE()
    {
        return isPVE(this.TID);
    }

    public bool isPVP()
    {
        return isPVP(this.TID);
    }

    /// <summary>
    /// Every non-PVP node, environment and quest nodes included, maps to the PVE destroyed row at
    /// level 1.
    /// </summary>
    public BigMapNodeModel getDestroyed()
    {
        if (this.isPVP())
        {
            return getByTID(TID.TID_BIG_MAP_NODE_PVP_DESTROYED);
        }
        else
        {
            return getByTID(TID.TID_BIG_MAP_NODE_PVE_DESTROYED);
        }
    }

    public bool isQuestGuy()
    {
        return isQuestGuy(this.TID);
    }

    /// <summary>
    /// Scans every row and matches the Name field without any section prefix, unlike FindByName's
    /// cache keys; returns null if no row matches.
    /// </summary>
    public static BigMapNodeModel findByNameAndLevel(String name, int level)
    {
        IList<BigMapNodeModel> models = BigMapNodeModel.getAllExcelRows();
        BigMapNodeModel model = null;
        for (int i = 0; i < models.Count; i++)
        {
            if (level == models[i].Level && name.Equals(models[i].Name))
            {
                model = models[i];
                break;
            }
        }
        return model;
    }

}
