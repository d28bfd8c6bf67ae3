/*
 * Search-termination policy for ranged units, holding the owner and its range. A building
 * satisfies the search when another player owns it and it is either already attackable according
 * to the sensor memory or the combat behavior finds a tactical position against it for the given
 * sides.
 */
using UnityEngine;
using Prot2D.Ai.TPS;

public class RangeUnitSearchTerminationPolices : IUnitSearchTerminationPolices
{
     private Unit owner;
     private int range;

     public RangeUnitSearchTerminationPolices (Unit owner, int range)
     {
          this.owner = owner;
          this.range = range;
     }

     public bool satisfiesBuilding (Building building, int height, int width, bool includeCorners, Side sides)
     {
          bool _isAttackable = owner.getSensorMem ().isEntityAttacable (building);
          return owner.player.getPlayerId () != building.player.getPlayerId () && (_isAttackable || owner.combatRangeBehavior.getTacticalPosition (owner, building, sides) != null);
     }

     public bool takeAccountRanges ()
     {
          return true;
     }

     public bool satisfiesRange (int range)
     {
          // True when the requested range fits within this unit's own; with range 5, a query for 3
          // passes and a query for 6 fails.
          return this.range >= range;
     }
}
