/*
 * A simple ability that registers a circular trigger at the owner's cell, plays the apply effect
 * and sends a blank message to each entity the trigger fires for; it completes when the trigger is
 * removed from the game.
 */
using EvtaDor.Messages;
using System;
using UnityEngine;
namespace EvtaDor.Abilities {

  public class AbilityUnitRevive : AbilitySimple {

    private GameTrigger gameTrigger;

    public AbilityUnitRevive(Unit owner, AbilityModel abModel) 
      : base(owner, abModel) {

      throw new NotImplementedException(" Ability revive is not implemented!");
    }
    public override void activate() {
      // The trigger is built lazily and reused across activations until its removal callback
      // clears it, but it is registered with the map on every activation.
      if (gameTrigger == null ) {
        createTrigger();
      }

      status = AbilityStatus.active;
      owner.battleMap.map.registerGameTrigger(gameTrigger);
      Locator.getEffectSys().playEffect(abilityModel.ApplyEffect);
    }

    public override AbilityStatus process() {
      activateIfInactive();
      return status;
    }

    public override void terminate() {
      status = AbilityStatus.terminated;
    }

    private void createTrigger() {
      var info = abilityModel.TriggerInfo();
      gameTrigger = owner.battleMap.map.getTriggerFactory().createGameTrigger(info, owner.cell, 1, 1, GameTriggerRegion.Shape.Circular);
      gameTrigger.OnTrigger += onTriggerHandler;
      gameTrigger.OnRemoveTrigger += onRemoveTrigger;
    }

    private void onRemoveTrigger() {
      gameTrigger = null;
      status = AbilityStatus.completed;
    }

    private void onTriggerHandler(BattleMapGameEntity mapGameEntity) {
      SingletonMono<MessageDispatcher>.Instance.DispatchMsg(0, 0, mapGameEntity.getID(), MessageType.Msg_Blank, null, true);
      
    }

  }
}
