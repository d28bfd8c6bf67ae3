/*
 * Melee reach for small units, using a box test on cell offsets instead of an ellipse, and TPS
 * queries chosen by side mask to find tactical spots.
 */
using UnityEngine;
using Prot2D;
using Prot2D.Ai.TPS;

public class SmallMeleeCombatRange : CombatRangeBehavior
{
     public SmallMeleeCombatRange (
          BattleMap battleMap,
          string ownerName,
          int aggroRange,
          int attackRange) : base (battleMap, ownerName, attackRange)
     {
     }

     public override bool isTargetAttackable (Point cell, int width, int height, Point cellOther, int withOther, int heightOther)
     {
          return isTargetAttackable (cell.x, cell.y, width, height, cellOther.x, cellOther.y, withOther, heightOther);
     }

     /// <summary>
     /// Takes the absolute x and y offsets, then picks which size bounds each one. The x offset is
     /// bounded by the owner's width when the target's x is not smaller, otherwise by the target's
     /// width. The y offset is bounded by the target's height when the target's y is not larger,
     /// otherwise by the owner's height. Owner (2,5) sized 2x2 and target (4,3) sized 3x1 give
     /// offsets 2 and 2: x passes against width 2, y fails against tHeight 1, so the result is
     /// false.
     /// </summary>
     public override bool isTargetAttackable (int cx, int cy, int width, int height, int tx, int ty, int tWidth, int tHeight)
     {
          int __dx = tx - cx;
          int __dy = ty - cy;
          __dx = (__dx < 0) ? -__dx : __dx;
          __dy = (__dy < 0) ? -__dy : __dy;
          if (cx <= tx)
          {
               if (cy >= ty)
               {
                    if (__dx <= width && __dy <= tHeight)
                         return true;
               } else
               {
                    if (__dx <= width && __dy <= height)
                         return true;
               }
          } else
          {
               if (cy >= ty)
               {
                    if (__dx <= tWidth && __dy <= tHeight)
                         return true;
               } else
               {
                    if (__dx <= tWidth && __dy <= height)
                         return true;
               }
          }

          return false;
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
               // The mask is written into the shared query before it runs, and it stays there
               // until the next side-restricted call.
               __someSidesQuery.genericShortDic ["sides_from_attentionTarget"] = (short)sides;
          }

          return __tps.query (__queryID, owner, target);
     }
}
