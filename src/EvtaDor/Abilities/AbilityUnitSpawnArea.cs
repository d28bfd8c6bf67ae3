/*
 * Spawns units around the entities caught by a circular trigger placed on the owner or its target.
 * The trigger handler queues the cell of each hit entity, or only of the owner's children when
 * AffectEntityChild is set. process follows the attached entity when AttachToParent is set and
 * spawns a batch at one queued cell per call. The ability completes once the trigger is removed
 * and the queue is empty.
 */
using EvtaDor.Messages;
using System.Collections.Generic;
using UnityEngine;

namespace EvtaDor.Abilities {
  public class AbilityUnitSpawnArea : AbilitySimple {

    private GameTrigger gameTrigger;
    private GameTriggerRegionTileCircle triggerRegionCircle;
    private Point lastCell;
    private BattleMapGameEntity attachToEntity;
    private UnitSpawnerHelper unitSpawnerHelper;

    private LinkedList<Point> spawnCells;
    private bool triggerCompleted;
    private bool hasStartEffect;
    private EffectArgs args;

    public AbilityUnitSpawnArea(Unit owner, AbilityModel abModel) 
      : base(owner, abModel) {
      spawnCells = new LinkedList<Point>();
      // The start effect arguments are built once, with the spawn duration, and shared by every
      // spawned unit.
      hasStartEffect = abModel.UnitSpawnStartEffect != string.Empty;
      if (hasStartEffect) {
        args = new EffectArgs { { EffKey.duration, abilityModel.SpawnUnitDuration } };
      }
    }
    public override void activate() {
      if (abilityModel.Self) {
        attachToEntity = owner;
      } else if (owner.getTargetSys().isTargetPresent()) {
        attachToEntity = owner.getTargetSys().getTarget();
      } else {
        // Without Self and with no target present there is nothing to attach to, so the ability
        // fails before any trigger exists.
        status = AbilityStatus.failed;
        return;
      }
      
      var info = abilityModel.TriggerInfo();
      gameTrigger = owner.battleMap.map.getTriggerFactory().createGameTrigger(info, attachToEntity.cell, 1, 1, GameTriggerRegion.Shape.Circular);
      gameTrigger.OnTrigger += onTriggerHandler;
      gameTrigger.OnRemoveTrigger += onRemoveTrigger;
      lastCell = attachToEntity.cell;
      triggerRegionCircle = (GameTriggerRegionTileCircle)gameTrigger.getGameTriggerRegion();
      owner.battleMap.map.registerGameTrigger(gameTrigger);
  
      unitSpawnerHelper = new UnitSpawnerHelper(abilityModel.SpawnUnit, abilityModel.SpawnUnitLevel, abilityModel.SpawnUnitDuration, owner);
      Locator.getEffectSys().playEffect(abilityModel.ApplyEffect);
      status = AbilityStatus.active;

    
    }

    public override AbilityStatus process() {
      activateIfInactive();
      if (status == AbilityStatus.active) {
        if (abilityModel.AttachToParent) {
          // Losing a non-self target queues the trigger for removal and fails the ability; cells
          // still queued are not spawned.
          if (abilityModel.Self || (!abilityModel.Self && attachToEntity.isTargetable())) {
            if (attachToEntity.cell.x != lastCell.x || attachToEntity.cell.y != lastCell.y) {
              triggerRegionCircle.set(attachToEntity.getBlockingCenterCell(), attachToEntity.width, attachToEntity.height, 0, abilityModel.Radius);
              lastCell = attachToEntity.cell;
            }
            spawnNextToCells();
            checkIfCompleted();
          } else {
            gameTrigger.setToBeRemovedFromGame();
            status = AbilityStatus.failed;
          }
        } else {
          spawnNextToCells();
          checkIfCompleted();
        }
      }
      
      return status;
    }

    private void checkIfCompleted() {
      // Both checks are needed: the trigger can add cells until it is removed, and cells queued
      // before removal still get spawned.
      if (triggerCompleted && spawnCells.Count == 0) {
        status = AbilityStatus.completed;
      }
    }

    private void spawnNextToCells() {
      if (spawnCells.Count > 0) {
        var node = spawnCells.First;
        // The batch is capped by the room left under SpawnMaxAlive: SpawnMaxUnits 3, SpawnMaxAlive
        // 5 and ChildSpawnCount 4 give min(3, 1) = 1; with ChildSpawnCount 6 it is 0.
        int count = Mathf.Min(abilityModel.SpawnMaxUnits, Mathf.Max(0, abilityModel.SpawnMaxAlive - owner.ChildSpawnCount));
        unitSpawnerHelper.init(node.Value, count);
        Unit unit;
        while (unitSpawnerHelper.spawnUnit(out unit)) {
          if (hasStartEffect) {
            unit.spriteActionTool.addAction(abilityModel.UnitSpawnStartEffect, args);
          }
        }

        // One cell is consumed per process call, so many trigger hits are spread over several
        // frames.
        spawnCells.RemoveFirst();
      }
    }

    public override void terminate() {
      if (gameTrigger != null) {
        // Handlers are detached before the removal request, so later trigger events no longer
        // reach this ability; the flag and queue are cleared so a new activation starts empty.
        gameTrigger.OnTrigger -= onTriggerHandler;
        gameTrigger.OnRemoveTrigger -= onRemoveTrigger;
        gameTrigger.setToBeRemovedFromGame();
        gameTrigger = null;
      }
      triggerCompleted = false;
      spawnCells.Clear();
      status = AbilityStatus.terminated;
    }

    private void onRemoveTrigger() {
      triggerCompleted = true;
    }

    private void onTriggerHandler(BattleMapGameEntity mapGameEntity) {
      if (abilityModel.AffectEntityChild) {
        Unit unit = (Unit)mapGameEntity;
        if (unit.Parent != null && unit.Parent.getID() == owner.getID()) {
          spawnCells.AddLast(mapGameEntity.cell);
        }
      } else {
        spawnCells.AddLast(mapGameEntity.cell);
      }
    }

  }
}
