/*
 * Makes detectable buildings inside a circular area undetectable for a spell's lifetime, then
 * detectable again. init registers the circle and schedules enableBuildingsDetection to run after
 * the spell's start delay plus its active duration. Until then, tryTrigger records each detectable
 * building touching the area and messages it to become undetectable. Units are ignored, and the
 * area is drawn only when trigger drawing is switched on in DebugConstants.
 */
using System.Collections.Generic;
using EvtaDor.Messages;

public class UndetectectableBuildingTrigger : LimitedLifeTimeTrigger {
    IList<Building> undetecBuildings;
    public UndetectectableBuildingTrigger():base() {
    }

    public bool init(BattleMap world, SpellModel spellModel, Point centerCell) {
        base.addCircularTileRegion(centerCell, 1, 1, 0, spellModel.Radius);
        // Scheduled for StartDelay + DurationActive from now; when it fires, it messages every
        // building collected so far.
        SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(),
                 spellModel.StartDelay + spellModel.DurationActive ,
                 new InvokeTimeFinish(enableBuildingsDetection), 1f, 1f);
        return true;
    }

    private void enableBuildingsDetection() {
        // The list is created only when the first building is caught, so it stays null and nothing
        // is sent if none were.
        if (undetecBuildings != null) {
            for (int i = 0; i < undetecBuildings.Count; i++) {
                SingletonMono<MessageDispatcher>.Instance.DispatchMsg(0, 0, undetecBuildings[i].getID(), MessageType.Msg_MakeBuildingDetectable, null);
            }
        }
    }

    public override void render() {
        if(SingletonMono<DebugConstants>.Instance.drawTriggers) {
            base.render();
        }
    }

    public override void tryTrigger(BattleMapGameEntity entity) {
        //do nothing
    }

    public override void tryTrigger(Building building) {
        // Only buildings that currently report themselves as detectable are checked against the
        // area.
        if(building.isDetectable()) {
            bool sthInTheNetWoow = isTouchingGameTrigger(building.getBlockingPivotCell(), building.cellsCollW, building.cellsCollH);
            if(sthInTheNetWoow) {
                if(undetecBuildings == null) {
                    undetecBuildings = new List<Building>();
                }
                undetecBuildings.Add(building);
                SingletonMono<MessageDispatcher>.Instance.DispatchMsg(0, 0, building.getID(), MessageType.Msg_MakeBuildingUndetectable, null);
            }
        }
    }
}
