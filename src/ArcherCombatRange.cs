/*
 * Ranged combat rule that accepts a target inside the attackRange ellipse but, when minAttackRange
 * is positive, outside the minAttackRange ellipse, which gives a ring-shaped zone. Tactical
 * positions come from the all-sides spot query that the base constructor resolved.
 */
using UnityEngine;
using Prot2D;
using Prot2D.Ai.TPS;

public class ArcherCombatRange : CombatRangeBehavior
{
     public ArcherCombatRange (BattleMap battleMap, string ownerName, int aggroRange, int attackRange, int minAttackRange) : base (battleMap, ownerName, attackRange)
     {
          // Stored in the base field; a value of zero or below turns off the inner exclusion.
          this.minAttackRange = minAttackRange;
     }

     public override bool isTargetAttackable (int cx, int cy, int width, int height, int tx, int ty, int widthOther, int heightOther)
     {
          bool __attackable = TileUtils.insideRangeEllipse (cx, cy, width, height, tx, ty, widthOther, heightOther, attackRange, Comparation.lessOrEqual);

          // Example: attackRange 6 and minAttackRange 2 accept a target outside the range-2
          // ellipse and inside the range-6 one; a closer target is rejected.
          if( minAttackRange > 0 )
          {
               __attackable &= ! TileUtils.insideRangeEllipse (cx, cy, width, height, tx, ty, widthOther, heightOther, minAttackRange, Comparation.lessOrEqual);
          }

          return  __attackable;
     }

     public override bool isTargetAttackable (Point cell, int width, int height, Point cellOther, int widthOther, int heightOther)
     {
          return isTargetAttackable (cell.x, cell.y, width, height, cellOther.x, cellOther.y, widthOther, heightOther);
     }

     public override PointMetadata getTacticalPosition (BattleMapGameEntity owner, BattleMapGameEntity target, Side side)
     {
          TacticalPositionSystem __tps = owner.battleMap.getTPS ();
          PointMetadata __metaData = null;

          // The requested side is not used; the all-sides query runs regardless of it.
          __metaData = __tps.query (allSidesQueryID, owner, target);
          return __metaData;
     }
}
