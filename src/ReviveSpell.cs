/*
 * Revives dead characters inside the trigger area within a housing-space budget. Each entity the
 * trigger reports is recorded once, together with its squared distance to the spell center, in an
 * array sorted by CompareEntityProfile. When the trigger is removed, that order is walked and
 * Msg_Revive is sent while budget remains. Every message carries the same UnitRevive object with a
 * freshly built EntityBuff.
 */
using System.Collections.Generic;
using UnityEngine;

using C5;
using EvtaDor.Messages;

public class ReviveSpell : Spell
{
    public UnitRevive unitRevive;
    public AffectPropertiesModel apModel;
    /// <summary>
    /// Remaining housing-space budget, seeded from the spell model and spent as units are revived.
    /// </summary>
    int maxHousingSpace;

    private SortedArray<EntityProfile> entitiesTriggered; // entities in range

    /// <summary>
    /// Keeps an entity reported more than once by the trigger from being inserted twice into the
    /// sorted array.
    /// </summary>
    private HashSet<int> entitiesTriggeredUnique; // used to check if a unit has been already triggered.
    
    public ReviveSpell()
        : base()
    {
    }

    public override bool init(BattleMap world, SpellModel spellModel, Player p,
        Point centerCell, BattleMapGameEntity entityTarget, GameTrigger gameTrigger)
    {
        base.init(world, spellModel, p, centerCell, entityTarget, gameTrigger);

        this.apModel = AffectPropertiesModel.FindByName(this.spellModel.AffectProperties, 1); // level

        // A single UnitRevive is reused for every revive message; only its buff field is replaced
        // before each send.
        this.unitRevive = new UnitRevive(null, 1, p, 0, this.spellModel.ResurectHPPercentage);
        maxHousingSpace = this.spellModel.HousingSpace;
        this.entitiesTriggeredUnique = new HashSet<int>();
        // The initial capacity equals the model's HousingSpace.
        this.entitiesTriggered = new SortedArray<EntityProfile>( this.spellModel.HousingSpace,
            new EntityProfile.CompareEntityProfile());  // ordered by distance to center
        return true;
    }

    protected void SendRevive(BattleMapGameEntity mapGameEntity)
    {
        // Every triggered entity is expected to be a DeadCharacter, or this cast throws.
        DeadCharacter dc = (DeadCharacter)mapGameEntity;
        this.unitRevive.buff = new EntityBuff(this.apModel, this.spellModel, this.id);

        SingletonMono<MessageDispatcher>.Instance.DispatchMsg(
            0,
            0,
            mapGameEntity.getID(),
            MessageType.Msg_Revive,
            this.unitRevive);
    }

    protected override void onTriggerHandler(BattleMapGameEntity entity)
    {
        int id = entity.getID();
        if (this.entitiesTriggeredUnique.Add(id))
        {
            this.insertEntityFromCenter(entity);
        }
    }

    protected override void onRemoveTrigger()
    {
        base.onRemoveTrigger();
        // Detaches this handler from the trigger's removal event, so a later raise of that event
        // does not run the revive pass again.
        this.gameTrigger.OnRemoveTrigger -= this.onRemoveTrigger;

        // revive closest dead units
        int it = this.entitiesTriggered.Count;
        for (int i = 0; i < it && this.maxHousingSpace > 0; i++)
        {
            var entity = this.entitiesTriggered[i].entity;
            DeadCharacter dc = (DeadCharacter)entity;
            int hs = dc.UnitModel.HousingSpace;
            // Units too large for the remaining budget are skipped, not a reason to stop. With
            // budget 5 and sorted units of size 6, 3 and 2, the 6 is skipped, the 3 leaves 2, and
            // the 2 leaves 0, which ends the loop.
            if (this.maxHousingSpace - hs >= 0)
            {
                this.maxHousingSpace -= hs;
                this.SendRevive(entity);
            }
        }
    }

    private void insertEntityFromCenter( BattleMapGameEntity entity)
    {
        // Squared distance keeps the same ordering as true distance without a square root.
        float distToCenter = (this.getCenter() - entity.position).sqrMagnitude; 
        this.entitiesTriggered.Add(this.createEntityProfile( entity, distToCenter));
    }

    private EntityProfile createEntityProfile(BattleMapGameEntity entity, float distToCenter)
    {
        EntityProfile ep = new EntityProfile
        {
            entity = entity,
            distToCenter = distToCenter,
        };
        return ep;
    }
}
