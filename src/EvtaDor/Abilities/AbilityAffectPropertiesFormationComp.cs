/*
 * Applies an affect-properties buff once, on activation, to the owning unit and, when Childs is
 * set, to every unit of the same player that shares its formation or has it as Parent. It then
 * plays the apply effect and finishes at once, so it does no per-frame work.
 */
using UnityEngine;
using EvtaDor.Messages;

namespace EvtaDor.Abilities {
  public class AbilityAffectPropertiesFormationComp : AbilityComponent {


    private AffectPropertiesModel apModel;
    

    private GameTrigger gameTrigger;
    
    private GameTriggerRegionTileCircle triggerRegionCircle;
    private Point lastCell;
    private BattleMapGameEntity attachToEntity;

    
    public AbilityAffectPropertiesFormationComp(AbilityModel model, AbilityBase parent)
      : base(model, parent) {
      // Resolved once from the model's AffectProperties name and reused for every buff this
      // component sends.
      apModel = BaseModel<AffectPropertiesModel>.FindByName(model.AffectProperties);
    }

    public override void Activate() {
      base.Activate();
      var unit = Parent.Parent.Owner;
      // Without Self and with no target present, the component stays Inactive and sends nothing,
      // so the parent does not count it as running.
      if (model.Self) {
        attachToEntity = unit;
      } else if (unit.getTargetSys().isTargetPresent()) {
        attachToEntity = unit.getTargetSys().getTarget();
      } else {
        State = AbilityBase.EState.Inactive;
        return;
      }

      if (model.Self) {
        SingletonMono<MessageDispatcher>.Instance.DispatchMsg(0, 0, unit.getID(), MessageType.Msg_NewAffectProperties, 
          new EntityBuff(apModel, model, unit.getID()), true);
      }
      if (model.Childs) {
        var units = unit.player.getEntitties().getUnits();
        for (int i = 0; i < units.Count; i++) {
          // Skipping the owner avoids a second buff when Self already sent one; with Self false
          // the owner still matches its own formation id and gets the buff through this loop.
          if (model.Self && units[i].getID() == unit.getID()) continue;
          if (units[i].getPathPlanner().formationId == unit.getPathPlanner().formationId || (units[i].Parent != null && units[i].Parent.getID() == unit.getID())) {
            SingletonMono<MessageDispatcher>.Instance.DispatchMsg(0, 0, units[i].getID(), MessageType.Msg_NewAffectProperties,
              new EntityBuff(apModel, model, units[i].getID()), true);
          }
        }
      }
      Locator.getEffectSys().playEffect(model.ApplyEffect);

      // Completed straight away, so the parent's update loop never calls UpdateAbility here.
      State = AbilityBase.EState.Completed;
      
    }

    public override AbilityBase.EState UpdateAbility() {

      return State;
    }



    
  }
}
