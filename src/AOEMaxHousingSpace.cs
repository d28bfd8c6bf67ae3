/*
 * Limits an area effect by a housing-space budget rather than by a count. Every uniquely reported
 * entity is stored in a sorted array, nearest first, and nothing is dropped while the trigger is
 * active. When the trigger is removed, the entities are walked from nearest to farthest. Each
 * living, enabled entity whose trap housing space still fits the remaining budget gets the message
 * through the base handler, and its space is deducted from the budget.
 */
using C5;
using System.Collections.Generic;

public struct EntityProfile
{
    public BattleMapGameEntity entity;
    public float distToCenter;

    public class CompareEntityProfile : IComparer<EntityProfile>
    {
        public int Compare(EntityProfile x, EntityProfile y)
        {
            // Never returns 0, so profiles at equal distance are not treated as equal and all of
            // them are kept, in no defined order among themselves.
            return x.distToCenter >= y.distToCenter ? 1 : -1;
        }
    }
}

public class AOEMaxHousingSpace : AOE
{
    private int maxHousingSpace;
    private int currentHousingSpace;
    private System.Collections.Generic.HashSet<int> entitiesTriggeredUnique;
    private Point centerCell;
    private SortedArray<EntityProfile> entitiesTriggered;
    private int startHousing;

    public AOEMaxHousingSpace(GameTrigger.TriggerInfo profile, int senderId, EvtaDor.Messages.MessageType msg, object extraInfo, Point centerCell, int maxHousingSpace)
        : base(profile, centerCell, 1, 1, senderId, msg, extraInfo)
    {
        this.startHousing = maxHousingSpace;
        this.maxHousingSpace = maxHousingSpace;
        this.centerCell = centerCell;
        // Here maxHousingSpace only sets the array's starting capacity; every unique entity is
        // added.
        entitiesTriggered = new SortedArray<EntityProfile>(maxHousingSpace, new EntityProfile.CompareEntityProfile());
        entitiesTriggeredUnique = new System.Collections.Generic.HashSet<int>();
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
        // Unsubscribes first, so dispatch runs at most once for this object.
        gameTrigger.OnRemoveTrigger -= onRemoveTriggerHandler;
        int count = entitiesTriggered.Count;
        // Example with budget 5 and sizes 3, 4, 2 nearest first: 3 fits and leaves 2, 4 is
        // skipped, 2 fits and leaves 0, and the loop stops. An entity that is too large does not
        // end the walk.
        for (int i = 0; i < count && maxHousingSpace > 0; i++)
        {
            BattleMapGameEntity entity = entitiesTriggered[i].entity;
            if (!entity.isDead() && !entity.isDisabled())
            {
                int trapHousingSpace = entity.getCommonModel().getTrapHousingSpace();
                if (maxHousingSpace - trapHousingSpace >= 0)
                {
                    maxHousingSpace -= trapHousingSpace;
                    base.onTriggerHandler(entity);
                }
            }
        }
    }

    private void insertEntityFromCenter(BattleMapGameEntity entity)
    {
        // The integer distSq result is widened to float for the profile.
        int tileDistFromcenter = centerCell.distSq(entity.cell);
        entitiesTriggered.Add(createEntityProfile(entity, tileDistFromcenter));
    }

    private EntityProfile createEntityProfile(BattleMapGameEntity entity, float distToCenter)
    {
        EntityProfile profile;
        profile.entity = entity;
        profile.distToCenter = distToCenter;
        return profile;
    }
}
