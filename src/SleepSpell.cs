/*
 * Sends each entity the trigger fires for an immediate Msg_Sleep message carrying the spell
 * model's BuffTime as extra info.
 */
using UnityEngine;
using EvtaDor.Messages;

public class SleepSpell : Spell
{
    public SleepSpell()
        : base()
    {
    }

    protected override void onTriggerHandler(BattleMapGameEntity mapGameEntity)
    {
        SingletonMono<MessageDispatcher>.Instance.DispatchMsg(
            0,
            0,
            mapGameEntity.getID(),
            MessageType.Msg_Sleep,
            this.spellModel.BuffTime);
    }
}
