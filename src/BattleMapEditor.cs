/*
 * Runs an in-game editor for the battle map. Each active frame, Update reads mouse and arrow-key
 * presses into hold flags and converts the cursor to world and grid coordinates. It then
 * dispatches on the current mode to selection, placement or deletion. The IMGUI window handlers
 * switch the mode toggles, the category and the chosen item, and each change rebuilds a live
 * preview entity (exampePrefab) that follows the cursor and becomes a real map entity on left
 * click when the placement checks pass. The selected building and unit live in shared fields that
 * the arrow-key moves, the squad list window, the highlight sprite and the range indicator all
 * read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EvtaDor;
using UnityEngine;

public class BattleMapEditor : MonoBehaviour
{
	/// <summary>
	/// Ellipse radius in tiles passed to TileUtils.insideRangeEllipse by canAddUnitToBuilding; a
	/// unit can be placed only this close to the chosen building.
	/// </summary>
	private const int TILE_ADD_UNIT_RANGE = 20;

	private const int margin = 20;

	/// <summary>
	/// Current mode, written only by onEnvCreatorStateChanged; Update reads it to pick the
	/// selecting, creating or deleting path.
	/// </summary>
	private BattleMapEditor.BattleMapEditorState envCreatorState;

	/// <summary>
	/// When false, Update returns at once and hands the mouse scroll wheel back to TouchController,
	/// since it passes !active to setMouseScrollWheelEnabled.
	/// </summary>
	public bool active;

	public string obstacleSelectedString;

	public ObstacleModel[] obstacleModels;

	public EnvironmentModel[] envModels;

	public BuildingModel[] buildingModels;

	public UnitModel[] unitModels;

	public TrapModel[] trapModels;

	/// <summary>
	/// Preview entity under the cursor in creating mode; it is created through the world like a
	/// real entity, so it must be removed with deleteExamplePrefab.
	/// </summary>
	private GameObject exampePrefab;

	/// <summary>
	/// Mouse and arrow hold flags are set by readMouseInput; consumers such as
	/// checkToSelectMapGameEntity and checkArrowButtons reset them so one press acts once.
	/// </summary>
	private bool leftMouseHold;

	private bool rightMouseHold;

	private bool midleMouseHold;

	private bool selectingItems;

	private bool creatingItems;

	private bool deletingItems;

	private bool upArrowHold;

	private bool leftArrowHold;

	private bool rightArrowHold;

	private bool bottomArrowHold;

	/// <summary>
	/// Set when a left press lands on a GUI element; the creating path in Update consumes it and
	/// builds a preview if an item is chosen and none exists yet.
	/// </summary>
	private bool clickInGUI;

	/// <summary>
	/// When on, canAddUnitToBuilding keeps the already chosen building instead of switching to
	/// whichever building is under the cursor.
	/// </summary>
	private bool fixBuilding;

	/// <summary>
	/// Right-hand column 20% of screen width with a 20 px margin; on a 1920x1080 screen x is 1536 -
	/// 20 = 1516, width 384 and height 972.
	/// </summary>
	private Rect mainWindowRect = new Rect(Screen.width * 0.8f - 20f, 20f, Screen.width * 0.2f, Screen.height * 0.9f);

	private Rect buildingWindowRect = new Rect(Screen.width * 0.8f - 20f - Screen.width * 0.15f, Screen.height * 0.5f + 20f, Screen.width * 0.15f, Screen.height * 0.4f);

	/// <summary>
	/// Same column as the main window but full screen height; clicks inside it are not treated as
	/// map clicks.
	/// </summary>
	private Rect testRect = new Rect(Screen.width * 0.8f - 20f, 20f, Screen.width * 0.2f, Screen.height);

	/// <summary>
	/// Labels for the main SelectionGrid, rebuilt by updateMainItemList; row i matches entry i of
	/// the chosen category's model array, so itemIndx indexes both.
	/// </summary>
	private string[] mainMenuItems = new string[]
	{
		string.Empty
	};

	/// <summary>
	/// One label per unit of the selected DefenseArmy squad; row i is squad[i].
	/// </summary>
	private string[] buildinfInfoItems = new string[]
	{
		string.Empty
	};

	/// <summary>
	/// Category captions; isBuildings, isUnits, isTraps and isEnvironment compare these strings
	/// case-insensitively, so a caption change alters which branch runs.
	/// </summary>
	private string[] mainWindButtons = new string[]
	{
		"Buildings",
		"Units",
		"Traps",
		"Environment"
	};

	private string[] buildingInfoWindButtons = new string[]
	{
		"Add",
		"Delete"
	};

	/// <summary>
	/// Keyed by model Name + "_" + array index, filled by getNamesOf; the stored level is used to
	/// fetch the model by TID and level when creating buildings and traps.
	/// </summary>
	public IDictionary<string, BattleMapEditor.ItemInfo> itemInfos = new Dictionary<string, BattleMapEditor.ItemInfo>();

	/// <summary>
	/// -1 means no item chosen; entering creating mode sets it, and Update builds no preview while
	/// it is negative.
	/// </summary>
	public int itemIndx;

	public int buildingInfoItemIndx;

	public int mainButtonIndx;

	/// <summary>
	/// Reset to -1 after every press in buildingWindowHandler, so the grid behaves like plain
	/// buttons rather than a lasting selection.
	/// </summary>
	public int buildingInfoButtonIndx;

	private GUIContent selectionLabel = new GUIContent(" Select ", "Select items.");

	private GUIContent creationLabel = new GUIContent(" Create ", "Select items.");

	private GUIContent deleteLabel = new GUIContent(" Delete ", "Select items.");

	private GUIContent fixBuildingLabel = new GUIContent(" Fix Building ", "Fix Buildin.");

	private GUIContent levelXPLabel = new GUIContent(" LevelXP: ", "LevelXP");

	public GUILayoutOption guiLayaoutOption;

	private Vector2 mainScrollPosition;

	private Vector2 buildingInfoScrollPosition;

	public GameObject crossSprite;

	public GameObject itemSelectedSprite;

	/// <summary>
	/// Selected unit; changeUnitDir and the unit branch of setEntityAtCell cast it to Unit.
	/// </summary>
	private BattleMapGameEntity mapGameEntitySelected;

	/// <summary>
	/// Looked up in Start under the child "Range"; Update centres it on the selected building.
	/// </summary>
	private RangeController mapGameEntitySelectedRangeController;

	private BattleMap world;

	private Vector2 mouseScreenPos;

	private Vector2 oldMouseScreenPos;

	private Vector2 mouseWorldPos;

	/// <summary>
	/// Cell under the cursor in BATTLE_MAP_GRID_SPACE, refreshed every active frame before any mode
	/// logic runs.
	/// </summary>
	private Point smallTile;

	/// <summary>
	/// Selected building; also the target that units are added to in creating mode.
	/// </summary>
	private Building building;

	public int levelXP;

	public GUIDebugSaveMapWin saveWindow;

	public bool inputEnabled;

	private BattleMapEditorResourceCounter resCounterHelper;

	public void activateAllStaff()
	{
		this.itemSelectedSprite.transform.position = new Vector2(-1000f, 0f);
		this.deleteExamplePrefab();
		((Camera.main).GetComponent<TouchCameraController>()).enabled = true;
		SingletonMono<BattleMap>.Instance.recreateSpawnProtectionArea();
	}

	private void onMapSceneStartingLoad(GameScene newScene)
	{
		this.clear();
		if (newScene.sceneType == EScene.Village)
		{
			base.gameObject.SetActive(true);
		}
		else
		{
			base.gameObject.SetActive(false);
		}
	}

	private void onBattleMapWasLoaded(GameScene gameScene)
	{
		base.gameObject.SetActive(true);
	}

	private void mainWindowHandler(int windowID)
	{
		GUILayout.BeginHorizontal(new GUILayoutOption[0]);
		if (GUILayout.Button("Generate Env.", new GUILayoutOption[0]))
		{
			new EnvironmentSpawner(this.world, 1);
		}
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal(new GUILayoutOption[0]);
		bool wasOn = this.selectingItems;
		this.selectingItems = GUILayout.Toggle(this.selectingItems, this.selectionLabel, new GUILayoutOption[]
		{
			GUILayout.ExpandWidth(false)
		});
		if (this.selectingItems)
		{
			this.selectingItems = this.setMeOnly();
		}
		if (this.selectingItems != wasOn)
		{
			this.onEnvCreatorStateChanged();
			this.onSelectingItemsChanged();
		}
		wasOn = this.creatingItems;
		this.creatingItems = GUILayout.Toggle(this.creatingItems, this.creationLabel, new GUILayoutOption[]
		{
			GUILayout.ExpandWidth(false)
		});
		if (this.creatingItems)
		{
			this.creatingItems = this.setMeOnly();
		}
		if (this.creatingItems != wasOn)
		{
			this.onEnvCreatorStateChanged();
		}
		wasOn = this.deletingItems;
		this.deletingItems = GUILayout.Toggle(this.deletingItems, this.deleteLabel, new GUILayoutOption[]
		{
			GUILayout.ExpandWidth(false)
		});
		if (this.deletingItems)
		{
			this.deletingItems = this.setMeOnly();
		}
		if (this.deletingItems != wasOn)
		{
			this.onEnvCreatorStateChanged();
		}
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal(new GUILayoutOption[0]);
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal(new GUILayoutOption[0]);
		GUILayout.BeginVertical(new GUILayoutOption[0]);
		GUILayout.Space(30f);
		GUILayout.Label(this.levelXPLabel, new GUILayoutOption[0]);
		GUILayout.EndVertical();
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal(new GUILayoutOption[0]);
		// Content height is 30 px per item, matching the grid's row height; with 10 items the grid
		// is 300 px tall inside a view that is the window height minus 200.
		this.mainScrollPosition = GUI.BeginScrollView(new Rect(10f, 130f, this.mainWindowRect.width - 30f, this.mainWindowRect.height - 200f), this.mainScrollPosition, new Rect(10f, 0f, this.mainWindowRect.width - 30f, this.mainMenuItems.Length * 30));
		int oldItemIndx = this.itemIndx;
		this.itemIndx = GUI.SelectionGrid(new Rect(0f, 0f, this.mainWindowRect.width, this.mainMenuItems.Length * 30), this.itemIndx, this.mainMenuItems, 1);
		if (oldItemIndx != this.itemIndx)
		{
			this.onMainWindItemSelectedChanged();
		}
		GUI.EndScrollView();
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal(new GUILayoutOption[0]);
		int oldButtonIndx = this.mainButtonIndx;
		// Category bar of two columns at the window bottom; four captions give two rows inside its
		// 50 px.
		this.mainButtonIndx = GUI.SelectionGrid(new Rect(0f, this.mainWindowRect.height - 50f, this.mainWindowRect.width, 50f), this.mainButtonIndx, this.mainWindButtons, 2);
		if (this.mainButtonIndx != oldButtonIndx)
		{
			this.onMainWindButtonSelectedChanged();
		}
		GUILayout.EndHorizontal();
	}

	private void buildingWindowHandler(int windowID)
	{
		GUILayout.BeginHorizontal(new GUILayoutOption[0]);
		this.fixBuilding = GUILayout.Toggle(this.fixBuilding, this.fixBuildingLabel, new GUILayoutOption[]
		{
			GUILayout.ExpandWidth(false)
		});
		int oldItemIndx = this.buildingInfoItemIndx;
		this.buildingInfoScrollPosition = GUI.BeginScrollView(new Rect(10f, 50f, this.buildingWindowRect.width - 30f, this.buildingWindowRect.height - 100f), this.buildingInfoScrollPosition, new Rect(10f, 0f, this.buildingWindowRect.width - 30f, this.buildinfInfoItems.Length * 30));
		this.buildingInfoItemIndx = GUI.SelectionGrid(new Rect(0f, 0f, this.buildingWindowRect.width, this.buildinfInfoItems.Length * 30), this.buildingInfoItemIndx, this.buildinfInfoItems, 1);
		if (oldItemIndx != this.buildingInfoItemIndx)
		{
			this.onBuildingInfoItemSelectedChanged();
		}
		GUI.EndScrollView();
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal(new GUILayoutOption[0]);
		int oldButtonIndx = this.buildingInfoButtonIndx;
		this.buildingInfoButtonIndx = GUI.SelectionGrid(new Rect(0f, this.buildingWindowRect.height - 50f, this.buildingWindowRect.width, 50f), this.buildingInfoButtonIndx, this.buildingInfoWindButtons, 2);
		if (oldButtonIndx != this.buildingInfoButtonIndx)
		{
			this.onBuildingInfoWindButtonSelectedChanged();
			// Resets so pressing the same button again registers as a change next time.
			this.buildingInfoButtonIndx = -1;
		}
		GUILayout.EndHorizontal();
	}

	private void Awake()
	{
		this.world = SingletonMono<BattleMap>.Instance;
		this.crossSprite.SetActive(false);
		this.creatingItems = true;
		this.onEnvCreatorStateChanged();
		SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += new SceneManager.Loading(this.onSceneWasLoaded);
		this.saveWindow.close();
		this.inputEnabled = true;
		SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += new SceneManager.Loading(this.onBattleMapWasLoaded);
	}

	public void setInputEnabled(bool input)
	{
		this.inputEnabled = input;
	}

	private void Start()
	{
		this.buildingModels = BaseModel<BuildingModel>.getAllExcelRows();
		this.envModels = BaseModel<EnvironmentModel>.getAllExcelRows();
		this.unitModels = BaseModel<UnitModel>.getAllExcelRows();
		this.trapModels = BaseModel<TrapModel>.getAllExcelRows();
		this.updateMainItemList("Buildings");
		this.calculateLevelXP();
		this.mapGameEntitySelectedRangeController = base.transform.Search<RangeController>("Range");
		if (this.mapGameEntitySelectedRangeController != null)
		{
			this.mapGameEntitySelectedRangeController.init(1, 1, 20, 0);
		}
	}

	private void onSceneWasLoaded(GameScene gameScene)
	{
		this.calculateLevelXP();
	}

	private void Update()
	{
		// Scroll wheel goes to the camera only while the editor is inactive; the editor uses it to
		// turn the selected unit.
		SingletonMono<TouchController>.Instance.setMouseScrollWheelEnabled(!this.active);
		if (!this.active || SingletonMono<SceneManager>.Instance.isAttackOrReplay())
		{
			return;
		}
		if (this.inputEnabled)
		{
			// Input is read first so the mode logic below sees this frame's presses.
			this.readMouseInput();
		}
		// The previous position is kept so middle-button panning can use the per-frame delta.
		this.oldMouseScreenPos = this.mouseScreenPos;
		this.mouseScreenPos = Input.mousePosition;
		this.mouseWorldPos = (Camera.main).ScreenToWorldPoint(this.mouseScreenPos);
		this.smallTile = GridExtensions.worldSpaceToGridSpace(this.mouseWorldPos, Constants.BATTLE_MAP_GRID_SPACE);
		if (this.world == null)
		{
			this.world = SingletonMono<BattleMap>.Instance;
		}
		if (this.envCreatorState == BattleMapEditor.BattleMapEditorState.Selecting)
		{
			// In selecting mode the preview is dropped unless the Units category is chosen.
			if (!this.isUnits(this.mainWindButtons[this.mainButtonIndx]) && this.exampePrefab != null)
			{
				this.deleteExamplePrefab();
			}
			this.checkToSelectMapGameEntity();
		}
		if (this.envCreatorState == BattleMapEditor.BattleMapEditorState.Creating)
		{
			if (this.clickInGUI)
			{
				this.clickInGUI = false;
				if (this.exampePrefab == null && this.itemIndx >= 0)
				{
					this.createExamplePrefab();
				}
			}
			this.checkToCreateMapGameEntity();
		}
		if (this.envCreatorState == BattleMapEditor.BattleMapEditorState.Deleting)
		{
			// Deleting runs every frame while a button is held; only left-button flags are cleared
			// over the menu, so a held right button keeps deleting as the cursor moves.
			this.deleteExamplePrefab();
			if (this.rightMouseHold || this.leftMouseHold)
			{
				this.tryToDeleteItem(this.mouseWorldPos);
			}
		}
		float mouseWheel = Input.GetAxis("Mouse ScrollWheel");
		if (this.mapGameEntitySelected != null && mouseWheel != 0f && TIDExtensions.isUnit(this.mapGameEntitySelected.getCommonModel().getTID()))
		{
			this.changeUnitDir(mouseWheel);
		}
		try
		{
			if (this.building != null)
			{
				CSTransform.setPosition(this.mapGameEntitySelectedRangeController.transform, this.building.getBlockingCenter());
				this.mapGameEntitySelectedRangeController.show(true);
			}
			else
			{
				this.mapGameEntitySelectedRangeController.show(false);
			}
		}
		catch
		{
		}
		if (this.midleMouseHold)
		{
			// Screen-pixel delta times -0.01: dragging 100 px right moves the camera 1 unit left,
			// so the map follows the cursor.
			Vector2 panOffset = (this.mouseScreenPos - this.oldMouseScreenPos) * -0.01f;
			(Camera.main).transform.position += new Vector3(panOffset.x, panOffset.y, 0f);
		}
		this.checkArrowButtons();
	}

	private void checkArrowButtons()
	{
		if (this.upArrowHold)
		{
			Point offset = new Point(0, 1);
			this.upArrowHold = false;
			if (this.mapGameEntitySelected != null)
			{
				this.setEntityAtCell(this.mapGameEntitySelected, this.mapGameEntitySelected.cell + offset);
			}
			else if (this.building != null)
			{
				this.setEntityAtCell(this.building, this.building.cell + offset * 4);
				if (this.building is DefenseArmy)
				{
					this.moveUnitsInsideDefArmy(this.building, offset * 4);
				}
			}
		}
		if (this.leftArrowHold)
		{
			Point offset = new Point(-1, 0);
			this.leftArrowHold = false;
			if (this.mapGameEntitySelected != null)
			{
				this.setEntityAtCell(this.mapGameEntitySelected, this.mapGameEntitySelected.cell + offset);
			}
			else if (this.building != null)
			{
				this.setEntityAtCell(this.building, this.building.cell + offset * 4);
				if (this.building is DefenseArmy)
				{
					this.moveUnitsInsideDefArmy(this.building, offset * 4);
				}
			}
		}
		if (this.rightArrowHold)
		{
			Point offset = new Point(1, 0);
			this.rightArrowHold = false;
			if (this.mapGameEntitySelected != null)
			{
				this.setEntityAtCell(this.mapGameEntitySelected, this.mapGameEntitySelected.cell + offset);
			}
			else if (this.building != null)
			{
				this.setEntityAtCell(this.building, this.building.cell + offset * 4);
				if (this.building is DefenseArmy)
				{
					this.moveUnitsInsideDefArmy(this.building, offset * 4);
				}
			}
		}
		if (this.bottomArrowHold)
		{
			Point offset = new Point(0, -1);
			this.bottomArrowHold = false;
			if (this.mapGameEntitySelected != null)
			{
				this.setEntityAtCell(this.mapGameEntitySelected, this.mapGameEntitySelected.cell + offset);
			}
			else if (this.building != null)
			{
				this.setEntityAtCell(this.building, this.building.cell + offset * 4);
				if (this.building is DefenseArmy)
				{
					this.moveUnitsInsideDefArmy(this.building, offset * 4);
				}
			}
		}
	}

	private void setEntityAtCell(BattleMapGameEntity entity, Point cell)
	{
		if (TIDExtensions.isUnit(entity.getCommonModel().getTID()))
		{
			Unit unit = (Unit)entity;
			unit.clearCell();
			entity.setCell(cell);
			entity.updatePosFromCell(Constants.BATTLE_MAP_GRID_SPACE);
			this.setItemSelectedSpritePositionAndScale(cell, entity.cellsCollW, this.itemSelectedSprite);
		}
		else
		{
			this.world.map.unblockFromCenter(this.building, true);
			entity.setCell(cell);
			entity.updatePosFromCell(Constants.BATTLE_MAP_GRID_SPACE);
			try
			{
				this.world.map.blockFromCenter(this.building, true);
			}
			catch (Exception ex)
			{
				Debug.Log("Error: " + ex.ToString());
			}
			this.setItemSelectedSpritePositionAndScale(this.building, this.itemSelectedSprite);
		}
	}

	private void moveUnitsInsideDefArmy(Building building, Point offset)
	{
		IList<Unit> squad = ((DefenseArmy)building).getSquad();
		for (int i = 0; i < squad.Count; i = checked(i + 1))
		{
			this.setEntityAtCell(squad[i], squad[i].cell + offset);
		}
		this.setItemSelectedSpritePositionAndScale(building, this.itemSelectedSprite);
	}

	private void changeUnitDir(float mouseWheel)
	{
		Unit unit = (Unit)this.mapGameEntitySelected;
		Utils.Orientation orientation;
		if (mouseWheel > 0f)
		{
			orientation = (Utils.Orientation)(((int)unit.orientation + 2) % 8);
		}
		else
		{
			int turned = (int)unit.orientation - 2;
			if (turned < 0)
			{
				turned = 6;
			}
			orientation = (Utils.Orientation)turned;
		}
		unit.setAnimAndOr("walk", orientation, 0);
	}

	private void checkToSelectMapGameEntity()
	{
		if (this.leftMouseHold)
		{
			this.leftMouseHold = false;
			if (this.world.isUnitAtPos(this.mouseWorldPos) && this.world.getUnitAtPos(this.mouseWorldPos) != null)
			{
				this.mapGameEntitySelected = this.world.getUnitAtPos(this.mouseWorldPos);
				Unit unit = (Unit)this.mapGameEntitySelected;
				this.setItemSelectedSpritePositionAndScale(unit.getBlockingCenterCell(), unit.cellsCollW, this.itemSelectedSprite);
				this.building = unit.getBuildingAssociated();
				this.updateBuildingInfoItemList(((DefenseArmy)this.building).getSquad());
				this.building = null;
			}
			else if (this.world.isBuildingAtCell(this.smallTile))
			{
				this.building = this.world.getBuildingAtCell(this.smallTile);
				this.setItemSelectedSpritePositionAndScale(this.building, this.itemSelectedSprite);
				if (this.building is DefenseArmy)
				{
					DefenseArmy defArmy = (DefenseArmy)this.building;
					this.updateBuildingInfoItemList(defArmy.getSquad());
				}
				this.mapGameEntitySelected = null;
			}
		}
	}

	private void checkToCreateMapGameEntity()
	{
		if (this.exampePrefab != null)
		{
			this.moveExamplePrefab(this.mouseWorldPos);
			bool leftHold = this.leftMouseHold;
			this.crossSprite.SetActive(!this.canAddPrefabHere());
			this.leftMouseHold = leftHold;
			CSTransform.setPosition(this.crossSprite.transform, this.mouseWorldPos);
		}
		if (this.leftMouseHold)
		{
			// Input.mousePosition has its origin at the bottom left while GUI rects use the top
			// left, so y is flipped: on a 1080 px screen, y 1000 becomes 80.
			bool overMenu = this.testRect.Contains(new Vector2(this.mouseScreenPos.x, Screen.height - this.mouseScreenPos.y));
			overMenu |= GUIDebugMenu.menuBarRectAll.Contains(new Vector2(this.mouseScreenPos.x, Screen.height - this.mouseScreenPos.y));
			overMenu |= BattleMapEditorResourceCounter.menuBarRectExtraHeight.Contains(new Vector2(this.mouseScreenPos.x, Screen.height - this.mouseScreenPos.y));
			if (overMenu)
			{
				this.leftMouseHold = false;
			}
			else
			{
				this.addInstaceOfExamplePrefab(this.mouseWorldPos);
			}
		}
	}

	private bool canAddPrefabHere()
	{
		Point cell = GridExtensions.worldSpaceToGridSpace(this.mouseWorldPos, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
		if (this.exampePrefab == null || !GridExtensions.validCell(this.smallTile.x, this.smallTile.y, Constants.BATTLE_MAP_GRID_SPACE.numCols, Constants.BATTLE_MAP_GRID_SPACE.numRows))
		{
			return false;
		}
		Point pointCell = GridExtensions.lowerLeftOfHrcCell(this.smallTile);
		bool result = true;
		bool envSelected = this.isEnvironment(this.mainWindButtons[this.mainButtonIndx]);
		bool buildingsSelected = this.isBuildings(this.mainWindButtons[this.mainButtonIndx]);
		bool trapsSelected = this.isTraps(this.mainWindButtons[this.mainButtonIndx]);
		bool unitsSelected = this.isUnits(this.mainWindButtons[this.mainButtonIndx]);
		if (buildingsSelected || trapsSelected)
		{
			BattleMapGameEntity prefabEntity = this.exampePrefab.GetComponent<BattleMapGameEntity>();
			result = !BattleMapGameEntity.isEntityAtCell(pointCell, prefabEntity.getWidth() - 1, prefabEntity.getHeight() - 1);
			result &= GridExtensions.validCells(pointCell.x, pointCell.y, prefabEntity.getWidth() - 1, prefabEntity.getHeight() - 1, Constants.BATTLE_MAP_GRID_SPACE.numCols, Constants.BATTLE_MAP_GRID_SPACE.numRows);
		}
		if (envSelected)
		{
			BattleMapGameEntity prefabEntity = this.exampePrefab.GetComponent<BattleMapGameEntity>();
			bool isSpawnArea = prefabEntity.getCommonModel().getTID() == TID.TID_ENV_EXTRA_PROTECTION_SPAWN_AREA;
			// A spawn protection area may overlap environment entities and traps, but not other
			// entities, a hierarchy nav cell with value 1, or existing protection.
			if (isSpawnArea)
			{
				BattleMapGameEntity occupant = BattleMapGameEntity.findAtCell(pointCell, prefabEntity.getWidth() - 1, prefabEntity.getHeight() - 1);
				result = true;
				if (occupant != null && !TIDExtensions.isEnvirorment(occupant.getCommonModel().getTID()) && !TIDExtensions.isTrap(occupant.getCommonModel().getTID()))
				{
					result = false;
				}
				result &= !SingletonMono<BattleMap>.Instance.map.hrchyNavGrid.isValue(cell.x, cell.y, 1);
				bool permanentProtection = SingletonMono<BattleMap>.Instance.getSpawnProcArea().isPermanentProtection(cell);
				bool protectionAtGrid = SingletonMono<BattleMap>.Instance.getSpawnProcArea().isProtectionAtGrid(cell);
				result &= (!permanentProtection && !protectionAtGrid);
			}
			else
			{
				result = !BattleMapGameEntity.isEntityAtCell(pointCell, prefabEntity.getWidth() - 1, prefabEntity.getHeight() - 1);
			}
			result &= GridExtensions.validCells(pointCell.x, pointCell.y, prefabEntity.getWidth() - 1, prefabEntity.getHeight() - 1, Constants.BATTLE_MAP_GRID_SPACE.numCols, Constants.BATTLE_MAP_GRID_SPACE.numRows);
		}
		if (unitsSelected)
		{
			Unit unit = this.exampePrefab.GetComponent<Unit>();
			result = (this.canAddUnitToBuilding() && !this.world.isUnitAtCell(this.smallTile) && !Singleton<DataPersistent>.Instance.getDefender().getEntitties().isEnvEntityAtCell(this.smallTile, unit.cellsCollW, unit.cellsCollH));
			// Clearing the hold here means one click adds at most one unit when this check runs
			// from addInstaceOfExamplePrefab.
			this.leftMouseHold = false;
		}
		return result;
	}

	public void createExamplePrefab()
	{
		if (this.exampePrefab != null)
		{
			this.deleteExamplePrefab();
		}
		if (this.isBuildings(this.mainWindButtons[this.mainButtonIndx]))
		{
			int level = this.itemInfos[this.buildingModels[this.itemIndx].Name + "_" + this.itemIndx].level;
			Debug.Log("Building of level " + level);
			Building building = this.world.create(BaseModel<BuildingModel>.getByTID(this.buildingModels[this.itemIndx].TID, level), Singleton<DataPersistent>.Instance.getDefender(), AdminID.getNextValidID(), new Point(0, 0), false);
			this.exampePrefab = building.gameObject;
			int childCount = this.exampePrefab.transform.childCount;
			for (int i = 0; i < childCount; i = checked(i + 1))
			{
				// Child objects named "Cells" are hidden on the building preview.
				if (this.exampePrefab.transform.GetChild(i).name.Equals("Cells"))
				{
					this.exampePrefab.transform.GetChild(i).gameObject.SetActive(false);
				}
			}
			if (this.exampePrefab.transform.Search<BHUD>("GUI") != null)
			{
				this.exampePrefab.transform.Search<BHUD>("GUI").init();
			}
		}
		if (this.isUnits(this.mainWindButtons[this.mainButtonIndx]))
		{
			Unit unit = this.world.create(this.unitModels[this.itemIndx], Singleton<DataPersistent>.Instance.getMainPlayer(), 0, false, false, true);
			unit.cell = new Point(0, 0);
			unit.updatePosFromCell(Constants.BATTLE_MAP_GRID_SPACE);
			this.exampePrefab = unit.gameObject;
		}
		if (this.isTraps(this.mainWindButtons[this.mainButtonIndx]))
		{
			int level = this.itemInfos[this.trapModels[this.itemIndx].Name + "_" + this.itemIndx].level;
			TrapModel trapModel = BaseModel<TrapModel>.getByTID(this.trapModels[this.itemIndx].TID, level);
			BattleMapGameEntity trap = this.world.create(trapModel, Singleton<DataPersistent>.Instance.getMainPlayer(), 0, new Point(0, 0), false);
			this.exampePrefab = trap.gameObject;
		}
		if (this.mainWindButtons[this.mainButtonIndx].ToLower().Equals("environment"))
		{
			BattleMapGameEntity envEntity = this.world.createEnvEntity(this.envModels[this.itemIndx], Singleton<DataPersistent>.Instance.getMainPlayer(), new Point(0, 0), 0);
			this.exampePrefab = envEntity.gameObject;
		}
		this.calculateLevelXP();
	}

	public void deleteExamplePrefab()
	{
		if (this.exampePrefab != null)
		{
			if (this.exampePrefab.GetComponent<Building>() != null)
			{
				UnityEngine.Object.Destroy(this.exampePrefab.GetComponent<Building>().gameObject);
			}
			if (this.exampePrefab.GetComponent<Unit>() != null)
			{
				this.exampePrefab.GetComponent<Unit>().recycle();
			}
			UnityEngine.Object.Destroy(this.exampePrefab);
		}
	}

	private void addInstaceOfExamplePrefab(Vector2 mouseWorldPos)
	{
		bool canAdd = this.canAddPrefabHere();
		if (canAdd)
		{
			Point hrcCell = GridExtensions.worldSpaceToGridSpace(mouseWorldPos, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
			if (this.isBuildings(this.mainWindButtons[this.mainButtonIndx]))
			{
				int level = this.itemInfos[this.buildingModels[this.itemIndx].Name + "_" + this.itemIndx].level;
				Point cell = GridExtensions.gridSpaceToGridSpace(hrcCell, Constants.BATTLE_MAP_HRCHY_GRID_SPACE, Constants.BATTLE_MAP_GRID_SPACE);
				Building building = this.world.create(BaseModel<BuildingModel>.getByTID(this.buildingModels[this.itemIndx].TID, level), Singleton<DataPersistent>.Instance.getDefender(), AdminID.getNextValidID(), cell, false);
				this.world.add(building);
				building.getController().setCreating(false);
				building.getController().setPreCreating(false);
				DefenseArmy defenseArmy = building as DefenseArmy;
				if (defenseArmy != null)
				{
					defenseArmy.setupUnitsAfterUpgrade();
				}
			}
			if (this.isUnits(this.mainWindButtons[this.mainButtonIndx]) && this.building is DefenseArmy)
			{
				DefenseArmy defenseArmy = (DefenseArmy)this.building;
				int nextValidUnitBattleID = AdminID.getNextValidUnitBattleID();
				defenseArmy.setUnitModel(this.unitModels[this.itemIndx]);
				defenseArmy.createUnit(nextValidUnitBattleID);
				this.updateBuildingInfoItemList(defenseArmy.getSquad());
				this.setItemSelectedSpritePositionAndScale(this.smallTile, this.unitModels[this.itemIndx].Width, this.itemSelectedSprite);
				this.mapGameEntitySelected = (BattleMapGameEntity)Singleton<EntityManager>.Instance.getEntityFromID(nextValidUnitBattleID);
			}
			if (this.mainWindButtons[this.mainButtonIndx].ToLower().Equals("traps"))
			{
				Point cell = GridExtensions.gridSpaceToGridSpace(hrcCell, Constants.BATTLE_MAP_HRCHY_GRID_SPACE, Constants.BATTLE_MAP_GRID_SPACE);
				Trap trap = this.world.create(this.trapModels[this.itemIndx], Singleton<DataPersistent>.Instance.getDefender(), AdminID.getNextValidID(), cell, false);
				this.world.add(trap);
				trap.getController().setCreating(false);
				trap.getController().setPreCreating(false);
			}
			if (this.mainWindButtons[this.mainButtonIndx].ToLower().Equals("environment"))
			{
				Point cell = GridExtensions.gridSpaceToGridSpace(hrcCell, Constants.BATTLE_MAP_HRCHY_GRID_SPACE, Constants.BATTLE_MAP_GRID_SPACE);
				BattleMapGameEntity envEntity = this.world.addEnvEntity(EntityProcessor.EntityState.Bottom, this.envModels[this.itemIndx], Singleton<DataPersistent>.Instance.getDefender(), cell, AdminID.getNextValidID());
				if (envEntity.getController() != null)
				{
					envEntity.getController().setPreCreating(false);
				}
				// Entities of this TID are reprocessed after the add; a spawn protection area also
				// rebuilds and repaints the protection overlay.
				EntityProcessor.processEntities(this.envModels[this.itemIndx].TID, Singleton<DataPersistent>.Instance.getDefender());
				if (this.envModels[this.itemIndx].TID == TID.TID_ENV_EXTRA_PROTECTION_SPAWN_AREA)
				{
					this.world.recreateSpawnProtectionArea();
					this.world.getSpawnProcArea().permanentPaint(SpawnProtectionArea.red);
				}
			}
		}
	}

	private void tryToDeleteItem(Vector2 mouseWorldPos)
	{
		bool overMenu = this.testRect.Contains(new Vector2(this.mouseScreenPos.x, Screen.height - this.mouseScreenPos.y));
		overMenu |= BattleMapEditorResourceCounter.menuBarRectExtraHeight.Contains(new Vector2(this.mouseScreenPos.x, Screen.height - this.mouseScreenPos.y));
		if (overMenu)
		{
			this.leftMouseHold = false;
		}
		else
		{
			Point cell = GridExtensions.worldSpaceToGridSpace(mouseWorldPos, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
			if (GridExtensions.validCell(this.smallTile.x, this.smallTile.y, Constants.BATTLE_MAP_GRID_SPACE.numCols, Constants.BATTLE_MAP_GRID_SPACE.numRows))
			{
				if (this.world.isBuildingAtCell(this.smallTile))
				{
					this.world.tryToDeleteBuilding(this.smallTile);
				}
				if (this.world.isUnitAtPos(mouseWorldPos))
				{
					this.world.tryToDeleteUnit(this.smallTile);
				}
				if (BattleMapGameEntity.findAtCell(this.smallTile, 0, 0) is EnvironmentEntity)
				{
					EnvironmentEntity environmentEntity = (EnvironmentEntity)BattleMapGameEntity.findAtCell(this.smallTile, 0, 0);
					this.world.tryToDeleteEnvEntity(environmentEntity);
					TID tid = environmentEntity.envModel.TID;
					EntityProcessor.processEntities(tid, Singleton<DataPersistent>.Instance.getDefender());
				}
				if (BattleMapGameEntity.findAtCell(this.smallTile, 0, 0) is Trap)
				{
					Trap trap = (Trap)BattleMapGameEntity.findAtCell(this.smallTile, 0, 0);
					this.world.remove(trap);
				}
				if (this.world.getSpawnProcArea().removePermanentProtection(cell))
				{
					this.world.recreateSpawnProtectionArea();
					this.world.getSpawnProcArea().permanentPaint(SpawnProtectionArea.red);
				}
			}
		}
	}

	public BattleMapGameEntity isEntityAtCell(Point cell)
	{
		return null;
	}

	private void readMouseInput()
	{
		if (Input.GetMouseButtonDown(0) && base.gameObject != null)
		{
			SingletonEntity<EvtaDor.GameInput>.Instance.setSelectedGameObject(base.gameObject);
			if (SingletonEntity<EvtaDor.GameInput>.Instance.isPointerOverGameObject())
			{
				this.leftMouseHold = (this.rightMouseHold = (this.midleMouseHold = false));
				this.clickInGUI = true;
				Debug.Log("left-click over a GUI element!");
				return;
			}
		}
		if (Input.GetMouseButtonDown(0))
		{
			this.leftMouseHold = true;
		}
		if (Input.GetMouseButtonDown(1))
		{
			this.rightMouseHold = true;
		}
		if (Input.GetMouseButtonUp(0))
		{
			this.leftMouseHold = false;
		}
		if (Input.GetMouseButtonUp(1))
		{
			this.rightMouseHold = false;
		}
		if (Input.GetMouseButtonDown(2))
		{
			this.midleMouseHold = true;
		}
		if (Input.GetMouseButtonUp(2))
		{
			this.midleMouseHold = false;
		}
		if (Input.GetKeyDown(KeyCode.UpArrow))
		{
			this.upArrowHold = true;
		}
		if (Input.GetKeyUp(KeyCode.UpArrow))
		{
			this.upArrowHold = false;
		}
		if (Input.GetKeyDown(KeyCode.DownArrow))
		{
			this.bottomArrowHold = true;
		}
		if (Input.GetKeyUp(KeyCode.DownArrow))
		{
			this.bottomArrowHold = false;
		}
		if (Input.GetKeyDown(KeyCode.LeftArrow))
		{
			this.leftArrowHold = true;
		}
		if (Input.GetKeyUp(KeyCode.LeftArrow))
		{
			this.leftArrowHold = false;
		}
		if (Input.GetKeyDown(KeyCode.RightArrow))
		{
			this.rightArrowHold = true;
		}
		if (Input.GetKeyUp(KeyCode.RightArrow))
		{
			this.rightArrowHold = false;
		}
	}

	private void moveExamplePrefab(Vector2 mouseWorldPos)
	{
		Point gridSpace = GridExtensions.worldSpaceToGridSpace(mouseWorldPos, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
		Point cell = GridExtensions.gridSpaceToGridSpace(gridSpace, Constants.BATTLE_MAP_HRCHY_GRID_SPACE, Constants.BATTLE_MAP_GRID_SPACE);
		BattleMapGameEntity component = this.exampePrefab.GetComponent<BattleMapGameEntity>();
		if (TIDExtensions.isUnit(component.getCommonModel().getTID()))
		{
			cell = GridExtensions.worldSpaceToGridSpace(mouseWorldPos, Constants.BATTLE_MAP_GRID_SPACE);
		}
		component.setCell(cell);
		component.updatePosFromCell(Constants.BATTLE_MAP_GRID_SPACE);
	}

	private void onMainWindButtonSelectedChanged()
	{
		this.updateMainItemList(this.mainWindButtons[this.mainButtonIndx]);
		this.deleteExamplePrefab();
		this.itemIndx = 0;
		if (this.envCreatorState == BattleMapEditor.BattleMapEditorState.Creating)
		{
			this.createExamplePrefab();
		}
	}

	private void onBuildingInfoWindButtonSelectedChanged()
	{
		if (this.buildingInfoButtonIndx == 0)
		{
			Debug.Log("Add not implemented");
		}
		else
		{
			Debug.Log("Delete");
			if (this.building is DefenseArmy)
			{
				DefenseArmy defenseArmy = (DefenseArmy)this.building;
				IList<Unit> squad = defenseArmy.getSquad();
				this.world.tryToDeleteUnit(squad[this.buildingInfoItemIndx].cell);
				this.updateBuildingInfoItemList(squad);
				if (squad.Count == 0)
				{
					this.setItemSelectedSpritePositionAndScale(this.building, this.itemSelectedSprite);
				}
			}
		}
	}

	private void onBuildingInfoItemSelectedChanged()
	{
		if (this.building is DefenseArmy)
		{
			IList<Unit> squad = ((DefenseArmy)this.building).getSquad();
			Unit unit = squad[this.buildingInfoItemIndx];
			this.mapGameEntitySelected = unit;
			this.setItemSelectedSpritePositionAndScale(unit.cell, unit.cellsCollW, this.itemSelectedSprite);
		}
	}

	private void onSelectingItemsChanged()
	{
		if (this.selectingItems)
		{
			if (this.exampePrefab != null)
			{
				this.deleteExamplePrefab();
			}
		}
		else
		{
			this.itemSelectedSprite.SetActive(false);
			this.mapGameEntitySelectedRangeController.show(false);
		}
	}

	private void onMainWindItemSelectedChanged()
	{
		this.deleteExamplePrefab();
		this.createExamplePrefab();
	}

	private void onEnvCreatorStateChanged()
	{
		if (this.itemSelectedSprite)
		{
			this.envCreatorState = BattleMapEditor.BattleMapEditorState.Selecting;
			if (this.building != null)
			{
				this.setItemSelectedSpritePositionAndScale(this.building, this.itemSelectedSprite);
			}
		}
		if (this.creatingItems)
		{
			this.envCreatorState = BattleMapEditor.BattleMapEditorState.Creating;
			this.itemIndx = -1;
		}
		if (this.deletingItems)
		{
			this.envCreatorState = BattleMapEditor.BattleMapEditorState.Deleting;
		}
	}

	public void clear()
	{
		this.deleteExamplePrefab();
		this.active = false;
	}

	private string[] getNamesOf<T>(T[] baseModel) where T : BaseModel<T>
	{
		string[] names = new string[baseModel.Length];
		string lastName = string.Empty;
		int level = 1;
		for (int i = 0; i < baseModel.Length; i = checked(i + 1))
		{
			names[i] = baseModel[i].GetType().GetField("Name").GetValue(baseModel[i]).ToString();
			if (!names[i].Equals(lastName))
			{
				lastName = names[i];
				level = 1;
			}
			if (!this.itemInfos.ContainsKey(names[i] + "_" + i))
			{
				BattleMapEditor.ItemInfo itemInfo = default(BattleMapEditor.ItemInfo);
				itemInfo.level = level;
				this.itemInfos.Add(names[i] + "_" + i, itemInfo);
			}
			names[i] = names[i] + "\t(L:" + level + ")";
			level = checked(level + 1);
		}
		return names;
	}

	private string[] getNamesOf(IList<Unit> units)
	{
		string[] names = new string[units.Count];
		for (int i = 0; i < units.Count; i = checked(i + 1))
		{
			names[i] = units[i].unitModel.Name;
			names[i] = names[i] + "\t(L:" + units[i].unitModel.Level + ")";
		}
		return names;
	}

	private void updateMainItemList(string itemType)
	{
		if (this.isBuildings(itemType))
		{
			this.mainMenuItems = this.getNamesOf<BuildingModel>(this.buildingModels);
		}
		if (this.isUnits(itemType))
		{
			this.mainMenuItems = this.getNamesOf<UnitModel>(this.unitModels);
		}
		if (this.isTraps(itemType))
		{
			this.mainMenuItems = this.getNamesOf<TrapModel>(this.trapModels);
		}
		if (itemType.ToLower().Equals("environment"))
		{
			this.mainMenuItems = this.getNamesOf<EnvironmentModel>(this.envModels);
		}
	}

	private void updateBuildingInfoItemList(IList<Unit> squad)
	{
		this.buildinfInfoItems = this.getNamesOf(squad);
	}

	private bool isObstacles(string itemType)
	{
		return itemType.ToLower().Equals("obstacles");
	}

	private bool isBuildings(string itemType)
	{
		return itemType.ToLower().Equals("buildings");
	}

	private bool isUnits(string itemType)
	{
		return itemType.ToLower().Equals("units");
	}

	private bool isTraps(string itemType)
	{
		return itemType.ToLower().Equals("traps");
	}

	private bool isEnvironment(string itemType)
	{
		return itemType.ToLower().Equals("environment");
	}

	private void setItemSelectedSpritePositionAndScale(BattleMapGameEntity mapGameEntity, GameObject selectionSprite)
	{
		Transform transform = selectionSprite.transform;
		float scale = 0f;
		if (TIDExtensions.isBuilding(mapGameEntity.getCommonModel().getTID()))
		{
			Building building = (Building)mapGameEntity;
			int width = building.buildingModel.Width;
			scale = width * Constants.TILE_SIZE_X;
			CSTransform.setPosition(transform, this.building.getBlockingCenter());
		}
		else if (TIDExtensions.isUnit(mapGameEntity.getCommonModel().getTID()))
		{
			Unit unit = (Unit)mapGameEntity;
			int width = unit.unitModel.Width;
			scale = width * Constants.TILE_SIZE_X;
			CSTransform.setPosition(transform, mapGameEntity.getBlockingCenter());
		}
		CSTransform.setScale(transform, scale, scale);
		if (!selectionSprite.activeSelf)
		{
			selectionSprite.SetActive(true);
		}
	}

	private void setItemSelectedSpritePositionAndScale(Point cell, int width, GameObject selectionSprite)
	{
		Transform transform = selectionSprite.transform;
		CSTransform.setPosition(transform, GridExtensions.gridSpaceToWorldSpace(cell, Constants.BATTLE_MAP_GRID_SPACE) + new Vector2(0f, 0.1f));
		float scale = width * Constants.TILE_SIZE_X + 0.02f;
		CSTransform.setScale(transform, scale, scale);
		if (!selectionSprite.activeSelf)
		{
			selectionSprite.SetActive(true);
		}
	}

	private Building getBuildingOf(BattleMapGameEntity mapGameEntity)
	{
		return mapGameEntity.GetComponentInChildren<Building>();
	}

	private bool canAddUnitToBuilding()
	{
		bool onBuilding = this.world.isBuildingAtCell(this.smallTile);
		if (onBuilding)
		{
			Building buildingAtCell = this.world.getBuildingAtCell(this.smallTile);
			if (!this.fixBuilding || this.building == null)
			{
				this.building = buildingAtCell;
			}
			if (this.building is DefenseArmy)
			{
				this.updateBuildingInfoItemList(((DefenseArmy)this.building).getSquad());
			}
		}
		if (this.building == null)
		{
			return false;
		}
		Unit unit = this.exampePrefab.GetComponentInChildren<Unit>();
		Building targetBuilding = this.getBuildingOf(this.building);
		return TileUtils.insideRangeEllipse(this.smallTile, unit.cellsCollW, unit.cellsCollH, targetBuilding.getBlockingPivotCell(), targetBuilding.cellsCollW, targetBuilding.cellsCollH, TILE_ADD_UNIT_RANGE, Comparation.lessOrEqual);
	}

	private bool setMeOnly()
	{
		this.selectingItems = (this.creatingItems = (this.deletingItems = false));
		return true;
	}

	private bool setMapTypeMeOnly()
	{
		this.selectingItems = (this.creatingItems = (this.deletingItems = false));
		return true;
	}

	private void calculateLevelXP()
	{
		this.levelXP = 0;
		this.levelXPLabel.text = "LevelXP: " + this.levelXP;
	}

	private void OnDestroy()
	{
		// Unsubscribing is skipped while the application is reloading or quitting.
		if (GameApplication.reLoading || GameApplication.quitting)
		{
			return;
		}
		SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= new SceneManager.Loading(this.onBattleMapWasLoaded);
		SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= new SceneManager.Loading(this.onSceneWasLoaded);
	}

	public enum BattleMapEditorState
	{
		Selecting,
		Creating,
		Deleting,
		Copiyng
	}

	public struct ItemInfo
	{
		public int level;

		public int ID;
	}
}
