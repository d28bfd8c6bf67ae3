/*
 * The village edit mode: the player takes buildings and traps off the map into the editor's
 * scroll (GUILevelEditorScroll), drags them back out to new places, and saves the new layout or
 * drops it. While the mode is on, the village sends no commands, collects nothing and the units
 * stand still. A wall taken from the scroll waits for the player's accept or decline
 * (GUILevelEditorConfirmationWall). The layout can be saved when the scroll is empty and every
 * building stands on a free spot; saving sends the moved ones (MoveBuilding, MoveTrap).
 * BuildingsManagement keeps, for every entity, where it stood before the edit and its last valid
 * place during the edit.
 */
using System;
using System.Collections.Generic;
using Prot2D.Game;
using SimpleJSON;
using UnityEngine;

public class LevelEditorManager : SingletonMono<LevelEditorManager>
{
    public static bool _isEditing;

    public static bool isInEditMode()
    {
        return _isEditing;
    }

    //------------------------------------------------------------------------
    /// <summary>
    /// Where the entities stood before the edit and where they last stood on a valid place.
    /// </summary>
    public class BuildingsManagement
    {
        private Dictionary<BattleMapGameEntity, Point> _originalCells = new Dictionary<BattleMapGameEntity, Point>();
        private Dictionary<BattleMapGameEntity, Point> _lastValidCells = new Dictionary<BattleMapGameEntity, Point>();
        private List<BattleMapGameEntity> _inScroll = new List<BattleMapGameEntity>();

        public void begin(IList<BattleMapGameEntity> entities)
        {
            clear();
            for (int i = 0; i < entities.Count; i++)
            {
                _originalCells[entities[i]] = entities[i].getCell();
                _lastValidCells[entities[i]] = entities[i].getCell();
            }
        }

        public void updateLastValidPosition(BattleMapGameEntity entity)
        {
            _lastValidCells[entity] = entity.getCell();
        }

        public bool hasLastValidPosition(BattleMapGameEntity entity)
        {
            return _lastValidCells.ContainsKey(entity);
        }

        public Point getLastValidPosition(BattleMapGameEntity entity)
        {
            Point cell;
            return _lastValidCells.TryGetValue(entity, out cell) ? cell : entity.getCell();
        }

        public Point getOriginalPosition(BattleMapGameEntity entity)
        {
            Point cell;
            return _originalCells.TryGetValue(entity, out cell) ? cell : entity.getCell();
        }

        public void moveToScroll(BattleMapGameEntity entity)
        {
            _lastValidCells.Remove(entity);
            if (!_inScroll.Contains(entity))
            {
                _inScroll.Add(entity);
            }
        }

        public void takeFromScroll(BattleMapGameEntity entity)
        {
            _inScroll.Remove(entity);
        }

        public bool isInScroll(BattleMapGameEntity entity)
        {
            return _inScroll.Contains(entity);
        }

        public int getNumInScroll()
        {
            return _inScroll.Count;
        }

        public IList<BattleMapGameEntity> getEntities()
        {
            return new List<BattleMapGameEntity>(_originalCells.Keys);
        }

        /// <summary>
        /// The entities that stand somewhere else than before the edit.
        /// </summary>
        public List<BattleMapGameEntity> getMoved()
        {
            List<BattleMapGameEntity> moved = new List<BattleMapGameEntity>();
            foreach (KeyValuePair<BattleMapGameEntity, Point> pair in _originalCells)
            {
                if (pair.Key != null && pair.Key.getCell() != pair.Value)
                {
                    moved.Add(pair.Key);
                }
            }
            return moved;
        }

        public void clear()
        {
            _originalCells.Clear();
            _lastValidCells.Clear();
            _inScroll.Clear();
        }
    }

    //------------------------------------------------------------------------
    // Entities in the scroll stand here, away from every cell of the map.
    private static readonly Point OUT_OF_MAP = new Point(-1000, -1000);

    public event Action<bool> OnCanSaveChanged;
    public event Action<bool> OnEditModeChanged;

    private BuildingsManagement _buildingsManagement = new BuildingsManagement();
    private LevelEditorEffectsSwap _effectsSwap;
    private GUILevelEditorScroll _scroll;
    private GUILevelEditorConfirmationWall _wallConfirmation;
    private bool _canSave;

    public override void Awake()
    {
        base.Awake();
        _effectsSwap = new LevelEditorEffectsSwap(this);
    }

    public BuildingsManagement getBuildingsManagement()
    {
        return _buildingsManagement;
    }

    public bool canSave()
    {
        return _canSave;
    }

    //------------------------------------------------------------------------
    public void startEdit()
    {
        if (_isEditing || !SingletonMono<SceneManager>.Instance.isVillage())
        {
            return;
        }

        unselectCurrent();

        _isEditing = true;

        List<BattleMapGameEntity> entities = new List<BattleMapGameEntity>();
        Player defender = Singleton<DataPersistent>.Instance.getDefender();
        List<Building> buildings = defender.getEntitties().getBuildings();
        for (int i = 0; i < buildings.Count; i++)
        {
            entities.Add(buildings[i]);
        }
        List<Trap> traps = defender.getEntitties().getTraps();
        for (int i = 0; i < traps.Count; i++)
        {
            entities.Add(traps[i]);
        }
        _buildingsManagement.begin(entities);

        _effectsSwap.startEdit();

        _scroll = UnityEngine.Object.FindObjectOfType<GUILevelEditorScroll>();
        if (_scroll != null)
        {
            _scroll.startEdit();
        }

        _wallConfirmation = UnityEngine.Object.FindObjectOfType<GUILevelEditorConfirmationWall>(true); // hidden from the first edit on
        if (_wallConfirmation != null)
        {
            _wallConfirmation.init(this);
            _wallConfirmation.startEdit();
        }

        if (SingletonMono<BothGUIManager>.Instance != null)
        {
            SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_TEXT_LEVEL_EDITOR_VILLAGE_EDIT_MODE, Color.white);
        }

        if (OnEditModeChanged != null)
        {
            OnEditModeChanged(true);
        }

        checkIfCanSave();
    }

    /// <summary>
    /// Keeps the new layout: the moved buildings and traps are sent. False while it cannot be
    /// saved.
    /// </summary>
    public bool saveEdit()
    {
        if (!_isEditing || !checkIfCanSave())
        {
            return false;
        }

        unselectCurrent();

        JSONArray buildings = new JSONArray();
        JSONArray traps = new JSONArray();
        List<BattleMapGameEntity> moved = _buildingsManagement.getMoved();
        for (int i = 0; i < moved.Count; i++)
        {
            JSONNode node = JSONNode.Parse("{}", false);
            node["i"].AsInt = moved[i].getID();
            node["x"].AsInt = moved[i].cell.x;
            node["y"].AsInt = moved[i].cell.y;
            if (moved[i].getCommonModel().getTID().isTrap())
            {
                traps.Add(node);
            }
            else
            {
                buildings.Add(node);
            }
        }

        finishEdit();

        if (buildings.Count > 0)
        {
            Client.sendCmd(CMD.MoveBuilding, this, buildings.ToString());
        }
        if (traps.Count > 0)
        {
            Client.sendCmd(CMD.MoveTrap, this, traps.ToString());
        }

        return true;
    }

    /// <summary>
    /// Drops the edit: every entity goes back where it stood before.
    /// </summary>
    public void cancelEdit()
    {
        if (!_isEditing)
        {
            return;
        }

        unselectCurrent();

        if (_wallConfirmation != null && _wallConfirmation.getCurrentWall() != null)
        {
            _wallConfirmation.hide();
        }

        BattleMap battleMap = SingletonMono<BattleMap>.Instance;
        IList<BattleMapGameEntity> entities = _buildingsManagement.getEntities();

        // first every entity leaves the grid, then each one is put back
        for (int i = 0; i < entities.Count; i++)
        {
            BattleMapGameEntity entity = entities[i];
            if (entity != null && !_buildingsManagement.isInScroll(entity))
            {
                battleMap.unplace(entity);
            }
        }
        for (int i = 0; i < entities.Count; i++)
        {
            BattleMapGameEntity entity = entities[i];
            if (entity == null)
            {
                continue;
            }
            if (_scroll != null && _buildingsManagement.isInScroll(entity))
            {
                _scroll.removeBuilding(entity);
            }
            entity.gameObject.SetActive(true);
            moveTo(entity, _buildingsManagement.getOriginalPosition(entity));
            battleMap.place(entity);
        }

        finishEdit();
    }

    private void finishEdit()
    {
        _isEditing = false;
        _effectsSwap.finishEdit();

        if (_scroll != null)
        {
            _scroll.finishEdit();
        }
        if (_wallConfirmation != null)
        {
            _wallConfirmation.finishEdit();
        }

        _buildingsManagement.clear();
        SingletonMono<BattleMap>.Instance.recreateSpawnProtectionArea();

        setCanSave(false);

        if (OnEditModeChanged != null)
        {
            OnEditModeChanged(false);
        }
    }

    //------------------------------------------------------------------------
    /// <summary>
    /// Takes the entity off the map into the scroll.
    /// </summary>
    public void clickInRemoveBuilding(BattleMapGameEntity entity)
    {
        if (!_isEditing || entity == null || _buildingsManagement.isInScroll(entity))
        {
            return;
        }

        TouchOnBattleMapEntity touch = getTouch();
        if (touch != null && touch.getBuildingSelect() == entity)
        {
            // deselecting goes through unselectEntity, which must not put it back
            _buildingsManagement.moveToScroll(entity);
            touch.unselectAll();
        }

        if (_wallConfirmation != null && _wallConfirmation.getCurrentWall() == entity)
        {
            _wallConfirmation.hide();
        }

        SingletonMono<BattleMap>.Instance.unplace(entity);
        _buildingsManagement.moveToScroll(entity);
        moveTo(entity, OUT_OF_MAP);
        entity.gameObject.SetActive(false);

        if (_scroll != null)
        {
            _scroll.addBuilding(entity);
        }

        if (SingletonMono<GUIManager>.Instance != null)
        {
            SingletonMono<GUIManager>.Instance.hideButtons();
        }

        checkIfCanSave();
    }

    /// <summary>
    /// Takes the entity out of the scroll onto a free spot of the map. A wall waits for the
    /// player's accept.
    /// </summary>
    public void spawnBuilding(BattleMapGameEntity entity)
    {
        if (!_isEditing || entity == null || !_buildingsManagement.isInScroll(entity))
        {
            return;
        }

        if (_wallConfirmation != null && _wallConfirmation.getCurrentWall() != null)
        {
            return; // one wall at a time
        }

        _buildingsManagement.takeFromScroll(entity);
        if (_scroll != null)
        {
            _scroll.removeBuilding(entity);
        }

        Point cell = Singleton<BuildingManager>.Instance.getAvailableWorldPosition(entity.getCommonModel());
        entity.gameObject.SetActive(true);
        moveTo(entity, cell);

        bool canBuild = Singleton<BuildingManager>.Instance.checkIfCanBuild(entity);

        if (isWall(entity) && _wallConfirmation != null)
        {
            _wallConfirmation.spawnWall(entity);
            if (_scroll != null)
            {
                _scroll.canSpawn(false);
            }
        }
        else if (canBuild)
        {
            SingletonMono<BattleMap>.Instance.place(entity);
            _buildingsManagement.updateLastValidPosition(entity);
        }
        entity.getController().setCanBuild(canBuild); // after spawnWall: the confirmation learns whether it can accept

        TouchOnBattleMapEntity touch = getTouch();
        if (touch != null)
        {
            touch.setEntitySelect(entity);
        }

        checkIfCanSave();
    }

    /// <summary>
    /// The player's answer for the wall taken from the scroll: kept where it stands, or sent back.
    /// </summary>
    public void buildWall(BattleMapGameEntity wall, bool accept)
    {
        if (wall == null)
        {
            return;
        }

        if (_wallConfirmation != null)
        {
            _wallConfirmation.hide();
        }
        if (_scroll != null)
        {
            _scroll.canSpawn(true);
        }

        if (accept && Singleton<BuildingManager>.Instance.checkIfCanBuild(wall))
        {
            SingletonMono<BattleMap>.Instance.place(wall);
            _buildingsManagement.updateLastValidPosition(wall);
            wall.getController().setCanBuild(true);
        }
        else
        {
            TouchOnBattleMapEntity touch = getTouch();
            if (touch != null && touch.getBuildingSelect() == wall)
            {
                _buildingsManagement.moveToScroll(wall);
                touch.unselectAll();
            }

            _buildingsManagement.moveToScroll(wall);
            moveTo(wall, OUT_OF_MAP);
            wall.gameObject.SetActive(false);
            if (_scroll != null)
            {
                _scroll.addBuilding(wall);
            }
        }

        checkIfCanSave();
    }

    /// <summary>
    /// The entity was let go: on a free spot it stays there, else it goes back to its last
    /// valid place (or to the scroll when it never had one).
    /// </summary>
    public void unselectEntity(BattleMapGameEntity entity)
    {
        if (!_isEditing || entity == null || _buildingsManagement.isInScroll(entity))
        {
            return;
        }

        if (_wallConfirmation != null && _wallConfirmation.getCurrentWall() == entity)
        {
            return; // the wall waits for accept or decline
        }

        BattleMap battleMap = SingletonMono<BattleMap>.Instance;
        BuildingManager buildingManager = Singleton<BuildingManager>.Instance;

        if (buildingManager.checkIfCanBuild(entity))
        {
            battleMap.place(entity);
            _buildingsManagement.updateLastValidPosition(entity);
        }
        else if (_buildingsManagement.hasLastValidPosition(entity))
        {
            moveTo(entity, _buildingsManagement.getLastValidPosition(entity));
            battleMap.place(entity);
        }
        else
        {
            _buildingsManagement.moveToScroll(entity);
            moveTo(entity, OUT_OF_MAP);
            entity.gameObject.SetActive(false);
            if (_scroll != null)
            {
                _scroll.addBuilding(entity);
            }
        }

        entity.getController().setCanBuild(true);
        checkIfCanSave();
    }

    //------------------------------------------------------------------------
    /// <summary>
    /// The layout can be saved when nothing waits in the scroll or for a wall's accept and no
    /// entity overlaps another.
    /// </summary>
    public bool checkIfCanSave()
    {
        bool can = _isEditing && _buildingsManagement.getNumInScroll() == 0
                   && (_wallConfirmation == null || _wallConfirmation.getCurrentWall() == null);

        if (can)
        {
            IList<BattleMapGameEntity> entities = _buildingsManagement.getEntities();
            BuildingManager buildingManager = Singleton<BuildingManager>.Instance;
            for (int i = 0; i < entities.Count && can; i++)
            {
                if (entities[i] != null)
                {
                    can = buildingManager.checkIfCanBuild(entities[i]);
                }
            }
        }

        setCanSave(can);
        return can;
    }

    private void setCanSave(bool can)
    {
        if (_canSave != can)
        {
            _canSave = can;
            if (OnCanSaveChanged != null)
            {
                OnCanSaveChanged(can);
            }
        }
    }

    //------------------------------------------------------------------------
    private static bool isWall(BattleMapGameEntity entity)
    {
        TID tid = entity.getCommonModel().getTID();
        return tid == TID.TID_BUILDING_WALL || tid == TID.TID_BUILDING_STONE_WALL;
    }

    private static void moveTo(BattleMapGameEntity entity, Point cell)
    {
        entity.setCell(cell);
        entity.updatePosFromCell(Constants.BATTLE_MAP_GRID_SPACE);
    }

    private static TouchOnBattleMapEntity getTouch()
    {
        TouchController touchController = SingletonMono<TouchController>.Instance;
        return touchController != null ? touchController.getTouchOnBattleMapEntity() : null;
    }

    private void unselectCurrent()
    {
        TouchOnBattleMapEntity touch = getTouch();
        if (touch != null)
        {
            touch.unselectAll();
        }
    }

    void OnDestroy()
    {
        _isEditing = false;
        if (_effectsSwap != null)
        {
            _effectsSwap.dispose();
        }
        OnCanSaveChanged = null;
        OnEditModeChanged = null;
    }
}
