/*
 * Summons a unit pair that attacks buildings near the spell. init spawns the units beside the
 * spell cell and resets the leader's brain to only wait, attack-target and end-battle evaluators.
 * onTriggerHandler collects every non-wall entity the trigger reports as a building. On trigger
 * removal, those buildings are sorted by squared distance to the spell cell and the unit is sent
 * at the nearest enabled one, moving to the next each time its target becomes disabled. When none
 * remain, the unit is sent a delayed lethal Msg_TakeHitPoints. If DestroyWhenSpawnUnitDies is set,
 * the unit's removal makes the spell send itself a delayed Msg_DestroyEntity, which removes it
 * from the player's entities.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using EvtaDor.Messages;

public class SingleUnitSpell : Spell
{
    private System.Random rand;
    private UnitModel firstUnitModel;
    /// <summary>
    /// Chooses the spawn direction, from 0 to 3; it is advanced modulo 4 after each spawnUnit call.
    /// </summary>
    private int spawnSide;
    /// <summary>
    /// Holds the unit created in the last spawn loop iteration; brain setup, targeting and the
    /// removal check all use this one.
    /// </summary>
    public Unit Unit;
    /// <summary>
    /// Candidate targets; index 0 is always the current target once targeting starts.
    /// </summary>
    List<Building> buildingsInRange;

    public SingleUnitSpell()
        : base()
    {
    }

    public override bool init(BattleMap world, SpellModel spellModel, Player p,
        Point centerCell, BattleMapGameEntity entityTarget, GameTrigger gameTrigger)
    {
        base.init(world, spellModel, p, centerCell, entityTarget, gameTrigger);

        // Must be resolved before spawnUnit, which reads IsFlying, JumpWalls and DeployEffect from
        // it.
        this.firstUnitModel = UnitModel.FindByName(spellModel.Unit, spellModel.UnitLevel);

        this.buildingsInRange = new List<Building>(8);
        // Must run before the brain setup below, because it assigns this.Unit.
        spawnUnit();

        // Existing subgoals and evaluators are dropped first, so only the three evaluators added
        // next drive the unit.
        this.Unit.getBrain().removeAllSubgoals();
        this.Unit.getBrain().GoalEvaluators.Clear();
        this.Unit.getBrain().GoalEvaluators.Add(new WaitStaticGoalEvaluator(0.0f));
        this.Unit.getBrain().GoalEvaluators.Add(new AttackTargetGoalEvaluator(0.0f));
        this.Unit.getBrain().GoalEvaluators.Add(new EndBattleGoalEvaluator(0.0f));

        return true;
    }

    protected override void onTriggerHandler(BattleMapGameEntity mapGameEntity)
    {
        base.onTriggerHandler(mapGameEntity);
        TID tid = mapGameEntity.getCommonModel().getTID();
        // Walls are excluded. Every other reported entity is cast to Building, so the trigger is
        // expected to report only buildings.
        if (tid != TID.TID_BUILDING_WALL && tid != TID.TID_BUILDING_STONE_WALL)
        {
            this.buildingsInRange.Add((Building)mapGameEntity);
        }
    }

    protected override void onRemoveTrigger()
    {
        base.onRemoveTrigger();
        // order list
        this.buildingsInRange.Sort(qm);
        this.SetNextTarget();
    }
    private void SetNextTarget()
    {
        // Discards targets that were disabled before their turn came.
        while (this.buildingsInRange.Count > 0 && this.buildingsInRange[0].state == BattleMapGameEntity.Status.disabled) {
           this.buildingsInRange.RemoveAt(0);
        }
        if (this.buildingsInRange.Count > 0)
        {
            this.Unit.getTargetSys().setTarget(this.buildingsInRange[0], true);
            this.Unit.getBrain().addGoalAttackTarget();
            // Subscribes to the current target only; OnBuildingStateChanged unsubscribes and
            // advances when it is disabled.
            this.buildingsInRange[0].OnStateChanged += this.OnBuildingStateChanged;
        }
        else if(!this.Unit.isDead()) {
            // Kills the unit with maximum damage, three time units later, once no enabled building
            // is left.
            SingletonMono<MessageDispatcher>.Instance.DispatchMsg(
                3,         // time duration of message (or has time passed) matchs the added bullet time. 
                this.id, 
                this.Unit.getID(), 
                MessageType.Msg_TakeHitPoints, 
                int.MaxValue);
        }
    }

    void OnBuildingStateChanged(BattleMapGameEntity.Status state)
    {
        if (state == BattleMapGameEntity.Status.disabled)
        {
            // Relies on the disabled building still sitting at index 0; SetNextTarget then prunes
            // it.
            this.buildingsInRange[0].OnStateChanged -= this.OnBuildingStateChanged;
            this.Unit.getBrain().removeAllSubgoals();
            this.SetNextTarget();
        }
    }

    private void spawnUnit()
    {
        Point offset;
        // The offset is mirrored by spawnSide: side 1 negates both axes, side 2 only x, and side 3
        // only y.
        offset = new Point();
        if (this.spawnSide == 0)
        {
        }
        if (this.spawnSide == 1)
        {
            offset.x = -offset.x;
            offset.y = -offset.y;
        }
        if (this.spawnSide == 2)
        {
            offset.x = -offset.x;
        }
        if (this.spawnSide == 3)
        {
            offset.y = -offset.y;
        }
        Point spawnCell = this.cell + offset;
        Point spawnCellNavCoords = spawnCell.gridSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
        // Falls back to the spell cell when the candidate is outside the battle grid or the
        // hierarchical nav grid, or when its nav cell holds value 1.
        if (!GridExtensions.validCell(spawnCell.x, spawnCell.y, Constants.BATTLE_MAP_GRID_SPACE.numCols, Constants.BATTLE_MAP_GRID_SPACE.numRows)
            ||
            !GridExtensions.validCell(spawnCellNavCoords.x, spawnCellNavCoords.y, this.battleMap.map.hrchyNavGrid.nCols, this.battleMap.map.hrchyNavGrid.nRows)
            ||
            this.battleMap.map.hrchyNavGrid.isValue(spawnCellNavCoords.x, spawnCellNavCoords.y, 1)
            )
        {
            spawnCell = this.cell;
        }
        Vector2 spawnPoint = spawnCell.gridSpaceToWorldSpace(Constants.BATTLE_MAP_GRID_SPACE);
        // On an obstructed point, the code first tries a spot outside the building's rect, then
        // steps the cell diagonally by spawnSide until it is clear. The steps are +x+y for side 0,
        // -x-y for side 1, -x+y for side 2 and +x-y for side 3.
        if(this.battleMap.isPointObstructed(spawnPoint, false, this.firstUnitModel.IsFlying, this.firstUnitModel.JumpWalls))
        {
            Building b = this.battleMap.getBuildingAt(spawnPoint, 1);
            if(b.findPosOutsideEntityRect(1f, ref spawnPoint, spawnPoint, false, this.firstUnitModel.IsFlying, this.firstUnitModel.JumpWalls)) {
                spawnCell = spawnPoint.worldSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE);
            }
            spawnPoint = spawnCell.gridSpaceToWorldSpace(Constants.BATTLE_MAP_GRID_SPACE);

            while (this.battleMap.isPointObstructed(spawnPoint, false, this.firstUnitModel.IsFlying, this.firstUnitModel.JumpWalls))
            {
                if (this.spawnSide == 0)
                {
                    spawnCell.x++;
                    spawnCell.y++;
                }
                if (this.spawnSide == 1)
                {
                    spawnCell.x--;
                    spawnCell.y--;
                }
                if (this.spawnSide == 2)
                {
                    spawnCell.x--;
                    spawnCell.y++;
                }
                if (this.spawnSide == 3)
                {
                    spawnCell.x++;
                    spawnCell.y--;
                }
                spawnPoint = spawnCell.gridSpaceToWorldSpace(Constants.BATTLE_MAP_GRID_SPACE);
            }
            
        }

        // Both units share one formation id; the second setFormationProps argument is true only
        // for the first unit.
        int formationID = AdminID.getNextValidID();
        for (int j = 0; j < 2; j++)
        {
            this.Unit = SingletonMono<BattleMap>.Instance.create(this.firstUnitModel, Singleton<DataPersistent>.Instance.getMainPlayer(),
                AdminID.getNextValidUnitBattleID(), true, true, true);
            this.Unit.setFormationProps(formationID, j==0, 1);
            this.Unit.spawn(spawnCell);
            // Subscribes once, on the first iteration, but OnUnitRemoved compares against
            // this.Unit as it is when the event fires.
            if (j == 0 && this.spellModel.DestroyWhenSpawnUnitDies)
            {
                this.player.getEntitties().OnUnitRemoved += this.OnUnitRemoved;
            }
        }
        Locator.getEffectSys().playEffect(this.firstUnitModel.DeployEffect, null, false);
        // Wraps the side around, for example from 3 back to 0.
        this.spawnSide = (this.spawnSide += 1) % 4;
    }
    void OnUnitRemoved(Unit unit)
    {
        if(unit.getID() == this.Unit.getID())
        {
            this.player.getEntitties().OnUnitRemoved -= this.OnUnitRemoved;
            SingletonMono<MessageDispatcher>.Instance.DispatchMsg(
                3,         // time duration of message
                this.id, 
                this.id, 
                MessageType.Msg_DestroyEntity, 
                null);
        }
    }

    public override bool handleMessage(Telegram msg)
    {
        bool success = base.handleMessage(msg);
        // Msg_DestroyEntity is handled here only when the base class did not handle it; the base
        // handles only Msg_YouKillMe.
        if (!success && msg.msg == MessageType.Msg_DestroyEntity)
        {
            this.player.getEntitties().remove(this);
            success = true;
        }
        return success;
    }

    public override void destroy()
    {
        base.destroy();
    }

    int qm(Building b1, Building b2)
    {
        // Squared grid distance, so a building centered 3 columns and 4 rows away scores 25.
        int d1 = b1.getBlockingCenterCell().distSq(this.cell);
        int d2 = b2.getBlockingCenterCell().distSq(this.cell);
        return d1.CompareTo(d2);
    }
}
