using UnityEngine;
using EvtaDor.Messages;

public class MoveToAreaSpell : Spell
{
    // state of every character, so it can be affected only once passing 
    // through the range area : notAffected -> affected -> affectAndExit
    private const byte STATE_UNIT_NOT_TRIGGERED = 0;
    private const byte STATE_UNIT_TRIGGERED = 1;
    private const byte STATE_UNIT_COMPLETED = 2;

    private System.Collections.Generic.Dictionary<int, byte> targeted;
    private GameTriggerRegionTileCircle smallRegionOfInfluence = null;    // used to stop moving entities

    public MoveToAreaSpell()
        : base()
    {
    }

    public override bool init(BattleMap world, SpellModel spellModel, Player p,
        Point centerCell, BattleMapGameEntity entityTarget, GameTrigger gameTrigger)
    {
        base.init(world, spellModel, p, centerCell, entityTarget, gameTrigger);

        this.smallRegionOfInfluence = new GameTriggerRegionTileCircle(centerCell, 1, 1, 0, spellModel.MinRadius);
        this.targeted = new System.Collections.Generic.Dictionary<int, byte>();
        return true;
    }

    protected override void onTriggerHandler(BattleMapGameEntity mapGameEntity)
    {
        int entityId = mapGameEntity.getID();
        byte state;
        bool entityExist = targeted.TryGetValue(entityId, out state);

        if (!entityExist) // not affected
        {
            SetAffectedByMoveToAreaTrigger(entityId);   // applies effect on target
            this.targeted[entityId] = STATE_UNIT_TRIGGERED;
        }
        else
        {
            if (entityExist && state == STATE_UNIT_TRIGGERED &&
                this.smallRegionOfInfluence.isTouching(mapGameEntity.cell,
                    mapGameEntity.cellsCollW, mapGameEntity.cellsCollH))   // already affected, if touched smallRegion stop exit.
            {
                SetCompletedMoveToAreaTrigger(entityId);    // triggers event on target
                this.targeted[entityId] = STATE_UNIT_COMPLETED;
            }
        }
    }

    /*
     * Message dispatcher shortcut.
     */
    private void SetAffectedByMoveToAreaTrigger(int entityID)
    {
        SingletonMono<MessageDispatcher>.Instance.DispatchMsg(
            0,                                      // time till message dispatch
            0,                                      // not specifying sender
            entityID,                               // target entity
            MessageType.Msg_AffectedByMoveToAreaTrigger,    // type
            this);                                  // trigger
    }

    private void SetCompletedMoveToAreaTrigger(int entityID)
    {
        SingletonMono<MessageDispatcher>.Instance.DispatchMsg(
            0,                                      // time till message dispatch
            0,                                      // not specifying sender
            entityID,                               // target entity
            MessageType.Msg_TriggerEffectCompleted,    // type
            this);                                  // trigger
    }

    public int getRadius()
    {
        return this.spellModel.MinRadius;
    }

    public override bool isValidSpellForEntity(BattleMapGameEntity entity)
    {
        if (base.isValidSpellForEntity(entity))  // general validation
        {
            byte state;
            return (this.targeted.TryGetValue(entity.getID(), out state)
                // if already completed invalidate if not return true
                && !(state == STATE_UNIT_COMPLETED));
        }
        return false;
    }

}
