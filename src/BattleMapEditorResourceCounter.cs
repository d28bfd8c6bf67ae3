/*
 * Lets a designer type the gold, food and stone loot for the defender's map into an immediate-mode
 * GUI bar, then pushes those amounts into the map's storages and into the main player's resource
 * manager. open() seeds the three text fields from the main player's current values and enables
 * the component; close() destroys the labels and disables it. While enabled, Update parses the
 * fields, redistributes the amounts and rebuilds one floating label per resource building, so
 * labels always show the latest stored amounts. paintBar draws the bar through the public onGUI
 * method.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;

public class BattleMapEditorResourceCounter:MonoBehaviour {

    public GUIStyle debugEditingStyle;
    public GUIStyle guiTextStyle;


    /// <summary>
    /// Static and its width is computed in Awake, so it does not follow later screen
    /// resizes; the width is the screen width minus 500, e.g. 1920 gives 1420.
    /// </summary>
    public static Rect menuBarRectExtraHeight = new Rect(0,20,0,20);
    /// <summary>
    /// Hidden template that prepareLbl clones for every building label.
    /// </summary>
    private GameObject defaultLabel;
    private GameObject mapTotalLabel;

    /// <summary>
    /// Clones owned by this component; clear() destroys them all and empties the list.
    /// </summary>
    private IList<GameObject> labels = new List<GameObject>();

    /// <summary>
    /// Parsed values of the text fields below, refreshed every Update.
    /// </summary>
    private int goldLoot;
    private int foodLoot;
    private int stoneLoot;

    /// <summary>
    /// Raw text-field contents; they stay strings so the designer can type partial or invalid input
    /// without it being rejected mid-edit.
    /// </summary>
    private string goldLootStr = "0";
    private string foodLootStr = "0";
    private string stoneLootStr = "0";


    void Awake(){
        // The template is hidden so only its clones appear, and the component stays disabled so
        // Update does nothing until open() is called.
        menuBarRectExtraHeight.width = Screen.width-100-150-100-150;
        defaultLabel = transform.Search("DefaultLabel").gameObject;
        defaultLabel.SetActive(false);
        enabled = false;
    }

    public void open() {
        
        // Fields start from the main player's current totals, not from the storages' contents.
        goldLootStr = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().getCurrentValue(EResource.GOLD).ToString();
        foodLootStr = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().getCurrentValue(EResource.FOOD).ToString();
        stoneLootStr = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().getCurrentValue(EResource.STONES).ToString();
        updateLabels();
        enabled = true;
    }

    public void close() {
        clear();
        enabled = false;
    }

    public void onGUI(){
        paintBar();
    }

    protected void paintBar(){

        GUI.Box(menuBarRectExtraHeight,string.Empty,debugEditingStyle);
        GUILayout.BeginVertical();

        GUILayout.Space(20);
        GUILayout.BeginHorizontal();
        GUILayout.Space(20);
        GUILayout.Label("GoldLoot : ");
        // 100 is the maximum text length, not a value limit.
        goldLootStr = GUILayout.TextField(goldLootStr,100,guiTextStyle);
        // The figure after the slash is the summed capacity of that resource's storages, not a
        // limit on what can be typed.
        GUILayout.Label("/"+getGoldLootTotal().ToString());
        GUILayout.Space(30);
        GUILayout.Label("FoodLoot : ");
        foodLootStr = GUILayout.TextField(foodLootStr,100,guiTextStyle);
        GUILayout.Label("/"+getFoodLootTotal().ToString());
        GUILayout.Space(30);
        GUILayout.Label("StoneLoot : ");
        stoneLootStr = GUILayout.TextField(stoneLootStr,100,guiTextStyle);
        GUILayout.Label("/"+getStoneLootTotal().ToString());

        GUILayout.EndHorizontal();



        GUILayout.EndVertical();

    }

    void Update(){
        // TryParse writes 0 when parsing fails, so an empty or non-numeric field such as "" or
        // "12a" sets that loot to 0, and that 0 is pushed to the storages.
        int.TryParse(goldLootStr,out goldLoot);
        int.TryParse(foodLootStr,out foodLoot);
        int.TryParse(stoneLootStr,out stoneLoot);

        // The amounts are distributed before the labels are rebuilt, so the new labels read the
        // just-updated storage contents.
        onCurGoldChanged(goldLoot);
        onCurFoodChanged(foodLoot);
        onCurStoneChanged(stoneLoot);

        updateLabels();
    }
        
    /// <summary>
    /// Picks the capacity field that matches the building's TID; an army camp reports its housing
    /// space, and any other TID gives -1, which the label then shows as "/-1".
    /// </summary>
    private int getMaxResourceLoot(BuildingModel buildingModel) {
        if(buildingModel.TID==TID.TID_BUILDING_GOLD_STORAGE||buildingModel.TID==TID.TID_BUILDING_GOLD_MINE){
            return buildingModel.MaxStoredGold;
        }
        if(buildingModel.TID==TID.TID_BUILDING_FOOD_STORAGE||buildingModel.TID==TID.TID_BUILDING_FOOD_COLLECTOR){

            return buildingModel.MaxStoredFood;
        }
        if(buildingModel.TID==TID.TID_BUILDING_STONE_STORAGE||buildingModel.TID==TID.TID_BUILDING_STONE_COLLECTOR){
            return buildingModel.MaxStoredStone;
        }
        if(buildingModel.TID==TID.TID_BUILDING_GEM_COLLECTOR){
            return buildingModel.MaxStoredGem;
        }
        if(buildingModel.TID==TID.TID_BUILDING_ARMY_CAMP){
            return buildingModel.HousingSpace;
        }
        return -1;
    }

    /// <summary>
    /// Clones the template, parents it under this object and places it one unit above the
    /// building's blocking centre. A storage holding 300 of 1000 gets a label reading its resource
    /// type followed by ": 300/1000".
    /// </summary>
    private void prepareLbl(BuildingResource br) {

        int maxResourceLoot = getMaxResourceLoot(br.buildingModel);
        int resourceCur = br.getMainStorage().get();

        string resourceTypeStr =  br.getResourceStored().ToString();

        GameObject lblGO = Instantiate(defaultLabel);
        lblGO.SetActive(true);

        lblGO.transform.SetParent(transform);
        TextMeshProUGUI text = lblGO.GetComponentInChildren<TextMeshProUGUI>();
        text.text = resourceTypeStr + ": "+resourceCur.ToString()+"/"+maxResourceLoot.ToString();

        labels.Add(lblGO);
        CSTransform.setPosition(lblGO.transform, br.getBlockingCenter() + new Vector2(0, 1));
    }

    private void clear(){
        for(int i=0;i<labels.Count;i++){
            GameObject lbl = labels[i];
            Destroy(lbl);
        }
        labels.Clear();
    }

    /// <summary>
    /// Runs every frame while enabled, destroying all existing labels and creating fresh ones, so
    /// the label count always matches the current resource buildings.
    /// </summary>
    private void updateLabels(){
        IList<Building> buildings = Singleton<DataPersistent>.Instance.getDefender().getEntitties().getBuildings();

        clear();

        for(int i=0;i<buildings.Count;i++){
            Building building = buildings[i];
            if(TIDExtensions.isBuildingResource(building.getCommonModel().getTID())){
                // The cast relies on isBuildingResource only accepting TIDs whose buildings are
                // BuildingResource instances.
                prepareLbl((BuildingResource)building);
            }
        }
    }

    /// <summary>
    /// Only gold storages count, not gold mines, unlike getMaxResourceLoot; two storages of 1000
    /// and 1500 give 2500.
    /// </summary>
    private int getGoldLootTotal(){

        IList<Building> buildings = Singleton<DataPersistent>.Instance.getDefender().getEntitties().getBuildings();

        int total = 0;
        for(int i=0;i<buildings.Count;i++){
            Building building = buildings[i];
            BuildingModel model = building.buildingModel;
            if(model.TID==TID.TID_BUILDING_GOLD_STORAGE){
                total+=model.MaxStoredGold;
            }
        }
        return total;
    }

    private int getFoodLootTotal() {

        IList<Building> buildings = Singleton<DataPersistent>.Instance.getDefender().getEntitties().getBuildings();

        int total = 0;
        for (int i = 0; i < buildings.Count; i++) {
            Building building = buildings[i];
            BuildingModel model = building.buildingModel;
            if (model.TID == TID.TID_BUILDING_FOOD_STORAGE) {
                total += model.MaxStoredFood;
            }
        }
        return total;
    }


    private int getStoneLootTotal() {

        IList<Building> buildings = Singleton<DataPersistent>.Instance.getDefender().getEntitties().getBuildings();

        int total = 0;
        for (int i = 0; i < buildings.Count; i++) {
            Building building = buildings[i];
            BuildingModel model = building.buildingModel;
            if (model.TID == TID.TID_BUILDING_STONE_STORAGE) {
                total += model.MaxStoredStone;
            }
        }
        return total;
    }

    /// <summary>
    /// Spreads the amount over the gold storages and then records the same amount as the main
    /// player's current gold, which open() reads back the next time the bar is opened.
    /// </summary>
    private void onCurGoldChanged(int goldLoot) {
        Singleton<BuildingManager>.Instance.distributeResourcesAmoungStorages(EResource.GOLD,goldLoot);
        Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().setCurrentValue(EResource.GOLD,goldLoot);
    }


    private void onCurFoodChanged(int foodLoot) {
        Singleton<BuildingManager>.Instance.distributeResourcesAmoungStorages(EResource.FOOD,foodLoot);
        Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().setCurrentValue(EResource.FOOD,foodLoot);
    }

    private void onCurStoneChanged(int stoneLoot) {
        Singleton<BuildingManager>.Instance.distributeResourcesAmoungStorages(EResource.STONES,stoneLoot);
        Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().setCurrentValue(EResource.STONES,stoneLoot);
    }
}
