using System;

/// <summary>
/// One row of the "npcs" table: a bandit camp of the campaign (map_nodes NpcName points at its
/// Name). MapType is the int of its big-map node TID, MapLevel and MapVersion pick the map,
/// Gold/Food/Crowns are what the camp holds and gives. LevelFile is the path of a saved map that
/// the debug path of GetPlayerGameState reads instead of asking for the game state.
/// </summary>
[Serializable]
public class NpcsModel : BaseModel<NpcsModel>
{
    public string Name;
    public string NodeName;
    public int MapType;
    public int MapLevel;
    public int MapVersion;
    public int Gold;
    public int Food;
    public int Crowns;
    public string BattleHint;
    public string LevelFile;

    //------------------------------------------------------------------------
    /// <summary>
    /// Number of bandit camps (rows whose map is a PVE node) in the table.
    /// </summary>
    public static int getPVECount()
    {
        NpcsModel[] rows = getAllExcelRows();
        int count = 0;
        for (int i = 0; rows != null && i < rows.Length; i++)
        {
            if (BigMapNodeModel.isPVE((TID)rows[i].MapType))
            {
                count++;
            }
        }

        return count;
    }
}
