/*
 * Limits an area effect to the maxCount entities nearest its center instead of messaging every
 * entity as it is reported. Each report is deduplicated by entity ID and inserted into a sorted
 * array ordered by the distSq value to the center, then by ID. Once the array is full, a newcomer
 * displaces the current farthest entry only when it is strictly closer. Nothing is sent while the
 * trigger is active. When the trigger is removed, the message goes through the base handler to
 * every kept entity, farthest first.
 */
using C5;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AOEMaxCount : AOE
{
    private int maxCount;
    /// <summary>
    /// Holds every ID seen so far, including rejected entities, so a second report of the same
    /// entity is ignored even if it was never kept.
    /// </summary>
    private System.Collections.Generic.HashSet<int> entitiesTriggeredUnique;
    private Point centerCell;
    private SortedArray<EntityProfile> entitiesTriggered;

    public AOEMaxCount(GameTrigger.TriggerInfo profile, EvtaDor.Messages.MessageType msg, object extraInfo, Point centerCell, int maxCount)
        : base(profile, centerCell, 1, 1, 0, msg, extraInfo)
    {
        this.maxCount = maxCount;
        this.centerCell = centerCell;
        entitiesTriggered = new SortedArray<EntityProfile>(maxCount, new EntityProfile.CompareEntityProfile());
        entitiesTriggeredUnique = new System.Collections.Generic.HashSet<int>();
        // Dispatch is deferred to trigger removal, when the full set of nearest candidates is
        // known.
        gameTrigger.OnRemoveTrigger += onRemoveTriggerHandler;
    }

    protected override void onTriggerHandler(BattleMapGameEntity entity)
    {
        int entityId = entity.getID();
        if (entitiesTriggeredUnique.Add(entityId))
        {
            insertEntityFromCenter(entity);
        }
    }

    private void onRemoveTriggerHandler()
    {
        int count = entitiesTriggered.Count;
        // Walks from the last index down, so the farthest kept entity is messaged first and the
        // nearest last.
        while (count-- > 0)
        {
            base.onTriggerHandler(entitiesTriggered[count].entity);
        }
    }

    private void insertEntityFromCenter(BattleMapGameEntity entity)
    {
        int tileDistFromcenter = centerCell.distSq(entity.cell);
        if (entitiesTriggered.Count == maxCount)
        {
            // Example with maxCount 2 holding distances 1 and 4: a newcomer at 2 removes the 4,
            // leaving [1, 2]; a newcomer at 4 is dropped because the test is strict.
            if (entitiesTriggered[maxCount - 1].tileDistTocenter > tileDistFromcenter)
            {
                entitiesTriggered.RemoveAt(maxCount - 1);
                entitiesTriggered.Add(createEntityProfile(entity, tileDistFromcenter));
            }
        }
        else
        {
            entitiesTriggered.Add(createEntityProfile(entity, tileDistFromcenter));
        }
    }

    private EntityProfile createEntityProfile(BattleMapGameEntity entity, int tileDistFromCenter)
    {
        EntityProfile profile;
        profile.entity = entity;
        profile.tileDistTocenter = tileDistFromCenter;
        return profile;
    }

    private struct EntityProfile
    {
        public BattleMapGameEntity entity;
        public int tileDistTocenter;

        public class CompareEntityProfile : IComparer<EntityProfile>
        {
            public int Compare(EntityProfile x, EntityProfile y)
            {
                int result = 0;
                if (x.tileDistTocenter > y.tileDistTocenter)
                {
                    result = 1;
                }
                else if (x.tileDistTocenter < y.tileDistTocenter)
                {
                    result = -1;
                }
                if (result == 0)
                {
                    // Equal distances fall back to ID order, so two distinct entities never
                    // compare as equal in the sorted array.
                    result = x.entity.getID().CompareTo(y.entity.getID());
                }
                return result;
            }
        }

    }

}
