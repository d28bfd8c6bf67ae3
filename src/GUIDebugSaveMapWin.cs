/*
 * Saves the main player's base as a map file from a debug window, with a combo box to choose which
 * big-map node type and level the map stands for. open fills the lists and selects the node
 * matching the player's TID and level. Picking another entry in saveWindowHandler writes that
 * node's level, TID and experience into the player at once. saveAs stamps the same values,
 * serializes the player to JSON under the data path, reloads the map list and closes the debug
 * menu.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GUIDebugSaveMapWin : MonoBehaviour
{
    /// <summary>
    /// The example name doubles as a sentinel: the Save button refuses to save while mapName still
    /// equals it.
    /// </summary>
    private const string nameMapExample = "example";
    private const string modelNameExample = "example";
    private const string levelMapExample = "-1";

    private GUIContent[ ] comboBoxList;
    private IList<BigMapNodeModel> bigMapNodes;

    private int mapModelIndx = 0;
    private bool isPVEMap;
    private int pvpLevels;
    private int totalTreasures;

    public bool isOpen = false;

    private string saveMapBtnTxt = "Save PVE Map";
    public string mapName       = nameMapExample;           // name for the player data file
    public string levelStr      = levelMapExample;
    public string modelName     = modelNameExample;         // name of the model 

    // Combobox for Map Type(Cell type)
    private GUIContent[] cellTypeBoxList;
    GUIStyle listStyle = new GUIStyle();

    // Combobox NodeTypes lvl -- TID
    GUIContent[] nodeTypesBoxList;
    ComboBox comboNodeTypesBoxControl;
    int nodeTypesModelIndx = 0;

    /// <summary>
    /// The selected node row. It stays null until open, updateNodeSel or saveAs looks it up, and
    /// saveAs fills it itself when it is still null.
    /// </summary>
    private BigMapNodeModel nodeModelSel =null;

    private void Awake()
    {
        Destroy(this.gameObject);
    }

    /// <summary>
    /// initNodeTypesList must run before the combo box is touched below, since it creates
    /// comboNodeTypesBoxControl. getByTID must find a row for the player's TID and level, or
    /// reading nodeModelSel.TID throws.
    /// </summary>
    public void open()
    {
        recreatePVEBigMapNodeInfo();
        isPVEMap = true;
        gameObject.SetActive(true);
        initList();
        saveMapBtnTxt = "Save map";
        isOpen = true;
        enabled = true;

        initNodeTypesList();
        mapName = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerName();
        TID playerTID = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getTID();
        // A player without a TID falls back to TID_BIG_MAP_NODE_PVE_GOLD_A; updateNodeSel and
        // saveAs use the same default.
        if (playerTID == TID.Empty)
        {
            playerTID = TID.TID_BIG_MAP_NODE_PVE_GOLD_A;
        }
        
        int playerLevel = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerLevel();
        nodeModelSel = BaseModel<BigMapNodeModel>.getByTID(playerTID, playerLevel);

        IList<BigMapNodeModel> nodeModels = BaseModel<BigMapNodeModel>.getAllExcelRows();
        // Finds the row index for the combo box; if no row matches, the index ends at
        // nodeModels.Count.
        for(nodeTypesModelIndx=0; nodeTypesModelIndx < nodeModels.Count;nodeTypesModelIndx++)
        {
            if( nodeModels[nodeTypesModelIndx].TID == nodeModelSel.TID && nodeModels[nodeTypesModelIndx].Level == playerLevel)
            {
                break;
            }
        }

        // Experience is set one below getAcumXP for the node level: a result of 500 stores 499 in
        // both the player info and the EXPERIENCE resource.
        int maxPVPLevel = PowerLevelExperienceModel.getAcumXP(nodeModelSel.Level) - 1;

        Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().setPlayerXP(maxPVPLevel);
        Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().setCurrentValue(EResource.EXPERIENCE, maxPVPLevel);

        comboNodeTypesBoxControl.SelectedItemIndex = nodeTypesModelIndx;
        comboNodeTypesBoxControl.forceToUpdate() ;
        
        SingletonMono<GUIDebugMenu>.Instance.updateMapName();
    }

    /// <summary>
    /// Repeats open's lookup of the selected node without touching experience or the combo box.
    /// </summary>
    public void updateNodeSel()
    {
        mapName = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerName();
        TID playerTID = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getTID();
        if (playerTID == TID.Empty)
        {
            playerTID = TID.TID_BIG_MAP_NODE_PVE_GOLD_A;
        }
        
        int playerLevel = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerLevel();
        nodeModelSel = BaseModel<BigMapNodeModel>.getByTID(playerTID, playerLevel);
    }

    public void close()
    {        
        isOpen = false;
        gameObject.SetActive(false);        
    }

    /// <summary>
    /// Counts first, then fills, so comboBoxList is sized exactly to the rows matching the current
    /// mode: PVE rows when isPVEMap is true, the rest otherwise. pvpLevels counts non-PVE rows in
    /// either mode.
    /// </summary>
    private void initList()
    {
        bigMapNodes = BaseModel<BigMapNodeModel>.getAllExcelRows();
        
        int count = 0;
        pvpLevels = 0;
        for (int i=0; i < bigMapNodes.Count; i++)
        {
            if(!isPVEMap)
            {
                if(!bigMapNodes[i].isPVE())
                {
                    count ++;
                }
            }
            else
            {
                if(bigMapNodes[i].isPVE())
                {
                    count ++;
                }
            }
            
            if(! bigMapNodes[i].isPVE())
            {
                pvpLevels ++;
            }
        }

        comboBoxList = new GUIContent[count];
        count = 0;
        for (int i=0; i < bigMapNodes.Count; i++)
        {
            if(!isPVEMap)
            {
                if(!bigMapNodes[i].isPVE())
                {
                    comboBoxList[ count] = new GUIContent( bigMapNodes[ i].Name );
                    count ++;
                }
            }
            else
            {
                if(bigMapNodes[i].isPVE())
                {
                    comboBoxList[ count] = new GUIContent( bigMapNodes[ i].Name );
                    count ++;
                }
            }
        }

        // The chained assignments give hover and on-hover the same 2x2 texture and set all four
        // paddings to 4.
        listStyle.normal.textColor = Color.white; 
        listStyle.onHover.background = 
        listStyle.hover.background = new Texture2D(2, 2);
        listStyle.padding.left = 
        listStyle.padding.right = 
        listStyle.padding.top = 
        listStyle.padding.bottom = 4;
    }

    private void initCellTypeList()
    {
        cellTypeBoxList = new GUIContent[2];
        int count = 0;
        foreach (string name in System.Enum.GetNames(typeof(AreaType)))        
        {
            cellTypeBoxList[ count++] = new GUIContent( name.ToString());
            // The array holds two entries, so the loop stops after the first two AreaType names.
            if(count == 2)
            {
                break;
            }
        }

        listStyle.normal.textColor = Color.white; 
        listStyle.onHover.background = 
        listStyle.hover.background = new Texture2D(2, 2);
        listStyle.padding.left = 
        listStyle.padding.right = 
        listStyle.padding.top = 
        listStyle.padding.bottom = 4;

        
        ComboBox cellTypesComboBox = new ComboBox(new Rect(150, 75, 120f, 20f), 
                                                    cellTypeBoxList[0], cellTypeBoxList, "button", "box", listStyle );
    }

    void Update()
    {
        if(Input.anyKeyDown)
        {
        }
    }

    /// <summary>
    /// Entries follow getAllExcelRows order one for one, which lets saveWindowHandler use the
    /// selected index directly as a row index. An empty table makes nodeTypesBoxList[0] throw.
    /// </summary>
    private void initNodeTypesList()
    {
        IList<BigMapNodeModel> allNodes = BaseModel<BigMapNodeModel>.getAllExcelRows();
        nodeTypesBoxList = new GUIContent[allNodes.Count];
        for (int i=0; i < allNodes.Count; i++)
        {
            nodeTypesBoxList[ i] = new GUIContent( allNodes[i].Name + " (" + allNodes[i].Level + ")");
        }

        GUIStyle listSty = new GUIStyle();
        listSty.normal.textColor = Color.white; 
        listSty.onHover.background = 
        listSty.hover.background = new Texture2D(2, 2);
        listSty.padding.left = 
        listSty.padding.right = 
        listSty.padding.top = 
        listSty.padding.bottom = 1;

        comboNodeTypesBoxControl = new ComboBox( new Rect(20, 90, 200f, 20f), 
                                                               nodeTypesBoxList[0], nodeTypesBoxList, "button", "box", listSty );
    }

    /// <summary>
    /// Draws the name field, the node combo box and the Save and Close buttons; the windowID
    /// argument is not read.
    /// </summary>
    void saveWindowHandler(int windowID)
    {
        GUILayout.BeginVertical();

        GUILayout.Label("Map name:");
		mapName = GUILayout.TextField(mapName);

		GUILayout.Label("Map Type(TID):");

        int auxModelIndx = nodeTypesModelIndx;
        // Show returns the current selection. Comparing it with the previous index makes the
        // player updates below run only on the frame the choice changes.
        nodeTypesModelIndx = comboNodeTypesBoxControl.Show ();

        if( auxModelIndx != nodeTypesModelIndx)
        {
            nodeModelSel = BaseModel<BigMapNodeModel>.getAllExcelRows()[nodeTypesModelIndx];

            // Recover player level and TID of model selected
            Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().setPlayerLevel(nodeModelSel.Level);
            Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().setPlayerTID(nodeModelSel.TID);

            Debug.Log(nodeTypesModelIndx + " nodeModelSel.Level " + nodeModelSel.Level);
            int maxPVPLevel = PowerLevelExperienceModel.getAcumXP(nodeModelSel.Level) - 1;

            Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().setPlayerXP(maxPVPLevel);
            Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().setCurrentValue(EResource.EXPERIENCE, maxPVPLevel);

            SingletonMono<GUIDebugMenu>.Instance.updateMapName();
        }
        GUILayout.EndVertical();

        GUILayout.BeginHorizontal();
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.EndHorizontal();
        GUILayout.BeginVertical();
        GUILayout.Space(190);
        GUILayout.EndVertical();

        GUILayout.BeginHorizontal();
        GUILayout.Width(100f);
        // Saving stops with a log message while the name is still the example or no node is
        // selected. Otherwise it saves, tells GUIDebugMenu, and closes the window.
        if (GUILayout.Button(saveMapBtnTxt ) ) {
			if( mapName.Equals(nameMapExample)) {
				Debug.Log( "Enter a Name for the map!");
				return;
			}
            if( nodeModelSel == null ) {
                Debug.Log( "Enter a Type/level for the map!");
                return;
            }
			
			saveAs( mapName );
			
			SingletonMono<GUIDebugMenu>.Instance.saveAsDone( mapName);
			close();
        }
        if (GUILayout.Button("Close") ) {
            close();
        }
        GUILayout.EndHorizontal();
    }

    /// <summary>
    /// Writes the chosen node's level and TID, zero crowns and the matching experience into the
    /// main player before serializing it, so the saved file carries those values.
    /// </summary>
    public void saveAs( string mapName) {


		if( nodeModelSel == null)
        {

            // This sets the window field, not the mapName parameter; the rest of the method uses
            // the parameter for the player name and the file.
            this.mapName = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerName();
            TID playerTID = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getTID();
            if (playerTID == TID.Empty)
            {
                playerTID = TID.TID_BIG_MAP_NODE_PVE_GOLD_A;
            }
            
            int playerLevel = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerLevel();
            Debug.Log("P level: " + playerLevel );
            nodeModelSel = BaseModel<BigMapNodeModel>.getByTID(playerTID, playerLevel);
        }

        Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().setPlayerName(mapName);
        Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().setPlayerLevel(nodeModelSel.Level);
        Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().setPlayerTID(nodeModelSel.TID);

        Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().setCrowns(0);

        int maxPVPLevel = PowerLevelExperienceModel.getAcumXP(nodeModelSel.Level) - 1;

        Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().setPlayerXP(maxPVPLevel);
        Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().setCurrentValue(EResource.EXPERIENCE, maxPVPLevel);

        // Example: mapName base1 writes base1.json under Application.dataPath/_maps/recently_saved
        // and gives the NPC model the TID TID_BASE1. File.WriteAllText replaces an existing file
        // and throws if the folder is missing.
        string fileName = mapName+".json";
        SimpleJSON.JSONNode gameStateJson = new GameStateVP400().getPlayerGameState( 
            Singleton<DataPersistent>.Instance.getMainPlayer());

		NPCModel newNPC = new NPCModel();
        newNPC.LevelFile = Application.dataPath + "/_maps/recently_saved/" + fileName;
		newNPC.Name = mapName;
		newNPC.TID = "TID_"+ newNPC.Name.ToUpper();

        System.IO.File.WriteAllText( newNPC.LevelFile, gameStateJson.ToString());

        Debug.Log( "newNPC.LevelFile " + newNPC.LevelFile);

		SaveLoadBattleMapsHelper.readBattleMaps();

        // When the window was never opened, the node list is built here in whichever mode isPVEMap
        // holds, and the mode is then set to non-PVE.
        if( bigMapNodes == null)
        {
            initList();
            isPVEMap = false;
        }

        SingletonMono<GUIDebugMenu>.Instance.closeMainMenu();
    }

    /// <summary>
    /// Saves under the battle map name the current scene reports.
    /// </summary>
    public void save()
    {
        string mapName = SingletonMono<SceneManager>.Instance.getCurSceneBattleMapName();
        Debug.Log("Save: " + mapName);
        saveAs( mapName);
    }

	/// <summary>
	/// Deletes the file named mapID plus .json through InputOutputString, then passes mapID to
	/// SaveLoadBattleMapsHelper.deleteBattleMap.
	/// </summary>
	public void delete( string mapID) {
		string mapName = mapID;
        string fileName = mapName + ".json";
        
		InputOutputString.deleteFile( fileName);
	
		SaveLoadBattleMapsHelper.deleteBattleMap( mapID); 
    }

    #region Recreation of NodeWin Model - Excel model for live model (Player recreation)

    public void recreatePVEBigMapNodeInfo()
    {
        IList<Building> currBuildings     = Singleton<DataPersistent>.Instance.getDefender().getEntitties().getBuildings();
        for (int i = 0; i < currBuildings.Count; i ++)
        {
            TID id = currBuildings[i].buildingModel.TID;
        }
    }
    #endregion

    #region Getters
    /// <summary>
    /// May return null before open, updateNodeSel or saveAs has run.
    /// </summary>
    public BigMapNodeModel getBigMapNodeModelSel()
    {
        return nodeModelSel;
    }

    #endregion
}
