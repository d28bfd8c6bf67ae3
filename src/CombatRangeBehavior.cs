/*
 * Base for per-unit combat reach. Subclasses define what counts as attackable and how a tactical
 * position is found, while this class resolves the two TPS query IDs once and routes entity-level
 * checks to the coordinate overloads. Units check buildings through BuildingExtensions and other
 * targets by cell and collision size. Defense buildings measure from their blocking pivot cell.
 * Detection uses the same ellipse test with an aggro range supplied by the caller.
 */
using UnityEngine;
using Prot2D;
using Prot2D.Ai.TPS;

public abstract class CombatRangeBehavior
{
     /// <summary>
     /// minAttackRange stays 0 unless a subclass sets it.
     /// </summary>
     public  int attackRange, minAttackRange;
     protected int allSidesQueryID, someSidesQueryID;

     public abstract bool isTargetAttackable (int cx, int cy, int width, int height, int tx, int ty, int tWidth, int tHeight);

     public abstract bool isTargetAttackable (Point cell, int width, int height, Point cellOther, int withOther, int heightOther);

     public abstract PointMetadata getTacticalPosition (BattleMapGameEntity owner, BattleMapGameEntity target, Side side);

     /// <summary>
     /// With a null or empty ownerName no queries are looked up, and both IDs keep their default of
     /// 0.
     /// </summary>
     public CombatRangeBehavior (BattleMap battleMap, string ownerName, int attackRange)
     {
          if (!string.IsNullOrEmpty (ownerName))
          {
               // The owner name is put into a template, giving one query for spots all around the
               // target and one for spots on chosen sides.
               allSidesQueryID = battleMap.getTPS ().getQueryID (QueryNames.constructQueryOfEntity (ownerName, "Query_<entity_name>_Range_Spots_Of_Target"));
               someSidesQueryID = battleMap.getTPS ().getQueryID (QueryNames.constructQueryOfEntity (ownerName, "Query_<entity_name>_Range_Side_Spots_Of_Target"));
          }

          this.attackRange = attackRange;
     }

     /// <summary>
     /// Measures from the building's blocking pivot cell rather than its cell field.
     /// </summary>
     public bool isTargetAttackable(DefenseBuilding owner, BattleMapGameEntity target)
     {
          return isTargetAttackable (owner.getBlockingPivotCell ().x, owner.getBlockingPivotCell ().y, owner.cellsCollW, owner.cellsCollH,
                                    target.cell.x, target.cell.y, target.cellsCollW, target.cellsCollH);
     }

     public bool isTargetAttackable (Unit owner, BattleMapGameEntity target)
     {
          bool __attackable = false;

          if (target.getCommonModel ().getTID ().isBuilding ())
          {
               // BuildingExtensions receives this behavior and the owner along with the building.
               __attackable = BuildingExtensions.isBuildingAttackable ((Building)target, this, owner);
          } else
          {
               __attackable = isTargetAttackable (owner.cell.x, owner.cell.y, owner.cellsCollW, owner.cellsCollH, target.cell.x, target.cell.y, target.cellsCollW, target.cellsCollH);
          }

          return __attackable;
     }

     public bool isTargetDetectable (Point cell, int width, int height, Point cellOther, int widthOther, int heightOther, int aggroRange)
     {
          return TileUtils.insideRangeEllipse (cell, width, height, cellOther, widthOther, heightOther, aggroRange, Comparation.lessOrEqual);
     }

     public bool isTargetDetectable (int cx, int cy, int width, int height, int tx, int ty, int tWidth, int tHeight, int aggroRange)
     {
          return TileUtils.insideRangeEllipse (new Point (cx, cy), width, height, new Point (tx, ty), tWidth, tHeight, aggroRange, Comparation.lessOrEqual);
     }
}
