/*
 * Smoke area that applies an affect-properties buff to entities whose blocking center is strictly
 * within Radius cells of the spell. The world's shared SpellBlackBoard records, for each entity,
 * the ids of the smoke spells covering it. The buff is sent only while the entity's stealth is 0,
 * and it is removed only when the last covering smoke lets go, either because the entity leaves
 * that radius or because the trigger is removed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using EvtaDor.Messages;

public class SmokeBombSpell : Spell
{
    public const int EXTRA_TILE_RANGE = 10;
    private SpellBlackBoard spellBlackBoard;
    private AffectPropertiesModel apModel;

    public SmokeBombSpell()
        : base()
    {
    }

    public override bool init(BattleMap world, SpellModel spellModel, Player p,
        Point centerCell, BattleMapGameEntity entityTarget, GameTrigger gameTrigger)
    {
        // The blackboard is shared through the world, so overlapping smoke spells see one
        // another's entries.
        this.spellBlackBoard = world.getSpellBlackBoard();
        bool success = base.init(world, spellModel, p, centerCell, entityTarget, gameTrigger);
        this.apModel = AffectPropertiesModel.FindByName(spellModel.AffectProperties, 1); // level
        return success;
    }

    protected override void onTriggerHandler(BattleMapGameEntity mapGameEntity)
    {
        // Squared values are compared. With Radius 3, r is 9: an offset of (2,2) gives 8 and is
        // inside, while (3,0) gives 9 and is outside because the test is strict.
        int r = this.spellModel.Radius * this.spellModel.Radius;
        int d = this.getBlockingCenterCell().distSq(mapGameEntity.getBlockingCenterCell());
        int i = mapGameEntity.getID();
        List<int> spells = null;
        bool entryExist = this.spellBlackBoard.entiesSpellsCount.TryGetValue( i, out spells );
        if(d < r) 
        {
            // Sending only at zero stealth keeps an entity that already has the effect from being
            // rebuffed on every trigger.
            if( mapGameEntity.affectPropsApplier.ap.stealth == 0 )
            {
                SingletonMono<MessageDispatcher>.Instance.DispatchMsg(
                    0,
                    this.id,
                    i,
                    MessageType.Msg_NewAffectProperties,
                    new EntityBuff(this.apModel, this.spellModel, this.id));
            }
            if( entryExist ) {
                // Keeps each smoke id listed at most once per entity.
                if( !spells.Contains(this.id) ) {
                    spells.Add(this.id);
                }
            }
            else {
                this.spellBlackBoard.entiesSpellsCount.Add(i, new List<int>(1){this.id});    
            }
        }
        else if( entryExist )   // center is outside radius
        {
            // Reached only for tracked entities, so an entity that was never inside produces no
            // removal message.
            spells.Remove(this.id);
            if( spells.Count == 0)
            {
                if( mapGameEntity.affectPropsApplier.ap.stealth > 0 )
                {
                    SingletonMono<MessageDispatcher>.Instance.DispatchMsg(
                        0,
                        this.id,
                        i,
                        MessageType.Msg_RemoveAffectProperties,
                        this.apModel.Name);
                }
                // Dropping the emptied key makes the next entry into any smoke start a fresh list.
                this.spellBlackBoard.entiesSpellsCount.Remove(i);
            }
        }
        
        
    }

    protected override void onRemoveTrigger()
    {
        base.onRemoveTrigger();
        // The keys are copied because entries are removed from the dictionary inside the loop.
        var keys = new List<int>( this.spellBlackBoard.entiesSpellsCount.Keys );
        int it = keys.Count;
        List<int> spells = null;
        while (it-- > 0)
        {
            // remove smoke effect from this.id, if there's another smoke on another id it is not remove. 
            if( this.spellBlackBoard.entiesSpellsCount.TryGetValue( keys[it], out spells ) )
            {
                // Only entities covered solely by this smoke lose the effect; the others just drop
                // this id. The removal is sent here without checking stealth.
                if( spells.Count == 1 && spells[0] == this.id )
                {
                    SingletonMono<MessageDispatcher>.Instance.DispatchMsg(
                        0,
                        this.id,
                        keys[it],
                        MessageType.Msg_RemoveAffectProperties,
                        this.apModel.Name);
                    this.spellBlackBoard.entiesSpellsCount.Remove(keys[it]);
                }
                else
                {
                    spells.Remove(this.id);
                }
            }
            
        }
    }
}
