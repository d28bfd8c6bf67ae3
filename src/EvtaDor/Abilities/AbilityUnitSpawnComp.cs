/*
 * Spawns up to two kinds of units around the owner or its target after a delay. Activate picks the
 * spawn cell and starts the countdown. UpdateAbility builds the spawner helpers when the delay
 * runs out, then asks them each frame for the next unit and completes once they report Done.
 */
using UnityEngine;
using EvtaDor.Messages;
namespace EvtaDor.Abilities {
  public class AbilityUnitSpawnComp : AbilityComponent {


    private UnitSpawnerHelper unitSpawnerHelper;
    private UnitSpawnerHelper unitSpawnerHelper2;
    private Point cell;
    private bool hasStartEffect;
    private EffectArgs args;
    private float delay;
    private bool hasSecondUnit;
    public AbilityUnitSpawnComp(AbilityModel model, AbilityBase parent)
      : base(model, parent) {
      hasStartEffect = model.UnitSpawnStartEffect != string.Empty;
      if (hasStartEffect) {
        args = new EffectArgs { { EffKey.duration, model.SpawnUnitDuration } };
      }
    }

    public override void Activate() {
      var unit = Parent.Parent.Owner;
      if (model.Self) {
        cell = unit.cell;
      } else if (unit.getTargetSys().isTargetPresent()) {
        cell = (unit.getTargetSys().getTarget()).getBlockingCenterCell();
      } else {
        // Unlike the base Activate, this sets Running itself, and only once a cell is found.
        State = AbilityBase.EState.Inactive;
        return;
      }

      delay = model.Delay;
      

      State = AbilityBase.EState.Running;
    }

    public override AbilityBase.EState UpdateAbility() {

      if (delay >= 0f) {
        delay -= Time.deltaTime;
        if (delay <= 0f) {
          // Setting -1 stops the countdown branch from running again; with Delay 0 the helpers are
          // built on the first update and spawning starts on the next.
          delay = -1f;
          // Each helper's count is capped once, when the delay ends: SpawnMaxUnits 4,
          // SpawnMaxAlive 6 and ChildSpawnCount 3 give min(4, 3) = 3 for each helper.
          unitSpawnerHelper = new UnitSpawnerHelper(model.SpawnUnit, model.SpawnUnitLevel, 
            Mathf.Min(model.SpawnMaxUnits, Mathf.Max(0, model.SpawnMaxAlive - Parent.Parent.Owner.ChildSpawnCount)), 
            model.SpawnUnitDuration, cell, model.SpawnUnitInterval, Parent.Parent.Owner);
          unitSpawnerHelper.AddOffset = true;
          unitSpawnerHelper.ApplyRandomStartOrder();
          unitSpawnerHelper.Parent = Parent.Parent.Owner;

          hasSecondUnit = !string.IsNullOrEmpty(model.SpawnUnit2);
          if (hasSecondUnit) {
            unitSpawnerHelper2 = new UnitSpawnerHelper(model.SpawnUnit2, model.SpawnUnitLevel2, 
              Mathf.Min(model.SpawnMaxUnits, Mathf.Max(0, model.SpawnMaxAlive - Parent.Parent.Owner.ChildSpawnCount)), 
              model.SpawnUnitDuration, cell, model.SpawnUnitInterval, Parent.Parent.Owner);
            unitSpawnerHelper2.AddOffset = true;
            unitSpawnerHelper2.ApplyRandomStartOrder();
            unitSpawnerHelper2.Parent = Parent.Parent.Owner;
          }

          Locator.getEffectSys().playEffect(model.ApplyEffect);
        }
        return State;
      }
      

      Unit spawned;
      var unit = Parent.Parent.Owner;
      UnitSpawnerHelper.State state;
      if (model.SpawnUnitFixedPos) {
        state = unitSpawnerHelper.spawnUnit(out spawned, Time.deltaTime);
        if (hasSecondUnit) {
          var state2 = unitSpawnerHelper2.spawnUnit(out spawned, Time.deltaTime);
          // The combined state is Done only when both helpers are Done; while the first is still
          // working, its state is kept.
          if (state == UnitSpawnerHelper.State.Done) {
            state = state2;
          }
        }

      } else {
        // Without a fixed position the cell is refreshed every frame; if the target is gone, the
        // last cell is kept.
        if (model.Self) {
          cell = unit.cell;
        } else if (unit.getTargetSys().isTargetPresent()) {
          cell = (unit.getTargetSys().getTarget()).getBlockingCenterCell();
        }
        
        state = unitSpawnerHelper.spawnUnit(out spawned, Time.deltaTime, cell);
        if (hasSecondUnit) {
          // The first helper's unit gets its start effect here, before the second spawn call
          // reuses the same out variable.
          if (hasStartEffect && spawned != null) {
            spawned.spriteActionTool.addAction(model.UnitSpawnStartEffect, args);
          }
          var state2 = unitSpawnerHelper2.spawnUnit(out spawned, Time.deltaTime, cell);
          if (state == UnitSpawnerHelper.State.Done) {
            state = state2;
          }
        }

        
        if (hasStartEffect && spawned != null) {
          spawned.spriteActionTool.addAction(model.UnitSpawnStartEffect, args);
        }
      }
      
      if (state == UnitSpawnerHelper.State.Done) {
        State = AbilityBase.EState.Completed;
      }

      return State;
    }

    



  }
}
