/*
 * Chain lightning fired from a building. The chain jumps from the last entity hit to the nearest
 * living, enabled unit within chainLightingRad cells that is not already in the hit list. fire
 * plays a bolt effect between the two centres before the base class applies the hit.
 */
using System;
using UnityEngine;
public class ChainLightingBuilding : ChainLighting
{
    const int MAX_HITS = 1;
    //------------------------------------------------------------------------
    public ChainLightingBuilding(Building from,
        int damage,
        int chainLightingRad) :
        base(from, MAX_HITS, damage, chainLightingRad, from.buildingModel.ChainLightingSecondAttackEffect, true)
    {
        // Sets the first entry of the inherited reduction percentages to 100.
        damageReducedPC[0] = 100;
    }
    //------------------------------------------------------------------------
    protected override bool findNextTarget(out BattleMapGameEntity target)
    {
        BattleMapGameEntity from = hitList[hitList.Count - 1];
        // Candidates are the units of the player who owns the last entity hit.
        var enemies = from.getPlayer().getEntitties().getUnits();
        Point ourCell = from.getBlockingCenterCell();
        int minDistSq = Int32.MaxValue;

        target = null;

        for (int i = 0; i < enemies.Count; i++)
        {
            if (!enemies[i].isDisabled() && !enemies[i].isDead())
            {
                int distSq = ourCell.distSq(enemies[i].cell);
                // Squared distances are compared, so no square root is needed. For example, radius
                // 3 accepts distSq up to 9, and the smallest distance found so far wins.
                if (distSq <= chainLightingRad * chainLightingRad && distSq < minDistSq)
                {
                    bool found = false;
                    for (int j = 0; j < hitList.Count; j++)
                    {
                        // Only hit-list entries that are still alive and enabled exclude a
                        // candidate.
                        if (!hitList[j].isDead() && !hitList[j].isDisabled() && hitList[j].getID() == enemies[i].getID())
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        target = enemies[i];
                        minDistSq = distSq;
                    }
                }
            }
        }

        return target != null;
    }

    //------------------------------------------------------------------------
    public override void fire(BattleMapGameEntity target)
    {
        Vector2 from = centerOf(hitList[hitList.Count - 1]);
        Vector2 to = centerOf(target);

        //tweak location of effect to be more personal
        if (numHits == 0)
        {
            from.y += .6f;
        }
        Locator.getEffectSys().playEffect(attackEffect, new EffectArgs()
        {
            {EffKey.origin_x, from.x},
            {EffKey.origin_y, from.y},
            {EffKey.dest_x, to.x},
            {EffKey.dest_y, to.y},
            {EffKey.color_a, 0.8f},
            {EffKey.destroy_on_finish, 1f},
            {EffKey.tag, numHits == 0 ? 1f : 0f}
        }, false);

        base.fire(target);

    }
}
