/*
 * Editor window for one resource building. Its handler draws a "LootResource:" label and a text
 * field showing the building's loot capacity, read from buildingModel and chosen by the building's
 * TID.
 */
using UnityEngine;

using TMPro;

public class BuildingResourceWindow: BattleMapEditorWindow
{
    protected BuildingResource buildingRes;
    protected BuildingModel buildingModel;

    /// <summary>
    /// The resource building and its model are stored here; buildingModel is read by getMaxResourceLoot.
    /// </summary>
    public BuildingResourceWindow(BuildingResource br){
        buildingRes = br;
        buildingModel = br.buildingModel;
    }

    protected override void buildingWindowHandler(int windowID) {

        GUILayout.BeginVertical();

        GUILayout.Label("LootResource:");
        int maxResourceLoot = getMaxResourceLoot();
        string maxResourceLootStr = GUILayout.TextField(maxResourceLoot.ToString());

        GUILayout.EndVertical();

    }


    /// <summary>
    /// Same mapping as the resource counter's capacity lookup, but an army camp is not handled, so
    /// it falls through to -1 like any other TID.
    /// </summary>
    private int getMaxResourceLoot()
    {
        if (buildingModel.TID == TID.TID_BUILDING_GOLD_STORAGE || buildingModel.TID == TID.TID_BUILDING_GOLD_MINE)
        {
            return buildingModel.MaxStoredGold;
        }
        if (buildingModel.TID == TID.TID_BUILDING_FOOD_STORAGE || buildingModel.TID == TID.TID_BUILDING_FOOD_COLLECTOR)
        {

            return buildingModel.MaxStoredFood;
        }
        if (buildingModel.TID == TID.TID_BUILDING_STONE_STORAGE || buildingModel.TID == TID.TID_BUILDING_STONE_COLLECTOR)
        {
            return buildingModel.MaxStoredStone;
        }
        if (buildingModel.TID == TID.TID_BUILDING_GEM_COLLECTOR)
        {
            return buildingModel.MaxStoredGem;
        }

        return -1;
    }

}
