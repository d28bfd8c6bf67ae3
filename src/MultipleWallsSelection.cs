/*
 * Tracks a group of connected walls of one type that are selected, moved and rotated together on
 * the battle map. A selection starts from one wall and grows one ring at a time through each
 * wall's Top, Bottom, Left and Right neighbours via checkWallsAnd. Moving, rotating and releasing
 * update every wall's cell, recheck whether all of them can be built there, and keep the map grid
 * blocked or unblocked to match. _lastCanBuild and _lastCorrectPos carry results between calls,
 * and finishMovementAndRotation commits the layout by sending the new cells or falling back to the
 * last valid ones.
 */
using System;
using System.Collections.Generic;
using Prot2D.Game;
using SimpleJSON;

public class MultipleWallsSelection
{
    /// <summary>
    /// Called once per matching neighbour; alreadyInList tells whether that neighbour is already
    /// selected, and returning false lets checkWallsAnd stop early when asked to.
    /// </summary>
    public delegate bool WallDelegate(Wall wall, bool alreadyInList);

    /// <summary>
    /// Every selected wall; index 0 is the rotation pivot and the source of the shared name label,
    /// and indices line up with _lastCorrectPos.
    /// </summary>
    private List<Wall> _wallsSelected;
    /// <summary>
    /// Created lazily, so it stays null until some selected wall qualifies for an upgrade.
    /// </summary>
    private List<Wall> _wallsSelectedCanBeUpgraded;

    private IList<BattleMapGameEntity> _wallSeletedBattleMapEntities;

    /// <summary>
    /// Cell of each selected wall at the last layout that passed the build check, by the same index
    /// as _wallsSelected; null when no move or rotation is in progress.
    /// </summary>
    private List<Point> _lastCorrectPos;

    /// <summary>
    /// Whether every wall could be built at its current cell at the last check; starts true because
    /// the walls begin at their placed cells.
    /// </summary>
    private bool _lastCanBuild = true;
    /// <summary>
    /// Set by rotateSelection so finishRotation only commits or reverts when a rotation actually
    /// happened.
    /// </summary>
    private bool _rotate;

    /// <summary>
    /// Starts with a single wall in both lists and records whether it can be upgraded; neighbours
    /// join later through expandSelection.
    /// </summary>
    public MultipleWallsSelection(Wall wall)
    {
        _wallsSelected = new List<Wall>();
        _wallSeletedBattleMapEntities = new List<BattleMapGameEntity>();
        _wallsSelected.Add(wall);
        _wallSeletedBattleMapEntities.Add(wall);
        addToCanBeUpgradedIfCan(wall);
    }

    /// <summary>
    /// Walks selected walls from last to first and, for each side neighbour whose building TID
    /// matches that wall's own, calls the delegate with whether the neighbour is already selected.
    /// With stopIfFalse the first false result is returned; otherwise the result is true. The start
    /// index is read once, so walls the delegate appends during the walk are not visited until the
    /// next call.
    /// </summary>
    public bool checkWallsAnd(WallDelegate wallDelegate, bool stopIfFalse = false)
    {
        for (int i = _wallsSelected.Count - 1; i >= 0; i--)
        {
            TID wallTid = _wallsSelected[i].buildingModel.TID;

            // Only neighbours of the same building type count, so a wall beside a different kind
            // of wall does not pull it into the selection.
            if (_wallsSelected[i].Top != null && wallTid == _wallsSelected[i].Top.buildingModel.TID)
            {
                bool success = wallDelegate(_wallsSelected[i].Top, _wallsSelected.Contains(_wallsSelected[i].Top));
                if (!success && stopIfFalse)
                {
                    return success;
                }
            }
            if (_wallsSelected[i].Bottom != null && wallTid == _wallsSelected[i].Bottom.buildingModel.TID)
            {
                bool success = wallDelegate(_wallsSelected[i].Bottom, _wallsSelected.Contains(_wallsSelected[i].Bottom));
                if (!success && stopIfFalse)
                {
                    return success;
                }
            }
            if (_wallsSelected[i].Left != null && wallTid == _wallsSelected[i].Left.buildingModel.TID)
            {
                bool success = wallDelegate(_wallsSelected[i].Left, _wallsSelected.Contains(_wallsSelected[i].Left));
                if (!success && stopIfFalse)
                {
                    return success;
                }
            }
            if (_wallsSelected[i].Right != null && wallTid == _wallsSelected[i].Right.buildingModel.TID)
            {
                bool success = wallDelegate(_wallsSelected[i].Right, _wallsSelected.Contains(_wallsSelected[i].Right));
                if (!success && stopIfFalse)
                {
                    return success;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Returns true only when the delegate failed and stopIfFalse asks to stop; a null wall or any
    /// other outcome gives false.
    /// </summary>
    private bool checkWall(Wall wall, WallDelegate wallDelegate, bool stopIfFalse)
    {
        if (wall == null) return false;
        bool success = wallDelegate(wall, _wallsSelected.Contains(wall));
        if (!success && stopIfFalse)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Looks up the building at a cell and runs the delegate on it if it is a wall; an empty cell
    /// or a non-wall building counts as success.
    /// </summary>
    private bool checkWallsAndHelper(Point cell, WallDelegate wallDelegate)
    {
        Wall wall = SingletonMono<BattleMap>.Instance.getBuildingAtCell(cell) as Wall;
        if (wall != null)
        {
            return wallDelegate(wall, _wallsSelected.Contains(wall));
        }

        return true;
    }

	/// <summary>
	/// The delegate fails on the first same-type neighbour that is not selected, which makes
	/// checkWallsAnd return false, so the negation is true exactly when an unselected matching
	/// neighbour exists.
	/// </summary>
	public bool hasNeighboursUnselected()
	{
		return !checkWallsAnd(this.noContainUnregisterNeighbours, true);
	}
	
	private bool noContainUnregisterNeighbours(Wall wall, bool contain)
	{
		if (!contain)
		{
			return this._wallsSelected.Contains(wall);
		}
		return true;
	}
	

    /// <summary>
    /// Turns the selection a quarter turn around the first wall's cell, then rechecks placement.
    /// Example: with the pivot at (10,10), a wall at (12,10) gives tmp (-2,0) and moves to (10,8).
    /// When the previous layout was valid its cells are unblocked first, so the walls are not
    /// judged against their own footprint.
    /// </summary>
    public void rotateSelection()
    {
        _rotate = true;

        Point p = _wallsSelected[0].getCell();
        Point tmp;

        // Snapshots the current cells on the first rotation so an invalid result can be reverted
        // later.
        if (_lastCorrectPos == null)
        {
            _lastCorrectPos = new List<Point>();
            for (int i = 0; i < _wallsSelected.Count; i++)
            {
                _lastCorrectPos.Add(_wallsSelected[i].getCell());
            }
        }

        if (_lastCanBuild)
        {
            blockGrid(false, true);
            SingletonMono<TouchController>.Instance.getTouchOnBattleMapEntity().setBuildingSelBlockedInMap(false);
        }

        for (int i = 0; i < _wallsSelected.Count; i++)
        {
            tmp = p - _wallsSelected[i].getCell();

            _wallsSelected[i].setCell(p.x - tmp.y, p.y + tmp.x);
            _wallsSelected[i].updatePosFromCell(Constants.BATTLE_MAP_GRID_SPACE);
        }

        // All walls must pass; a single failure marks the whole rotated layout invalid.
        _lastCanBuild = true;
        for (int i = _wallsSelected.Count - 1; i >= 0; i--)
        {
            _lastCanBuild &= Singleton<BuildingManager>.Instance.checkIfCanBuild(_wallsSelected[i]);
        }

        for (int i = _wallsSelected.Count - 1; i >= 0; i--)
        {
            _wallsSelected[i].getController().setCanBuild(_lastCanBuild, 0f);
            // Valid rotated cells are blocked again at once, and in the editor each wall is
            // reported to the listener.
            if (_lastCanBuild)
            {
                SingletonMono<BattleMap>.Instance.map.blockFromCenter(_wallsSelected[i], true);
                if (LevelEditorManager.isInEditMode())
                {
                    SingletonMono<TouchController>.Instance.getTouchOnBattleMapEntity().callListener(_wallsSelected[i]);
                }
            }
        }

        // Only a valid rotation becomes the new fallback layout.
        if (_lastCanBuild)
        {
            SingletonMono<TouchController>.Instance.getTouchOnBattleMapEntity().setBuildingSelBlockedInMap(true);

            for (int i = _wallsSelected.Count - 1; i >= 0; i--)
            {
                _lastCorrectPos[i] = _wallsSelected[i].getCell();

                _wallsSelected[i].getController().setSelected(true, 0f);
                if (LevelEditorManager.isInEditMode())
                {
                    SingletonMono<LevelEditorManager>.Instance.getBuildingsManagement().updateLastValidPosition(_wallsSelected[i]);
                }
            }
        }

        if (LevelEditorManager.isInEditMode())
        {
            SingletonMono<LevelEditorManager>.Instance.checkIfCanSave();
        }
    }

    /// <summary>
    /// Adds one ring of same-type neighbours of the walls selected so far, highlights every
    /// selected wall and snapshots their cells, so repeated calls grow the selection one ring each.
    /// The shared label then shows the count, for example 5X followed by the first wall's name
    /// text.
    /// </summary>
    public void expandSelection()
    {
        // With only the starting wall, the upgrade list is rebuilt from scratch before new walls
        // append to it.
        if (_wallsSelected.Count == 1)
        {
            updateWallsCanBeUpgraded();
        }

        checkWallsAnd(expandSelection);

        _lastCorrectPos = new List<Point>();
        for (int i = 0; i < _wallsSelected.Count; i++)
        {
            _wallsSelected[i].getController().setSelected(true, 0f);
            _lastCorrectPos.Add(_wallsSelected[i].getCell());
        }

        SingletonMono<GUIManager>.Instance.showSharedBuildingMoveArrow(_wallsSelected[0], false);

        BHUDName n = SingletonMono<GUIManager>.Instance.getCurrentSharedName();

        if (n != null)
        {
            n.setText(_wallsSelected.Count + "X " + TextModel.findByNameAndReplaceLbs(_wallsSelected[0].getCommonModel().getNameTID()));
        }
    }

    /// <summary>
    /// Expansion delegate: unselected neighbours join all three lists, and it always returns true
    /// so the walk never stops early.
    /// </summary>
    bool expandSelection(Wall wall, bool contain)
    {
        if (!contain)
        {
            _wallsSelected.Add(wall);
            addToCanBeUpgradedIfCan(wall);
            _wallSeletedBattleMapEntities.Add(wall);
        }
        return true;
    }

    /// <summary>
    /// Adds to the wall and upgrade lists only, leaving the entity list unchanged.
    /// </summary>
    void expandSelectionAddWall(Wall wall)
    {
        _wallsSelected.Add(wall);
        addToCanBeUpgradedIfCan(wall);
    }


    /// <summary>
    /// Clears the highlight on every wall; the lists and recorded positions stay as they are.
    /// </summary>
    public void cancel()
    {
        for (int i = _wallsSelected.Count - 1; i >= 0; i--)
        {
            _wallsSelected[i].getController().setSelected(false, 0f);
        }
    }

    /// <summary>
    /// Blocks or unblocks every selected wall's cells on the map grid, then re-highlights the walls
    /// when the last layout was valid. The spawn protection area is rebuilt only when blocking with
    /// recreateGrid set, outside the level editor and in the village scene.
    /// </summary>
    public void blockGrid(bool block, bool recreateGrid = true)
    {
        Map _map = SingletonMono<BattleMap>.Instance.map;

        for (int i = _wallsSelected.Count - 1; i >= 0; i--)
        {
            if (block)
            {
                _map.blockFromCenter(_wallsSelected[i], true);
            }
            else
            {
                _map.unblockFromCenter(_wallsSelected[i], true);
            }
        }

        if (_lastCanBuild)
        {
            for (int i = _wallsSelected.Count - 1; i >= 0; i--)
            {
                _wallsSelected[i].getController().setSelected(true, 0f);
            }
        }

        if (block && recreateGrid && !LevelEditorManager.isInEditMode() && SingletonMono<SceneManager>.Instance.isVillage())
        {
            SingletonMono<BattleMap>.Instance.recreateSpawnProtectionArea();
        }
    }

    /// <summary>
    /// Shifts every wall by four times toNewCell, so (1,0) moves a wall at (3,5) to (7,5),
    /// refreshes its neighbour links and notifies the listener, then checks the whole group. Every
    /// wall shows the shared result, which is returned without touching _lastCorrectPos.
    /// </summary>
    public bool moveWalls(Point toNewCell)
    {
        Point newCell;

        for (int i = _wallsSelected.Count - 1; i >= 0; i--)
        {
            newCell = _wallsSelected[i].cell + (toNewCell * 4);

            _wallsSelected[i].setCell(newCell);
            _wallsSelected[i].updatePosFromCell(Constants.BATTLE_MAP_GRID_SPACE);
			_wallsSelected[i].updateMyConnections();
            SingletonMono<TouchController>.Instance.getTouchOnBattleMapEntity().callListener(_wallsSelected[i]);
        }

        _lastCanBuild = true;
        for (int i = _wallsSelected.Count - 1; i >= 0; i--)
        {
            _lastCanBuild &= Singleton<BuildingManager>.Instance.checkIfCanBuild(_wallsSelected[i]);
        }

        for (int i = _wallsSelected.Count - 1; i >= 0; i--)
        {
            _wallsSelected[i].getController().setCanBuild(_lastCanBuild, 0f);
        }

        return _lastCanBuild;
    }

    /// <summary>
    /// Rechecks the group where it was dropped; when it fits and a snapshot exists, the current
    /// cells become the new fallback, and in the editor each wall's last valid position is updated
    /// too. Save availability is refreshed in the editor either way.
    /// </summary>
    public bool moveWallsRelease()
    {
        _lastCanBuild = true;

        for (int i = _wallsSelected.Count - 1; i >= 0; i--)
        {
            _lastCanBuild &= Singleton<BuildingManager>.Instance.checkIfCanBuild(_wallsSelected[i]);
        }

        for (int i = _wallsSelected.Count - 1; i >= 0; i--)
        {
            _wallsSelected[i].getController().setCanBuild(_lastCanBuild, 0f);
        }

        if (_lastCanBuild)
        {
            for (int i = _wallsSelected.Count - 1; i >= 0; i--)
            {
                if (_lastCanBuild && _lastCorrectPos != null)
                {
                    _lastCorrectPos[i] = _wallsSelected[i].getCell();
                    if (_lastCanBuild && LevelEditorManager.isInEditMode())
                    {
                        SingletonMono<LevelEditorManager>.Instance.getBuildingsManagement().updateLastValidPosition(_wallsSelected[i]);
                    }
                }
            }
        }
        if (LevelEditorManager.isInEditMode())
        {
            SingletonMono<LevelEditorManager>.Instance.checkIfCanSave();
        }

        return _lastCanBuild;
    }

    /// <summary>
    /// Commits the selection: resets each wall's z, shifts cells by moveToCell unless selectCancel
    /// is set, and rechecks placement. The walls are then blocked on the grid, with the spawn area
    /// rebuilt only for a non-zero offset; finishRotation sends or reverts a pending rotation, and
    /// the snapshot is cleared afterwards.
    /// </summary>
    public bool finishMovementAndRotation(bool selectCancel, Point moveToCell)
    {
        _lastCanBuild = true;

        for (int i = _wallsSelected.Count - 1; i >= 0; i--)
        {
            _wallsSelected[i].transform.setZ(0);

            if (!selectCancel)
            {
                _wallsSelected[i].setCell(_wallsSelected[i].cell + moveToCell);
                _wallsSelected[i].updatePosFromCell(Constants.BATTLE_MAP_GRID_SPACE);
            }

            // Only entities whose TID is a building or a trap take part in the placement check.
            if (TIDExtensions.isBuilding(_wallsSelected[i].getCommonModel().getTID()) || TIDExtensions.isTrap(_wallsSelected[i].getCommonModel().getTID()))
            {
                _lastCanBuild &= Singleton<BuildingManager>.Instance.checkIfCanBuild(_wallsSelected[i]);
            }
        }

        // Every wall gets the buildable indicator here whatever the check returned.
        for (int i = _wallsSelected.Count - 1; i >= 0; i--)
        {
            _wallsSelected[i].getController().setCanBuild(true, 0f);
        }

        blockGrid(true, moveToCell.x != 0 || moveToCell.y != 0);
        SingletonMono<TouchController>.Instance.getTouchOnBattleMapEntity().setBuildingSelBlockedInMap(true);

        finishRotation(_lastCanBuild);

        _lastCorrectPos = null;

        if (LevelEditorManager.isInEditMode())
        {
            SingletonMono<LevelEditorManager>.Instance.checkIfCanSave();
        }

        return _lastCanBuild;
    }



    /// <summary>
    /// Does nothing unless a rotation is pending. A valid result blocks the grid and, outside the
    /// editor, sends a MoveBuilding command listing each wall's id and cell. An invalid result puts
    /// every wall back at its snapshot cell and runs finishMovementAndRotation with a zero offset,
    /// so the restored layout is checked and blocked again.
    /// </summary>
    public void finishRotation(bool canBuild)
    {
        if (!_rotate)
        {
            return;
        }
        _lastCanBuild = canBuild;

        if (_lastCanBuild)
        {
            blockGrid(true, true);

            if (!LevelEditorManager.isInEditMode())
            {
                //sv moveBuildings - mover los edificios
                JSONArray walls = new JSONArray();
                for (int i = getWallsSelected().Count - 1; i >= 0; i--)
                {
                    // Each entry holds keys i, x and y for the wall id and its cell coordinates.
                    JSONNode wallNode = JSONNode.Parse("{}", false);
                    wallNode["i"].AsInt = getWallsSelected()[i].getID();
                    wallNode["x"].AsInt = getWallsSelected()[i].cell.x;
                    wallNode["y"].AsInt = getWallsSelected()[i].cell.y;
                    walls.Add(wallNode);
                }
                Client.sendCmd(CMD.MoveBuilding, this, walls.ToString());
            }
        }
        else
        {
            for (int i = 0; i < _wallsSelected.Count; i++)
            {
                _wallsSelected[i].setCell(_lastCorrectPos[i]);
            }

            finishMovementAndRotation(false, Point.Zero());

        }

        _rotate = false;
    }

    private void addToCanBeUpgradedIfCan(Wall wall)
    {
        if (canBeUpgrade(wall))
        {
            if (_wallsSelectedCanBeUpgraded == null)
            {
                _wallsSelectedCanBeUpgraded = new List<Wall>();
            }
            _wallsSelectedCanBeUpgraded.Add(wall);
        }
    }

    /// <summary>
    /// A wall qualifies when it is below its model's last level and its getTHNextLevel value does
    /// not exceed the main base level from the building manager.
    /// </summary>
    private bool canBeUpgrade(Wall wall)
    {
        return wall.getCommonModel().getLastLevel().getLevel() != wall.getCommonModel().getLevel() &&
               wall.getCommonModel().getTHNextLevel() <= Singleton<BuildingManager>.Instance.getMainBaseLevel();
    }

    /// <summary>
    /// Replaces the upgrade list with a fresh one built from every selected wall, so it is non-null
    /// afterwards even when empty.
    /// </summary>
    public void updateWallsCanBeUpgraded()
    {
        _wallsSelectedCanBeUpgraded = new List<Wall>();
        for (int i = _wallsSelected.Count - 1; i >= 0; i--)
        {
            addToCanBeUpgradedIfCan(_wallsSelected[i]);
        }
    }


    /// <summary>
    /// Relies on a non-empty selection, which the constructor sets up.
    /// </summary>
    public Wall getFirtsWall()
    {
        return _wallsSelected[0];
    }

    /// <summary>
    /// Returns the live list, so changes made by callers alter the selection.
    /// </summary>
    public List<Wall> getWallsSelected()
    {
        return _wallsSelected;
    }

    public List<Wall> getWallsSelectedCanBeUpgraded()
    {
        return _wallsSelectedCanBeUpgraded;
    }

    public IList<BattleMapGameEntity> getWallsSelectedGameEntities()
    {
        return _wallSeletedBattleMapEntities;
    }

    public bool containWall(Wall wall)
    {
        return _wallsSelected.Contains(wall);
    }

    /// <summary>
    /// Reports the outcome of the most recent placement check rather than running a new one.
    /// </summary>
    public bool areWallsInCorrectPosition()
    {
        return _lastCanBuild;
    }
}
