/*
 * Lets the player pick entities on the battle map by tapping them and drag the selected building,
 * trap or group of walls to a new grid cell. A touch goes through began, moved and released in
 * order: began hit-tests the touch and arms a drag only when the finger lands on the entity that
 * is already selected, moved shifts it cell by cell and frees its old cells, and released either
 * confirms the new spot or, for a plain tap, changes the selection. The hit candidate, the
 * selection, the drag reference cell and the blocked-on-map flag are shared across these calls.
 * Selection changes all go through setBattleMapEntitySelection, which also snaps a deselected
 * entity back to its last valid cell.
 */
using UnityEngine;
using System.Collections.Generic;
using Prot2D.Game;
using SimpleJSON;

/// <summary>
/// Its handler results say whether the touch was handled, which stops listeners behind it from
/// receiving it.
/// </summary>
public class TouchOnBattleMapEntity : TouchDelegate
{
	/// <summary>
	/// Raised by setGridPosition each time the selected entity's cell is set, during a drag and
	/// when it snaps back.
	/// </summary>
	public delegate void BattleMapEntityChangedCell(BattleMapGameEntity entity);
	public event BattleMapEntityChangedCell OnBattleMapEntityChangedCell;

	/// <summary>
	/// Raised by blockGrid with true when the entity's cells are blocked again and with false when
	/// they are freed for a drag.
	/// </summary>
	public delegate void BattleMapEntityPlaced(BattleMapGameEntity entity,bool placed);
	public event BattleMapEntityPlaced OnBattleMapEntityPlaced;

	
    private BattleMap _prototypeGame;
    private bool _moveBuilding;

    /// <summary>
    /// The entity currently selected; a drag always moves this one, never the hit candidate.
    /// </summary>
    public BattleMapGameEntity _battleMapEntitySelected;
    /// <summary>
    /// The candidate found under the finger on touch began, later promoted to the selection on a
    /// tap release.
    /// </summary>
    private BattleMapGameEntity _battleMapEntity;

    private Vector2 _worldPosClick;
    private Vector2 _pivotOffset;

    /// <summary>
    /// Cell the selection last stood on legally; deselecting snaps the entity back to it.
    /// </summary>
    private Point _lastPostitionValid;

    private BuildingManager _buildingManager;

    /// <summary>
    /// Grid cell of the finger at the last processed step, so each move yields only the offset
    /// since then.
    /// </summary>
    private Point _gridMovingReference;
    private bool _canBuild;
    private Point _auxPoint;

    private Map _map;

    /// <summary>
    /// True while the selected entity's cells count as occupied on the map; it is cleared once per
    /// drag when they are freed.
    /// </summary>
    private bool _buildingSelBlockedInMap;

    private bool _scoutOrAttack;
    private bool _alreadyMoving = false;
    /// <summary>
    /// HUD elements hidden by movingEntity that must be shown again when the drag ends.
    /// </summary>
    private List<BHUD> _elementsToShow;

    private MultipleWallsSelection _wallsSelector = null;
    
    /// <summary>
    /// True between freeing the selection's cells and blocking them again; read through isPlacing.
    /// </summary>
    private bool placing = false;

    public override void init() {
        base.init();

        // In scout or attack scenes onTouchMoved returns at once, so entities can still be
        // selected but never dragged.
        _scoutOrAttack = SingletonMono<SceneManager>.Instance.isScout() || SingletonMono<SceneManager>.Instance.isAttack();

        _prototypeGame = SingletonMono<BattleMap>.Instance;
        _buildingManager = Singleton<BuildingManager>.Instance;
        _map = _prototypeGame.map;
        _buildingSelBlockedInMap = true;
        // Created only once, so running init again does not drop elements that are still hidden.
        if (_elementsToShow == null) _elementsToShow = new List<BHUD>();


        // Removing the handler before adding it keeps one subscription even when init runs several
        // times.
        SingletonMono<SceneManager>.Instance.OnBattleMapStartClosing -= onBattleMapChange;
        SingletonMono<SceneManager>.Instance.OnBattleMapStartClosing += onBattleMapChange;
    }

    /// <summary>
    /// Clears the selection through setEntitySelect(null), which deselects the current entity and
    /// then stops because the selection is null.
    /// </summary>
    private void onBattleMapChange(GameScene newScene)
    {
        setEntitySelect(null);
    }

    public override bool onTouchBegan(TouchData[] touch, TouchController.TouchState state, int numberTouches) {
        // Reset first so no drag is armed unless this touch lands on the selected entity again.
        setMoveBuilding(false);

        if (numberTouches > 1) return false;

		// Must be set before any hit test, since both checkClickInBattleMapEntity overloads and
		// checkingEntities measure against this point.
		_worldPosClick = Camera.main.ScreenToWorldPoint(touch[0].position);

        if (state == TouchController.TouchState.CREATING_BUILDING)
        {
            // The entity overload only runs the ellipse test and does not set the candidate, so
            // the building being created is assigned to it on the next lines.
            if (checkClickInBattleMapEntity(Singleton<BuildingManager>.Instance.getCurrentBuilding()))
            {
                _battleMapEntity = Singleton<BuildingManager>.Instance.getCurrentBuilding();

                _battleMapEntitySelected = _battleMapEntity;

                setMoveBuilding(true);
                _gridMovingReference = GridExtensions.worldSpaceToGridSpace(_worldPosClick, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
            }

        }
        else
        {
            if (checkClickInBattleMapEntity(touch[0]))
            {
                if (_battleMapEntitySelected != null)
                {
                    if(_wallsSelector != null)
                    {
                        // With a wall group selected, the drag starts if the touch is near any
                        // wall of the group, not only the one that was first tapped.
                        if(checkingEntities(_wallsSelector.getWallsSelectedGameEntities()))
                        {
                            setMoveBuilding(true);
                            _gridMovingReference = GridExtensions.worldSpaceToGridSpace(_worldPosClick, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
                        }
                    }
                    else if (_battleMapEntitySelected == _battleMapEntity)
                    {
                        if (TIDExtensions.isBuilding(_battleMapEntitySelected.getCommonModel().getTID()) || TIDExtensions.isTrap(_battleMapEntitySelected.getCommonModel().getTID()))
                        {
                            setMoveBuilding(true);
                            _gridMovingReference = GridExtensions.worldSpaceToGridSpace(_worldPosClick, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
                        }
                    }
                }
            }
            else if (_battleMapEntity != null)
            {
                _battleMapEntity = null;
            }
        }
        // Always false, so other listeners also see the touch start even when a drag is armed.
        return false;
    }

    public override bool onTouchMoved(TouchData[] touch, TouchController.TouchState state, int numberTouches)
    {
        if(_scoutOrAttack) return false;

        if (numberTouches > 1)
        {
            // While dragging, a second finger is swallowed so other listeners do not act on the
            // gesture.
            return _moveBuilding;
        }
        
        if (_moveBuilding)
        {
            _auxPoint = GridExtensions.worldSpaceToGridSpace(Camera.main.ScreenToWorldPoint(touch[0].position), Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
            Point offset = _auxPoint - _gridMovingReference;
            
            // Nothing happens until the finger crosses into another grid cell, so small jitter
            // inside one cell neither plays the sound nor moves the entity.
            if (offset.x != 0 || offset.y != 0)
            {
                Locator.getEffectSys().playEffect("Moving");

                movingEntity(_battleMapEntitySelected,true);

                // The cells are freed on the first real move only; an entity still being
                // pre-created has no cells blocked yet unless it is upgrading.
                if(!_battleMapEntitySelected.getController().isPreCreating() || _battleMapEntitySelected.getController().isUpgrading())
                {
                    if (_buildingSelBlockedInMap)
                    {
                        _buildingSelBlockedInMap = false;
                        blockGrid(false);
                    }

                }
                SingletonMono<TouchController>.Instance.setState(TouchController.TouchState.MOVING_BUILDING, true);

                // Moving the reference to the current cell makes the next offset relative to this
                // step; for example, a finger going from (3,3) to (4,3) and then (5,3) gives (1,0)
                // twice.
                _gridMovingReference = _auxPoint;

                if (_wallsSelector != null)
                {
                    _canBuild = _wallsSelector.moveWalls(offset);
                }
                else
                {
                    // The offset is found in the coarser grid space and multiplied by four before
                    // it is added to the entity's own cell; an offset of (1,0) moves it by (4,0).
                    setGridPosition(_battleMapEntitySelected.cell + offset * 4);

                    // The entity is moved even to an illegal cell; the can-build flag only lets
                    // the controller mark it as illegal while the drag goes on.
                    _canBuild = _buildingManager.checkIfCanBuild(_battleMapEntitySelected);

                    _battleMapEntitySelected.getController().setCanBuild(_canBuild);
                }

                if (SingletonMono<GUIManager>.Instance != null) SingletonMono<GUIManager>.Instance.hideButtons(true);
            }
        }

        // True while dragging, so the move is consumed here and later listeners do not receive it.
        return _moveBuilding;
    }

    public override bool onTouchReleased(TouchData[] touch, TouchController.TouchState state, int numberTouches)
    {
        setMoveBuilding(false);
        bool movingProhibited = false;

        //If there're more than 1 finger difference, do nothing, later the onTouchRelease will be called with just 1 finger
        if (numberTouches > 1)
        {
            // _moveBuilding was already cleared above, so this returns false and other listeners
            // keep the touch.
            return _moveBuilding;
        }
        if (state == TouchController.TouchState.MOVING_BUILDING)
        {
            // Leaves MOVING_BUILDING and restores the state that was active before the drag began.
            SingletonMono<TouchController>.Instance.returnToLastState();

            if(_wallsSelector != null){
                 // Validity is checked again on release because the last move may not have changed
                 // cell since the previous check.
                 _canBuild = _wallsSelector.moveWallsRelease();

            }else if (_battleMapEntitySelected != null)
            {
                _canBuild = _buildingManager.checkIfCanBuild(_battleMapEntitySelected);

                _battleMapEntitySelected.getController().setCanBuild(_canBuild);
            }

            if (_canBuild)
            {
                if (_battleMapEntitySelected != null)
                {
                    Locator.getEffectSys().playEffect(_battleMapEntitySelected.getCommonEffectModel().getPlacingEffect());

                    _lastPostitionValid = _battleMapEntitySelected.getCell();

                    // Cells are blocked again only when the drag freed them, and never while a new
                    // building is being created, since that placement is finished elsewhere.
                    if (!_buildingSelBlockedInMap && SingletonMono<TouchController>.Instance.getState() != TouchController.TouchState.CREATING_BUILDING)
                    {
                        blockGrid(true);
                        _buildingSelBlockedInMap = true;

                        _battleMapEntitySelected.getController().getListeners().executeBuildingLeftInARightPositionListeners();
                    }

                    // The move is reported only for entities that already exist and outside the
                    // level editor; an entity still being pre-created has nothing to move yet.
                    if (!_battleMapEntitySelected.getController().isPreCreating() && !LevelEditorManager.isInEditMode())
                    {
                        CMD cmd = (TIDExtensions.isBuilding(_battleMapEntitySelected.getCommonModel().getTID()) ? CMD.CMD_NEW_BUILDING : CMD.CMD_NEW_TRAP);
                        JSONArray positions = new JSONArray();
                        if(_wallsSelector != null){
                            int count = _wallsSelector.getWallsSelected().Count;
                            // Each moved wall becomes one object with keys i, x and y; walls are
                            // added from last selected to first, and a single entity gives a
                            // one-item array.
                            for(int i=count-1;i>=0; i--){
                                JSONNode node = JSONNode.Parse("{}");
                                node["i"].AsInt = _wallsSelector.getWallsSelected()[i].getID();
                                node["x"].AsInt = _wallsSelector.getWallsSelected()[i].cell.x;
                                node["y"].AsInt = _wallsSelector.getWallsSelected()[i].cell.y;
                                positions.Add(node);
                            }
                        }else{
                            JSONNode node = JSONNode.Parse("{}");
                            node["i"].AsInt = _battleMapEntitySelected.getID();
                            node["x"].AsInt = _battleMapEntitySelected.cell.x;
                            node["y"].AsInt = _battleMapEntitySelected.cell.y;
                            positions.Add(node);

                        }
                        Client.sendCmd(cmd, _battleMapEntitySelected, positions.ToString());
                    }

                    if (SingletonMono<GUIManager>.Instance != null)
                    {
                        if(!_battleMapEntitySelected.getController().isPreCreating()){
                            SingletonMono<GUIManager>.Instance.showButtons(_battleMapEntitySelected, true);
                        }
                    }
                }
                movingEntity(_battleMapEntitySelected,false);
            }
            else
            {
                // Returned as true, so an illegal drop counts as handled and stops other
                // listeners; the entity stays where it was dropped until it is deselected and
                // snaps back.
                movingProhibited = true;
                Locator.getEffectSys().playEffect("Illegal Position");
            }

        }
        else if (state == TouchController.TouchState.CREATING_BUILDING)
        {
        }
        else if (state == TouchController.TouchState.MOVING_CAMERA || state == TouchController.TouchState.ZOOMING)
        {
            // A pan or zoom that started on an entity drops the candidate, so lifting the finger
            // afterwards does not select it.
            _battleMapEntity = null;
        }
        else
        {
            // From here the release is a tap, so any HUDs still hidden by a drag are shown again
            // before the selection changes.
            if (_battleMapEntitySelected != null)
            {
                if (TIDExtensions.isBuilding(_battleMapEntitySelected.getCommonModel().getTID()) || TIDExtensions.isTrap(_battleMapEntitySelected.getCommonModel().getTID()))
                {
                    movingEntity(_battleMapEntitySelected,false);
                }
            }

            if (_battleMapEntity != null)
            {
                if (_battleMapEntitySelected != null){

                    if (_battleMapEntitySelected == _battleMapEntity)
                    {
                        // Checks the controller's current state rather than the state passed in;
                        // tapping the selected entity again deselects it only when no building is
                        // being created or moved.
                        if (SingletonMono<TouchController>.Instance.getState() != TouchController.TouchState.CREATING_BUILDING
                            && SingletonMono<TouchController>.Instance.getState() != TouchController.TouchState.MOVING_BUILDING)
                        {
                            setBattleMapEntitySelection(false);
                            _battleMapEntity = null;
                        }

                    }
                    else
                    {
                        // Switching to another entity deselects the old one first, which snaps it
                        // back to its last valid cell, and then selects the candidate and rebuilds
                        // the wall group.
                        setBattleMapEntitySelection(false);
                        _battleMapEntitySelected = _battleMapEntity;
                        _battleMapEntity = null;
                        checkWallSelector();
                        setBattleMapEntitySelection(true);
                        if(_battleMapEntitySelected != null)
                        {
                            Locator.getEffectSys().playEffect(_battleMapEntitySelected.getCommonEffectModel().getPickUpEffect());
                        }
                    }
                }
                else
                {
                    _battleMapEntitySelected = _battleMapEntity;
                    _battleMapEntity = null;
                    checkWallSelector();
                    // The pick-up sound plays only when the controller accepted the selection;
                    // scout scenes play their own effect instead.
                    if (setBattleMapEntitySelection(true)){
                        if(!SingletonMono<SceneManager>.Instance.isScout()){
                            Locator.getEffectSys().playEffect(_battleMapEntitySelected.getCommonEffectModel().getPickUpEffect());

                        }else{
                            Locator.getEffectSys().playEffect("Scout Pick Up");

                        }

                    }
                }
            }
            else if (_battleMapEntitySelected != null)
            {
                // A tap on empty ground clears the current selection.
                setBattleMapEntitySelection(false);
            }
        }
        // True only after a drop on an illegal cell; every other release returns false.
        return movingProhibited;
    }

    public void checkWallSelector()
    {
        if (_battleMapEntitySelected != null)
        {
            // An existing wall group is kept while its first wall is still the selection; any
            // other selection either starts a new group for a wall type or cancels the old group.
            if (_wallsSelector == null || _wallsSelector.getFirtsWall() != _battleMapEntitySelected)
            {
                if (_battleMapEntitySelected.getCommonModel().getTID() == TID.TID_BUILDING_WALL || _battleMapEntitySelected.getCommonModel().getTID() == TID.TID_BUILDING_STONE_WALL)
                {
                    _wallsSelector = new MultipleWallsSelection(_battleMapEntitySelected as Wall);
                }
                else
                {
                    if (_wallsSelector != null) _wallsSelector.cancel();
                    _wallsSelector = null;
                }
            }
        }
        else
        {
            if (_wallsSelector != null) _wallsSelector.cancel();
            _wallsSelector = null;
        }
    }

    public bool checkClickInBattleMapEntity(TouchData touch)
    {
		Ray ray = Camera.main.ScreenPointToRay(touch.position);
        // Physics colliders on the Building layer, up to a distance of 20 along the camera ray,
        // are tested first; a collider hit wins at once without the proximity search.
        RaycastHit2D hit = Physics2D.Raycast(ray.origin, ray.direction,20, 1 << LayerMask.NameToLayer("Building"));

        if (hit.collider != null)
        {
            _battleMapEntity = hit.transform.GetComponentInParent<Building>();
            return true;
        }

        IList<BattleMapGameEntity> bmEntities = BattleMapGameEntity.getAllEntities();
        return checkingEntities(bmEntities);     
            
    }

    /// <summary>
    /// Scans all listed entities and keeps the one hit by the ellipse test whose blocking center
    /// lies closest to the click, then stores it as the candidate.
    /// </summary>
    private bool checkingEntities(IList<BattleMapGameEntity> bmEntities)
    {
        float minValue = float.MaxValue;
        BattleMapGameEntity foundEntity = null;

		for (int i=0;i<bmEntities.Count;i++)
        {
            BattleMapGameEntity entity = bmEntities[i];
            
            bool isVillage = SingletonMono<SceneManager>.Instance.isVillage();
            // Environment entities count only in village scenes and only when their model marks
            // them as interactable.
            bool isNotInteractableEnv = TIDExtensions.isEnvirorment(entity.getCommonModel().getTID()) && (!isVillage || !((EnvironmentEntity)entity).envModel.Interactuable);

            bool isScout = SingletonMono<SceneManager>.Instance.isScout();
            bool disabledTrap = TIDExtensions.isTrap(entity.getCommonModel().getTID()) && isScout && entity.isDisabled();
            
            // Disabled entities can never be picked, whatever their type.
            if (isNotInteractableEnv || disabledTrap || entity.isDisabled())
            {
                continue;
            }

            if (checkClickInBattleMapEntity(entity))
            {
                var pos = entity.getBlockingCenter();
                
                if (foundEntity != null)
                {
                    
                    // A later hit on the selected entity replaces the candidate with no distance
                    // test and without changing the smallest distance, so only a hit closer than
                    // that distance can take over after it.
                    if (entity == _battleMapEntitySelected)
                    {
                        foundEntity = _battleMapEntitySelected;
                    }
                    else
                    {
                        float distanceSq = (_worldPosClick - pos).sqrMagnitude;
                        if (distanceSq < minValue)
                        {
                            minValue = distanceSq;
                            foundEntity = entity;
                        }
                    }
                }
                else
                {
                    minValue = (_worldPosClick - pos).sqrMagnitude;
                    foundEntity = entity;
                }
            }
        }

        if (foundEntity != null)
        {
            _battleMapEntity = foundEntity;
            return true;
        }

        // Here foundEntity is null, so this returns false.
        return foundEntity != null;
    }

    /// <summary>
    /// Tests whether the click falls inside an ellipse around the entity's blocking center in map
    /// grid space, scaled to its size.
    /// </summary>
    private bool checkClickInBattleMapEntity(BattleMapGameEntity entity)
    {
        var pos = entity.getBlockingCenter();
        Point posMap = GridExtensions.worldSpaceToGridSpace(pos, Constants.BATTLE_MAP_GRID_SPACE);
        Point posTouchGrid = GridExtensions.worldSpaceToGridSpace(_worldPosClick, Constants.BATTLE_MAP_GRID_SPACE);

        float factorToReduceTouch;
        float factor = 1.0f;
        // Walls and traps get a larger radius (1.75) so small targets are easier to tap;
        // environment entities 20 or more cells wide get a smaller one (0.75).
        if(entity.getCommonModel().getTID() == TID.TID_BUILDING_WALL || entity.getCommonModel().getTID() == TID.TID_BUILDING_STONE_WALL || TIDExtensions.isTrap(entity.getCommonModel().getTID())){
            factor = 1.75f;
        }else if(TIDExtensions.isEnvirorment(entity.getCommonModel().getTID())){
            if(entity.getWidth() >= 20){
                factor = 0.75f;
            }
        }

        // For example, a 4 by 4 building gives 4*0.6*0.5 + 4*0.5 = 3.2, which becomes 3 after the
        // int cast below; a 2 by 2 wall gives (0.6 + 1) * 1.75 = 2.8, which becomes 2.
        factorToReduceTouch = ((entity.getWidth() * 0.6f * 0.5f + entity.getHeight() * 0.5f)) * factor;

        return (TileUtils.insideRangeEllipse(posMap, 0, 0, posTouchGrid, 0, 0, (int)(factorToReduceTouch), Comparation.lessOrEqual));
    }

    public void unselectAll()
    {
        if (_battleMapEntitySelected != null)
        {
            setBattleMapEntitySelection(false);
        }
    }

    public void onEntityTick()
    {
        // Marks the selection's cells as blocked and rebuilds the spawn protection area.
        _buildingSelBlockedInMap = true;
        SingletonMono<BattleMap>.Instance.recreateSpawnProtectionArea();
    }

    /// <summary>
    /// A wall group blocks or frees all of its walls; otherwise the selection must not be null, as
    /// it is used without a check.
    /// </summary>
    public void blockGrid(bool block)
	{
        if (_wallsSelector != null)
        {
			_wallsSelector.blockGrid(block);
        }
        else 
        {
			if (block) 
			{
				// The worker manager is told that the entity moved before its cells are marked as
				// taken again.
				_battleMapEntitySelected.getPlayer().getWorkerManager().entityMoved(_battleMapEntitySelected);

				_map.blockFromCenter(_battleMapEntitySelected,true);
                placing = false;
                if (OnBattleMapEntityPlaced != null) OnBattleMapEntityPlaced(_battleMapEntitySelected, true);
                
                
                // The spawn protection area is rebuilt only outside the level editor once the
                // cells are blocked.
                if (!LevelEditorManager.isInEditMode()) SingletonMono<BattleMap>.Instance.recreateSpawnProtectionArea();
			}
			else 
			{
				_map.unblockFromCenter(_battleMapEntitySelected,true);
                placing = true;
                if (OnBattleMapEntityPlaced != null) OnBattleMapEntityPlaced(_battleMapEntitySelected, false);
			}
		}
    }

    public void setGridPosition(Point gridPosition)
    {
        _battleMapEntitySelected.setCell(gridPosition);
        _battleMapEntitySelected.updatePosFromCell(Constants.BATTLE_MAP_GRID_SPACE);
        // The changed-cell event is raised on every call, including the snap back done on
        // deselection.
        callListener(_battleMapEntitySelected);
    }

    public void callListener(BattleMapGameEntity entity)
    {
        if (OnBattleMapEntityChangedCell != null)
        {
            OnBattleMapEntityChangedCell(entity);
        }
    }

    /// <summary>
    /// Returns true only when the entity was selected; a refused selection or a deselection returns
    /// false, and a null selection returns false and does nothing.
    /// </summary>
    public bool setBattleMapEntitySelection(bool select)
    {
        bool wrongPos = false;

        if (_battleMapEntitySelected == null) return false;

        if (!select && SingletonMono<GUIManager>.Instance != null) {
          SingletonMono<GUIManager>.Instance.showSharedNameText(_battleMapEntitySelected, false);
          SingletonMono<GUIManager>.Instance.showSharedLevelText(_battleMapEntitySelected, false);
        }
  
        // If the controller refuses the selection, it is forced off and the deselect branch runs
        // with wrongPos set, which skips restoring and re-blocking the old position.
        if (!_battleMapEntitySelected.getController().setSelected(select))
        {
            _battleMapEntitySelected.getController().setSelected(false);
            select = false;
            wrongPos = true;
        }

        if (select)
        {
            // The cell at selection time becomes the fallback position for any drag that follows.
            _lastPostitionValid = _battleMapEntitySelected.getCell();

            if(SingletonMono<SceneManager>.Instance.isVillage() || SingletonMono<SceneManager>.Instance.isScout()){

                if(SingletonMono<GUIManager>.Instance != null){
                    SingletonMono<GUIManager>.Instance.setEntity(_battleMapEntitySelected);
                    SingletonMono<GUIManager>.Instance.setModel(_battleMapEntitySelected.getCommonModel());
                    SingletonMono<GUIManager>.Instance.showSharedNameText(_battleMapEntitySelected, true);
                    if (TIDExtensions.isBuilding(_battleMapEntitySelected.getCommonModel().getTID()) || TIDExtensions.isTrap(_battleMapEntitySelected.getCommonModel().getTID())) {
                        SingletonMono<GUIManager>.Instance.showSharedLevelText(_battleMapEntitySelected, true);

                        if(SingletonMono<SceneManager>.Instance.isVillage()){
                            SingletonMono<GUIManager>.Instance.showSharedBuildingMoveArrow(_battleMapEntitySelected,true);
                            
                        }
                    }
                }
            }

            if (!_battleMapEntitySelected.getController().isPreCreating() && SingletonMono<GUIManager>.Instance != null)
            {
                SingletonMono<GUIManager>.Instance.showButtons(_battleMapEntitySelected, true);
            }

            return true;
        }
        else
        {
            if(LevelEditorManager.isInEditMode()){
                SingletonMono<LevelEditorManager>.Instance.unselectEntity(_battleMapEntitySelected);
            }else if(_wallsSelector != null){
                // The wall group gets the offset from its current cell back to the last valid one,
                // so it can restore the whole group.
                _canBuild = _wallsSelector.finishMovementAndRotation(wrongPos,_lastPostitionValid - _battleMapEntitySelected.getCell());
            }else{

                _battleMapEntitySelected.transform.setZ(0.0f);
                if (!wrongPos)
                {
                    // Deselecting always snaps the entity back to its last valid cell; after a
                    // legal drop this is the drop cell, since the release stored it there.
                    setGridPosition(_lastPostitionValid);

                    if (!_buildingSelBlockedInMap)
                    {
                        blockGrid(true);
                        _buildingSelBlockedInMap = true;
                    }
                }

                if (TIDExtensions.isBuilding(_battleMapEntitySelected.getCommonModel().getTID()) || TIDExtensions.isTrap(_battleMapEntitySelected.getCommonModel().getTID()))
                {
                    _canBuild = _buildingManager.checkIfCanBuild(_battleMapEntitySelected);

                    _battleMapEntitySelected.getController().setCanBuild(_canBuild);
                }
            }

            if (SingletonMono<GUIManager>.Instance != null){
                SingletonMono<GUIManager>.Instance.hideButtons(true);
                SingletonMono<GUIManager>.Instance.showSharedBuildingMoveArrow(_battleMapEntitySelected,false);
            }
            // The selection is cleared before checkWallSelector, so that call cancels and drops
            // any wall group.
            _battleMapEntitySelected = null;
            checkWallSelector();
        }
        return false;
    }

    /// <summary>
    /// Deselects the old entity first, which snaps it back and hides its GUI, then selects the
    /// given one; passing null only clears the selection.
    /// </summary>
    public void setEntitySelect(BattleMapGameEntity entity)
	{
        if (_battleMapEntitySelected != null)
        {
            setBattleMapEntitySelection(false);
        }
		_battleMapEntitySelected = entity;
		setBattleMapEntitySelection(true);
	}

    public BattleMapGameEntity getBuildingSelect() { return _battleMapEntitySelected; }

    public void movingEntity(BattleMapGameEntity entitySel,bool moving){
        if(moving){
            // The guard lets repeated calls during one drag run the hide pass only once; a second
            // pass would miss HUDs that are already hidden and lose them.
            if(!_alreadyMoving){
                _alreadyMoving = true;
                _elementsToShow.Clear();
                //village
                foreach(Building building in Singleton<DataPersistent>.Instance.getDefender().getEntitties().getBuildings()){
                    if(entitySel.getID() == building.getID()){
                        continue;
                    }
                    BHUD[] huds = building.GetComponentsInChildren<BHUD>();
                    foreach(BHUD hud in huds){
                        if(hud.isVisible()){
                            string name = hud.name.ToLower();
                            // HUDs whose lowercased names contain "rodu" or "stora" are left
                            // visible unless the name also contains "tra" or "storagefu"; all
                            // other visible HUDs are hidden.
                            if(name.Contains("rodu") || name.Contains("stora")){
                                if(!name.Contains("tra") && !name.Contains("storagefu")){
                                    continue;
                                }
                            }
                            _elementsToShow.Add(hud);
                            hud.hide();
                        }
                    }
                }


                //gui Manager
                if(SingletonMono<GUIManager>.Instance != null){
                    foreach(var upgb in SingletonMono<GUIManager>.Instance.getAllSharedUpgradeBar()){
                        if(upgb.isVisible()){
                            _elementsToShow.Add(upgb);
                            upgb.hide();
                        }
                    }
                }
            }
        }else{
            foreach(BHUD hud in _elementsToShow){
                // The null check skips HUD objects that Unity has destroyed since they were
                // hidden.
                if(hud != null) hud.show();
            }
            _elementsToShow.Clear();
            _alreadyMoving = false;
        }
    }

    public MultipleWallsSelection getWallsSelection(){
        return _wallsSelector;
    }

    public void setBuildingSelBlockedInMap(bool blocked){
        _buildingSelBlockedInMap = blocked;
    }

    public void setMoveBuilding(bool moveBuilding) { _moveBuilding = moveBuilding; }
    public void setGridMovingReference(Point gridMovingReference) { _gridMovingReference = gridMovingReference; }
    public bool isMovingBuilding() { return _moveBuilding; }
    public Point getLasPositionValid() { return _lastPostitionValid; }
    public bool isPlacing() { return placing; }
}
