/*
 * Search-termination policy for melee units: any building owned by another player satisfies the
 * search, and range is never considered, since takeAccountRanges and satisfiesRange both return
 * false.
 */
using UnityEngine;
using Prot2D.Ai.TPS;

public class MeleeUnitSearchTerminationPolices : IUnitSearchTerminationPolices
{
     private Unit owner;

     public MeleeUnitSearchTerminationPolices (Unit owner)
     {
          this.owner = owner;
     }

     public bool satisfiesBuilding (Building building, int height, int width, bool includeCorners, Side sides)
     {
          return owner.player.getPlayerId () != building.player.getPlayerId ();
     }

     public bool takeAccountRanges ()
     {
          return false;
     }

     public bool satisfiesRange (int range)
     {
          return false;
     }
}
