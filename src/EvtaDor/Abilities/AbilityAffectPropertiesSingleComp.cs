/*
 * Sends an affect-properties buff once, on activation, to the owner, its current target and the
 * units whose Parent is the owner, as the Self, Target and Childs flags select. It then plays the
 * apply effect tagged with the owner id and completes at once.
 */
using UnityEngine;
using EvtaDor.Messages;
namespace EvtaDor.Abilities {
  public class AbilityAffectPropertiesSingleComp : AbilityComponent {

    
    private AffectPropertiesModel apModel;
    

    
    public AbilityAffectPropertiesSingleComp(AbilityModel model, AbilityBase parent)
      : base(model, parent) {
      apModel = BaseModel<AffectPropertiesModel>.FindByName(model.AffectProperties);
    }

    public override void Activate() {
      base.Activate();
      var unit = Parent.Parent.Owner;
      if (model.Self) {
        SingletonMono<MessageDispatcher>.Instance.DispatchMsg(0, 0, unit.getID(), MessageType.Msg_NewAffectProperties,
          new EntityBuff(apModel, model, unit.getID()), true);
      }
      // With no target present this step is skipped; the buff sent to the target carries the
      // owner's id, while the other buffs carry the receiver's id.
      if (model.Target && unit.getTargetSys().isTargetPresent()) {
        SingletonMono<MessageDispatcher>.Instance.DispatchMsg(0, 0, unit.getTargetSys().getTarget().getID(), MessageType.Msg_NewAffectProperties, 
          new EntityBuff(apModel, model, unit.getID()), true);
      }
      if (model.Childs) {
        var units = unit.player.getEntitties().getUnits();
        for (int i = 0; i < units.Count; i++) {
          if (units[i].Parent != null && units[i].Parent.getID() == unit.getID()) {
            SingletonMono<MessageDispatcher>.Instance.DispatchMsg(0, 0, units[i].getID(), MessageType.Msg_NewAffectProperties,
              new EntityBuff(apModel, model, units[i].getID()), true);
          }
        }
      }


      Locator.getEffectSys().playEffect(model.ApplyEffect, new EffectArgs { { EffKey.owner_id, Parent.Parent.Owner.getID() } });

      // Completed immediately, so the parent never updates this component.
      State = AbilityBase.EState.Completed;
     
    }

    public override AbilityBase.EState UpdateAbility() {

      return State;
    }



 
  }
}
