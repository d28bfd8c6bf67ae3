/*
 * Places a circular trigger region on the owner or its target and sends an affect-properties buff
 * to each entity the trigger fires for. Activate builds and registers the trigger and plays the
 * start and apply effects. UpdateAbility moves the region with the entity when AttachToParent is
 * set, and the trigger's removal callback marks the component Completed.
 */
using UnityEngine;
using EvtaDor.Messages;
namespace EvtaDor.Abilities {
  public class AbilityAffectPropertiesMultipleComp : AbilityComponent {

    private AffectPropertiesModel apModel;
    private GameTrigger gameTrigger;

    private GameTriggerRegionTileCircle triggerRegionCircle;
    private Point lastCell;
    private BattleMapGameEntity attachToEntity;

    

    public AbilityAffectPropertiesMultipleComp(AbilityModel model, AbilityBase parent)
      : base(model, parent) {
      apModel= BaseModel<AffectPropertiesModel>.FindByName(model.AffectProperties);
    }

    public override void Activate() {
      base.Activate();
      var unit = Parent.Parent.Owner;
      if (model.Self) {
        attachToEntity = unit;
      } else if (unit.getTargetSys().isTargetPresent()) {
        attachToEntity = unit.getTargetSys().getTarget();
      } else {
        State = AbilityBase.EState.Inactive;
        return;
      }

      var info = model.TriggerInfo();
      gameTrigger = unit.battleMap.map.getTriggerFactory().createGameTrigger(info, attachToEntity.cell, 1, 1, GameTriggerRegion.Shape.Circular);
      gameTrigger.OnTrigger += onTriggerHandler;
      gameTrigger.OnRemoveTrigger += onRemoveTrigger;
      lastCell = attachToEntity.cell;
      // The cast expects the factory to return a tile-circle region for the Circular shape; the
      // reference is kept so the region can be recentered later.
      triggerRegionCircle = (GameTriggerRegionTileCircle)gameTrigger.getGameTriggerRegion();
      unit.battleMap.map.registerGameTrigger(gameTrigger);
      
      var center = unit.getBlockingCenter();
      var args = new EffectArgs { 
            { EffKey.origin_x, center.x },
            { EffKey.origin_y, center.y },
            { EffKey.radius, model.Radius },
            { EffKey.duration, model.DurationActive },
            
          };
      if (model.AttachToParent) {
        args.Add(EffKey.attach_to_parent, unit.getID());
      }
      

      Locator.getEffectSys().playEffect(model.StartEffect, args);

      // Only the apply effect gets the changed duration: DurationActive 0 and BuffTime 5 give it a
      // duration of 5.
      if (model.DurationActive == 0 && model.BuffTime > 0.0f) {
        args[EffKey.duration] = model.BuffTime;
      }

      Locator.getEffectSys().playEffect(model.ApplyEffect, args);
      

      State = AbilityBase.EState.Running;
    }

    public override AbilityBase.EState UpdateAbility() {
      if (model.AttachToParent) {
        // A non-self target must stay targetable; once it is not, the trigger is queued for
        // removal and the component goes Inactive, which the parent still counts as running for
        // that tick only.
        if (model.Self || (!model.Self && attachToEntity.isTargetable())) {
          if (attachToEntity.cell.x != lastCell.x || attachToEntity.cell.y != lastCell.y) {
            triggerRegionCircle.set(attachToEntity.getBlockingCenterCell(), attachToEntity.width, attachToEntity.height, 0, model.Radius);
            lastCell = attachToEntity.cell;
          }
        } else {
          gameTrigger.setToBeRemovedFromGame();
          State = AbilityBase.EState.Inactive;
        }
      } else {
        // Without AttachToParent the region stays where it was made and the component completes on
        // its first update, while the registered trigger keeps running.
        State = AbilityBase.EState.Completed;
      }
      return State;
    }

    



    private void onRemoveTrigger() {
      State = AbilityBase.EState.Completed;
    }

    private void onTriggerHandler(BattleMapGameEntity mapGameEntity) {
      SingletonMono<MessageDispatcher>.Instance.DispatchMsg(0, 0, mapGameEntity.getID(), 
        MessageType.Msg_NewAffectProperties, new EntityBuff(apModel, model, mapGameEntity.getID()), true);
    }
  }
}
