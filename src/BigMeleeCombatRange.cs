/*
 * Decides melee reach for larger units with a fixed ellipse range of 2 and finds tactical spots
 * through the TPS. The cell-based checks go straight to the ellipse test. The Unit overload sends
 * buildings to BuildingExtensions and all other targets to the coordinate overload, and the
 * DefenseBuilding overload always refuses. getTacticalPosition picks the all-sides or the
 * side-restricted query; for the side-restricted one it first writes the requested side mask into
 * that query, then runs it.
 */
using UnityEngine;
using Prot2D;
using Prot2D.Ai.TPS;

public class BigMeleeCombatRange : CombatRangeBehavior
{
     public BigMeleeCombatRange (
          BattleMap battleMap,
          string ownerName,
          int aggroRange, int attackRange) : base (battleMap, ownerName, attackRange)
     {
     }

     /// <summary>
     /// Uses the literal range 2, not the attackRange passed to the constructor.
     /// </summary>
     public override bool isTargetAttackable (Point cell, int width, int height, Point cellOther, int widthOther, int heightOther)
     {
          return TileUtils.insideRangeEllipse (cell, width, height, cellOther, widthOther, heightOther, 2, Comparation.lessOrEqual);
     }

     public override bool isTargetAttackable (int cx, int cy, int width, int height, int tx, int ty, int tWidth, int tHeight)
     {
          return TileUtils.insideRangeEllipse (cx, cy, width, height, tx, ty, tWidth, tHeight, 2, Comparation.lessOrEqual);
     }

     /// <summary>
     /// This has the same signature as the base class method but is not marked override, so it runs
     /// only when called through a BigMeleeCombatRange reference.
     /// </summary>
     public bool isTargetAttackable (Unit owner, BattleMapGameEntity target)
     {
          bool __attackable = false;

          if (target.getCommonModel ().getTID ().isBuilding ())
          {
               __attackable = BuildingExtensions.isBuildingAttackable ((Building)target, this, owner);
          } else
          {
               __attackable = isTargetAttackable (owner.cell.x, owner.cell.y, owner.cellsCollW, owner.cellsCollH, target.cell.x, target.cell.y, target.cellsCollW, target.cellsCollH);
          }

          return __attackable;
     }

     public bool isTargetAttackable (DefenseBuilding owner, BattleMapGameEntity target)
     {
          return false; // I don't want defense to attack the buildings. It would turn into the features
     }

     public override PointMetadata getTacticalPosition (BattleMapGameEntity owner, BattleMapGameEntity target, Side sides)
     {
          TacticalPositionSystem __tps = owner.battleMap.getTPS ();
          int __queryID = 0;

          if (SideUtils.isAllSides (sides))
          {
               __queryID = allSidesQueryID;
          } else
          {
               __queryID = someSidesQueryID;

               Query __someSidesQuery = __tps.getQuery (__queryID);
               // The query object is shared, so this mask stays on it until the next
               // side-restricted call overwrites it; all-sides calls use a separate query and
               // leave it alone.
               __someSidesQuery.genericShortDic ["sides_from_attentionTarget"] = (short)sides;
          }

          return __tps.query (__queryID, owner, target);
     }
}
