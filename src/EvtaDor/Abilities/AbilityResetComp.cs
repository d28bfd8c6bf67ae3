/*
 * Sends the owner a reset message for the affect properties of the ability model named in
 * AbilityClassTarget and completes during Activate, with no effect played.
 */
using UnityEngine;
using EvtaDor.Messages;
namespace EvtaDor.Abilities {
  public class AbilityResetComp : AbilityComponent {

    private AbilityModel abilityToReset;
   

    public AbilityResetComp(AbilityModel model, AbilityBase parent)
      : base(model, parent) {

      // Resolved once here and reused on every activation.
      abilityToReset = BaseModel<AbilityModel>.FindByName(model.AbilityClassTarget);
    }

    public override void Activate() {
      base.Activate();
      SingletonMono<MessageDispatcher>.Instance.DispatchMsg(0, 0, Parent.Parent.Owner.getID(), MessageType.Msg_ResetAffectProperties, abilityToReset.AffectProperties);
      State = AbilityBase.EState.Completed;
    }


    public override AbilityBase.EState UpdateAbility() {
      return State;
    }

  }
}
