/*
 * Links each wall piece to the wall pieces exactly four cells away on its left, right, top and
 * bottom, and shows a connector graphic toward each linked side. updateMyConnections rebuilds this
 * piece's links from the owner's building list. It then asks every piece it lost or gained to
 * rebuild its own, so both ends of a link agree. The walk ends because a neighbour that recomputes
 * finds this piece already matching and changes nothing more. setGraphics must run before any
 * connection update, because the connector toggles and the spell tint both use the stored graphic.
 */
using UnityEngine;
using System.Collections.Generic;
using Daldevo.CompactVersion;

public class Wall : Building {
    // Composition var
    private BuildingWallGraphic _graphics;

    // Fields
    public WallLogic wallLogic;
    /// <summary>
    /// Neighbouring walls filled in by stablishConnections; null means there is no wall on that
    /// side.
    /// </summary>
    public Wall left;
    public Wall bottom;
    public Wall right;
    public Wall top;

    //Properties
    public Wall Left {
        get { return left; }
    }
    public Wall Bottom {
        get { return bottom; }
    }

    public Wall Right {
        get { return right; }
    }
    public Wall Top {
        get { return top; }
    }

    #region initialize
    public override bool init(BattleMap world, BuildingModel buildingInfo, Player p, Point cell, int id,
        bool readyForBattle) {
        // Ancestor
        base.init(world, buildingInfo, p, cell, id, readyForBattle);

        // ------ private members
        isWall = true;

        return true;
    }
    #endregion

    #region methods

    public BuildingWallGraphic getGraphics() {
        return _graphics;
    }

    public void setGraphics(BuildingWallGraphic buildGraphic) {
        this._graphics = buildGraphic;
    }

    /// <summary>
    /// The old links are saved first so the method can tell which neighbours changed. A piece that
    /// moved away or was removed is refreshed through the old link, and a newly adjacent piece
    /// through the new one. Unchanged neighbours are skipped, which keeps the mutual calls from
    /// looping.
    /// </summary>
    public void updateMyConnections() {
        Wall oldLeft = left;
        Wall oldRight = right;
        Wall oldTop = top;
        Wall oldBottom = bottom;

        stablishConnections();

        if ((oldLeft != null) && (oldLeft != left))
            oldLeft.updateMyConnections();
        if ((oldRight != null) && (oldRight != right))
            oldRight.updateMyConnections();
        if ((oldTop != null) && (oldTop != top))
            oldTop.updateMyConnections();
        if ((oldBottom != null) && (oldBottom != bottom))
            oldBottom.updateMyConnections();

        if ((left != null) && (oldLeft != left))
            left.updateMyConnections();
        if ((right != null) && (oldRight != right))
            right.updateMyConnections();
        if ((top != null) && (oldTop != top))
            top.updateMyConnections();
        if ((bottom != null) && (oldBottom != bottom))
            bottom.updateMyConnections();
    }

    void stablishConnections() {
        // All links are cleared first, so a side where no wall is found stays null and notify
        // hides its connector.
        bottom = right = left = top = null;
        List<Building> neighbors = player.getEntitties().getBuildings();
        for (int i = 0; i < neighbors.Count; i++) {
            // Only wall and stone-wall buildings are cast and tested. The scan stops early once
            // all four sides are filled. A piece never links to itself, because its own offset is
            // (0,0).
            if ((neighbors[i].buildingModel.TID == TID.TID_BUILDING_WALL || neighbors[i].buildingModel.TID == TID.TID_BUILDING_STONE_WALL) && checkConnections((Wall)neighbors[i])
            && left != null && right != null && bottom != null && top != null)
                break;
        }

        notify();
    }

    void notify() {
        _graphics.showTopWallConnector(top != null);
        _graphics.showLeftWallConnector(left != null);
        _graphics.showRightWallConnector(right != null);
        _graphics.showBottomWallConnector(bottom != null);
    }

    bool checkConnections(Wall wall) {
        // Example: this piece at (8,8) and another at (4,8) give (-4,0), so the other becomes
        // left. One at (8,12) gives (0,4) and becomes top. Any other offset, including a diagonal,
        // links nothing.
        Point distance = wall.cell - this.cell;
        if (distance.x == -4 && distance.y == 0) {
            left = wall;
            return true;
        }
        if (distance.x == 4 && distance.y == 0) {
            right = wall;
            return true;
        }
        if (distance.y == -4 && distance.x == 0) {
            bottom = wall;
            return true;
        }
        if (distance.y == 4 && distance.x == 0) {
            top = wall;
            return true;
        }
        return false;
    }

    public override void HandleOnGlobalAttackStateChanged(GlobalAttackState item, WLEventType eventType) {
        base.HandleOnGlobalAttackStateChanged(item, eventType);
        switch (eventType) {
            case WLEventType.BeginDrag:
                break;
            case WLEventType.EndDrag:
            case WLEventType.CancelDrag:
                break;
        }
    }
    #endregion

    protected override void ImSpellTarget() {
        base.ImSpellTarget();
        // Tints the wall green while it is a spell target; ImNotSpellTarget sets it back to white.
        _graphics.setColor(Color.green);
    }

    protected override void ImNotSpellTarget() {
        base.ImNotSpellTarget();
        _graphics.setColor(Color.white);
    }
}
