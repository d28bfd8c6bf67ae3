/*
 * A time-limited trigger whose building hooks are empty: tryTrigger and triggerAgain do nothing,
 * getTarget returns null, and validity is left to the base region and active-state check.
 */
using UnityEngine;
using EvtaDor;
using EvtaDor.Messages;

public class AttackBuildingTrigger : LimitedLifeTimeTrigger
{
    public AttackBuildingTrigger() : base()
    {
    }

    public override void tryTrigger(BattleMapGameEntity entity)
    {
    }

    private void setAffectedByABTrigger(int entityID)
    {
        // Dispatches Msg_AffectedByABTrigger to the given entity ID and passes this trigger along
        // with the message.
        SingletonMono<MessageDispatcher>.Instance.DispatchMsg(0, 0, entityID, MessageType.Msg_AffectedByABTrigger, this, true, true);
    }

    public Building getTarget()
    {
        return null;
    }

    public override void triggerAgain(int entityID)
    {
    }

    public override bool isValidTriggerForEntity(BattleMapGameEntity entity)
    {
        return base.isValidTriggerForEntity(entity);
    }
}
