/*
 * Sends Msg_DieForMana to each entity the trigger fires for and adds that entity's housing space
 * to a running total. When the trigger is removed, the total is converted to mana at the battle
 * controller's spell position.
 */
using UnityEngine;
using EvtaDor.Messages;

public class DieForManaSpell : Spell
{
    private int hsAcc;

    public DieForManaSpell()
        : base()
    {
    }

    protected override void onTriggerHandler(BattleMapGameEntity mapGameEntity)
    {
        SingletonMono<MessageDispatcher>.Instance.DispatchMsg(
            0,
            0,
            mapGameEntity.getID(),
            MessageType.Msg_DieForMana,
            null);

        hsAcc += mapGameEntity.getCommonModel().getHousingSpace();
    }

    protected override void onRemoveTrigger()
    {
        base.onRemoveTrigger();
        // For example, 25 accumulated housing at 10 HousingPerMana gives 2 mana, and any remainder
        // is lost.
        int manaQty = Mathf.FloorToInt(hsAcc / this.spellModel.HousingPerMana);
        if ( manaQty > 0 )
            this.battleMap.getAttackManager().getBattleController().gainMana(manaQty,
                this.getBlockingCenter().x, this.getBlockingCenter().y);

    }
}
