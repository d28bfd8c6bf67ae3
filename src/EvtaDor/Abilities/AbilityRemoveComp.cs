/*
 * Asks the owner, by message, to remove the affect properties of the ability model named in
 * AbilityClassTarget, plays the apply effect tagged with the owner id and completes during
 * Activate.
 */
using UnityEngine;
using EvtaDor.Messages;
namespace EvtaDor.Abilities {
  public class AbilityRemoveComp : AbilityComponent {

    private AbilityModel abilityToReset;


    public AbilityRemoveComp(AbilityModel model, AbilityBase parent)
      : base(model, parent) {
      // Looked up once at construction; only its AffectProperties name is sent.
      abilityToReset = BaseModel<AbilityModel>.FindByName(model.AbilityClassTarget);
    }

    public override void Activate() {
      base.Activate();
      SingletonMono<MessageDispatcher>.Instance.DispatchMsg(0, 0, Parent.Parent.Owner.getID(), MessageType.Msg_RemoveAffectProperties, abilityToReset.AffectProperties);
      State = AbilityBase.EState.Completed;
      Locator.getEffectSys().playEffect(model.ApplyEffect, new EffectArgs { { EffKey.owner_id, Parent.Parent.Owner.getID() } });
    }


    public override AbilityBase.EState UpdateAbility() {
      return State;
    }

  }
}
