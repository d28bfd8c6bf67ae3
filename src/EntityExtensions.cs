/*
 * Geometric helpers for battle-map entities: tagging neighbors by radius, testing a point or
 * segment against entity circles, and pushing a position out of an entity's cell rectangle.
 * findPosOutsideEntityRect is the main path. It tests the grid cell against the rectangle grown by
 * the radius, then places the cell relative to the rectangle in hierarchy grid space, and moves it
 * past the matching side or corner. The two moveCellOutsideRect overloads share one
 * side-to-coordinate mapping. One overload derives the side from the previous position, while
 * sidePriorityOrder supplies fallback sides from the movement direction when the first choice is
 * obstructed.
 */
using UnityEngine;
using System.Collections.Generic;

public class EntityExtensions {

    /// <summary>
    /// Clears the tag on every candidate, then sets it again only for those other than entity whose
    /// centers are closer than radius plus their own bounding radius, so tags from an earlier call
    /// never linger. Squared distances avoid a square root: with radius 1, a neighbor radius of 0.5
    /// and delta (1,1), 2 &lt; 2.25, so that neighbor is tagged. The entity itself, if it is in the
    /// list, ends up untagged.
    /// </summary>
    public static void tagNeighbors(BattleMapGameEntity entity, IList<BattleMapGameEntity> potentialColliders, float radius) {
        for (int i = 0; i < potentialColliders.Count; i++) {
            potentialColliders[i].setBattleMapEntityTag(false);
            Vector2 delta = potentialColliders[i].getPos() - entity.getPos();
            float rad = radius + potentialColliders[i].getBoundingRadius();
            if (potentialColliders[i] != entity && delta.SqrMagnitude() < rad * rad) {
                potentialColliders[i].setBattleMapEntityTag(true);
            }
        }
    }

    /// <summary>
    /// True when any entity other than u overlaps a circle of radius 0.01 at p, which works as a
    /// point-in-entity test; a null list gives false.
    /// </summary>
    public static bool doEntitiesIntersectCircle(Unit u, IList<BattleMapGameEntity> entites, Vector2 p) {
        if (entites != null) {
            for (int i = 0; i < entites.Count; i++) {
                if (u == entites[i]) {
                    continue;
                }
                if (Geometry.twoCirclesOverlapped(entites[i].getPos(), entites[i].getBoundingRadius(), p, 0.01f)) {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// True when the segment from myPos to nodePos comes within 1.5 times the bounding radius of a
    /// counted entity. u is always skipped. If u has a target, only that target is skipped, so
    /// same-player entities still count; without a target, every entity of u's player is skipped. A
    /// null list gives false.
    /// </summary>
    public static bool doEntitiesIntersectCircle2(Unit u, IList<BattleMapGameEntity> entites, Vector2 myPos, Vector2 nodePos) {
        if (entites != null) {
            for (int i = 0; i < entites.Count; i++) {
                if (entites[i] == u) {
                    continue;
                }
                if (u.getTargetSys().isTargetPresent()) {
                    if (u.getTargetSys().getTarget() == entites[i]) {
                        continue;
                    }
                } else if (entites[i].getPlayer().getPlayerId() == u.getPlayer().getPlayerId()) {
                    continue;
                }

                if (Geometry.lineSegmentCircleIntersection(myPos, nodePos, entites[i].getPos(), entites[i].getBoundingRadius() * 1.5f)) {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Moves curPos out of entity's cell rectangle when curPos's cell is within rad2 cells of it,
    /// and returns true; otherwise it returns false. curPos is written only on a true result. rad2
    /// is truncated to whole cells, so 1.9 acts as 1. The three flags go straight to
    /// battleMap.isPointObstructed.
    /// </summary>
    public static bool findPosOutsideEntityRect(BattleMapGameEntity entity, float rad2, ref Vector2 curPos,
                                                Vector2 prevPos, bool predicting, bool flyIng, bool canJumpWalls) {
        Point cell = GridExtensions.worldSpaceToGridSpace(curPos, Constants.BATTLE_MAP_GRID_SPACE);
        int rad = (int)rad2;
        GameTriggerRegionTileRectangle rect = entity.boundingCellRect();
        Point rc = rect.triggerLowerLeft;
        int rw = rect.triggerWidth;
        int rh = rect.triggerHeight;
        int xMax = rc.x + rw;
        int yMax = rc.y + rh;
        Point fCell = cell;

        // Inclusive test against the rectangle grown by rad on all sides: with rc (10,10), width
        // 4, height 2 and rad 1, cells with x 9..15 and y 9..13 pass.
        if (cell.x + rad >= rc.x && cell.x - rad <= xMax && cell.y + rad >= rc.y && cell.y - rad <= yMax) {
            // The four rectangle corners and the current cell are converted to hierarchy grid
            // space; comparing the cell against them picks an edge band, a corner, or neither.
            Point rcL2 = GridExtensions.gridSpaceToGridSpace(rc, Constants.BATTLE_MAP_GRID_SPACE,
                Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
            Point rcR2 = GridExtensions.gridSpaceToGridSpace(new Point(xMax, rc.y), Constants.BATTLE_MAP_GRID_SPACE,
                Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
            Point ruR2 = GridExtensions.gridSpaceToGridSpace(new Point(xMax, yMax), Constants.BATTLE_MAP_GRID_SPACE,
                Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
            Point ruL2 = GridExtensions.gridSpaceToGridSpace(new Point(rc.x, yMax), Constants.BATTLE_MAP_GRID_SPACE,
                Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
            Point cellL2 = GridExtensions.worldSpaceToGridSpace(curPos, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);

            // When the lower-left and upper-right corners fall in the same hierarchy cell, the
            // edge and corner tests below cannot tell the sides apart, so the side comes from
            // prevPos instead.
            bool unWalkable = rcL2 == ruR2;
            if (unWalkable) {
                // If prevPos is on no side, the method returns false and curPos is left unchanged.
                if (moveCellOutsideRect(ref fCell, prevPos, rc, xMax, yMax, rw, rh, rad)) {
                    Vector2 p2 = GridExtensions.gridSpaceToWorldSpace(fCell, Constants.BATTLE_MAP_GRID_SPACE);
                    bool p2Obstructed = entity.battleMap.isPointObstructed(p2, predicting, flyIng, canJumpWalls);
                    if (p2Obstructed) {
                        // Each fallback side starts again from the original cell, so a failed
                        // attempt never carries into the next. If all three spots stay obstructed,
                        // false is returned and curPos is untouched.
                        Side[] prioSide = sidePriorityOrder(prevPos, curPos);
                        for (int i = 0; i < prioSide.Length; i++) {
                            fCell = cell;
                            moveCellOutsideRect(ref fCell, prioSide[i], rc, xMax, yMax, rw, rh, rad);
                            p2 = GridExtensions.gridSpaceToWorldSpace(fCell, Constants.BATTLE_MAP_GRID_SPACE);
                            p2Obstructed = entity.battleMap.isPointObstructed(p2, predicting, flyIng, canJumpWalls);

                            if (!p2Obstructed) {
                                break;
                            }
                        }
                        if (p2Obstructed) {
                            return false;
                        }
                    }
                } else {
                    return false;
                }
            } else if (cellL2.y == rcL2.y && cellL2.x > rcL2.x && cellL2.x < rcR2.x) {
                fCell.y = rc.y - rad;
            } else if (cellL2.y == ruL2.y && cellL2.x > rcL2.x && cellL2.x < rcR2.x) {
                fCell.y = yMax + rad;
            } else if (cellL2.x == rcL2.x && cellL2.y > rcL2.y && cellL2.y < ruL2.y) {
                fCell.x = rc.x - rad;
            } else if (cellL2.x == rcR2.x && cellL2.y > rcL2.y && cellL2.y < ruR2.y) {
                fCell.x = xMax + rad;
            } else if (cellL2.x == rcL2.x && cellL2.y == rcL2.y) {
                if (!moveCellOutsideRect(ref fCell, prevPos, rc, xMax, yMax, rw, rh, rad)) {
                    Point touchingBottomSide = new Point(cell.x, rc.y - rad);
                    Point touchingBottomLeftSide = new Point(rc.x - rad, rc.y - rad);
                    Point touchingLeftSide = new Point(rc.x - rad, cell.y);

                    int d1 = touchingBottomSide.dist(cell);
                    int d2 = touchingBottomLeftSide.dist(cell);
                    int d3 = touchingLeftSide.dist(cell);
                    if (d1 < d2 && d1 < d3) {
                        fCell.y = rc.y - rad;
                    } else if (d3 < d1 && d3 < d2) {
                        fCell.x = rc.x - rad;
                    } else {
                        fCell.y = rc.y - rad;
                        fCell.x = rc.x - rad;
                    }
                }
            } else if (cellL2.x == rcR2.x && cellL2.y == rcR2.y) {
                if (!moveCellOutsideRect(ref fCell, prevPos, rc, xMax, yMax, rw, rh, rad)) {
                    Point touchingBottomSide = new Point(cell.x, rc.y - rad);
                    Point touchingBottomRightSide = new Point(xMax + rad, rc.y - rad);
                    Point touchingRightSide = new Point(xMax + rad, cell.y);

                    float d1 = touchingBottomSide.dist(cell);
                    float d2 = touchingBottomRightSide.dist(cell);
                    float d3 = touchingRightSide.dist(cell);
                    if (d1 < d2 && d1 < d3) {
                        fCell.y = rc.y - rad;
                    } else if (d3 < d1 && d3 < d2) {
                        fCell.x = xMax + rad;
                    } else {
                        fCell.y = rc.y - rad;
                        fCell.x = xMax + rad;
                    }
                }
            } else if (cellL2.x == ruR2.x && cellL2.y == ruR2.y) {
                if (!moveCellOutsideRect(ref fCell, prevPos, rc, xMax, yMax, rw, rh, rad)) {
                    Point touchingTopSide = new Point(cell.x, yMax + rad);
                    Point touchingTopRightSide = new Point(xMax + rad, yMax + rad);
                    Point touchingRightSide = new Point(xMax + rad, cell.y);

                    float d1 = touchingTopSide.dist(cell);
                    float d2 = touchingTopRightSide.dist(cell);
                    float d3 = touchingRightSide.dist(cell);
                    if (d1 < d2 && d1 < d3) {
                        fCell.y = yMax + rad;
                    } else if (d3 < d1 && d3 < d2) {
                        fCell.x = xMax + rad;
                    } else {
                        fCell.y = yMax + rad;
                        fCell.x = xMax + rad;
                    }
                }
            } else if (cellL2.x == ruL2.x && cellL2.y == ruL2.y) {
                if (!moveCellOutsideRect(ref fCell, prevPos, rc, xMax, yMax, rw, rh, rad)) {
                    Point touchingTopSide = new Point(cell.x, yMax + rad);
                    Point touchingTopLeftSide = new Point(rc.x - rad, yMax + rad);
                    Point touchingLeftSide = new Point(rc.x - rad, cell.y);

                    float d1 = touchingTopSide.dist(cell);
                    float d2 = touchingTopLeftSide.dist(cell);
                    float d3 = touchingLeftSide.dist(cell);
                    if (d1 < d2 && d1 < d3) {
                        fCell.y = yMax + rad;
                    } else if (d3 < d1 && d3 < d2) {
                        fCell.x = rc.x - rad;
                    } else {
                        fCell.y = yMax + rad;
                        fCell.x = rc.x - rad;
                    }
                }
            } else {
            }
            // A cell that matches no band or corner keeps its own coordinates, yet curPos is still
            // rewritten from fCell, which sets it to that cell's world position, and true is
            // returned.
            Vector2 resultPos = GridExtensions.gridSpaceToWorldSpace(fCell, Constants.BATTLE_MAP_GRID_SPACE);
            curPos.x = resultPos.x;
            curPos.y = resultPos.y;

            return true;
        }
        return false;
    }

    /// <summary>
    /// Takes prevPos's cell as a 1x1 rectangle, finds which side of the entity rectangle it lies
    /// on, and pushes fCell rad cells beyond that side. Edge sides change one axis and corner sides
    /// change both. Any other result leaves fCell unchanged and returns false.
    /// </summary>
    private static bool moveCellOutsideRect(ref Point fCell, Vector2 prevPos, Point rc, int xMax, int yMax, int rw, int rh, int rad) {
        Point cell = GridExtensions.worldSpaceToGridSpace(prevPos, Constants.BATTLE_MAP_GRID_SPACE);
        Side side = SideUtils.isAtSideOfOther(cell, 1, 1, rc, rw, rh);
        switch (side) {
        case Side.left_side:
            fCell.x = rc.x - rad;
            return true;
        case Side.right_side:
            fCell.x = xMax + rad;
            return true;
        case Side.top_side:
            fCell.y = yMax + rad;
            return true;
        case Side.bottom_side:
            fCell.y = rc.y - rad;
            return true;
        case Side.bottom_left_side:
            fCell.x = rc.x - rad;
            fCell.y = rc.y - rad;
            return true;
        case Side.bottom_right_side:
            fCell.x = xMax + rad;
            fCell.y = rc.y - rad;
            return true;
        case Side.top_right_side:
            fCell.x = xMax + rad;
            fCell.y = yMax + rad;
            return true;
        case Side.top_left_side:
            fCell.x = rc.x - rad;
            fCell.y = yMax + rad;
            return true;
        default:
            return false;
        }
    }

    /// <summary>
    /// Same mapping as the prevPos overload, but the side is given directly. The two must stay in
    /// step, or the first try and the fallbacks in findPosOutsideEntityRect would place the cell
    /// differently.
    /// </summary>
    public static bool moveCellOutsideRect(ref Point fCell, Side side, Point rc, int xMax, int yMax, int rw, int rh, int rad) {
        switch (side) {
        case Side.left_side:
            fCell.x = rc.x - rad;
            return true;
        case Side.right_side:
            fCell.x = xMax + rad;
            return true;
        case Side.top_side:
            fCell.y = yMax + rad;
            return true;
        case Side.bottom_side:
            fCell.y = rc.y - rad;
            return true;
        case Side.bottom_left_side:
            fCell.x = rc.x - rad;
            fCell.y = rc.y - rad;
            return true;
        case Side.bottom_right_side:
            fCell.x = xMax + rad;
            fCell.y = rc.y - rad;
            return true;
        case Side.top_right_side:
            fCell.x = xMax + rad;
            fCell.y = yMax + rad;
            return true;
        case Side.top_left_side:
            fCell.x = rc.x - rad;
            fCell.y = yMax + rad;
            return true;
        default:
            return false;
        }
    }

    /// <summary>
    /// Lists three sides to retry, starting with the side the mover came from. The orientation runs
    /// from the prevPos cell to the curPos cell, so moving east (Or_E) tries left first, then
    /// top-left and bottom-left. Diagonals pair the opposite corner with its two adjacent edges.
    /// Any other orientation leaves all three entries at Side's default value.
    /// </summary>
    private static Side[] sidePriorityOrder(Vector2 from, Vector2 to) {
        Point fromP = GridExtensions.worldSpaceToGridSpace(from, Constants.BATTLE_MAP_GRID_SPACE);
        Point toP = GridExtensions.worldSpaceToGridSpace(to, Constants.BATTLE_MAP_GRID_SPACE);
        Utils.Orientation or = Utils.getOrientation(fromP, toP);
        Side[] ps = new Side[3];
        switch (or) {
        case Utils.Orientation.Or_SE:
            ps[0] = Side.top_left_side;
            ps[1] = Side.top_side;
            ps[2] = Side.left_side;
            break;
        case Utils.Orientation.Or_E:
            ps[0] = Side.left_side;
            ps[1] = Side.top_left_side;
            ps[2] = Side.bottom_left_side;
            break;
        case Utils.Orientation.Or_NE:
            ps[0] = Side.bottom_left_side;
            ps[1] = Side.left_side;
            ps[2] = Side.bottom_side;
            break;
        case Utils.Orientation.Or_N:
            ps[0] = Side.bottom_side;
            ps[1] = Side.bottom_left_side;
            ps[2] = Side.bottom_right_side;
            break;
        case Utils.Orientation.Or_NW:
            ps[0] = Side.bottom_right_side;
            ps[1] = Side.right_side;
            ps[2] = Side.bottom_side;
            break;
        case Utils.Orientation.Or_W:
            ps[0] = Side.right_side;
            ps[1] = Side.top_right_side;
            ps[2] = Side.bottom_right_side;
            break;
        case Utils.Orientation.Or_SW:
            ps[0] = Side.top_right_side;
            ps[1] = Side.top_side;
            ps[2] = Side.right_side;
            break;
        case Utils.Orientation.Or_S:
            ps[0] = Side.top_side;
            ps[1] = Side.top_left_side;
            ps[2] = Side.top_right_side;
            break;
        default:
            break;
        }
        return ps;
    }
}
