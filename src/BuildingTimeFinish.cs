/*
 * Time-planner completion callback that has the building manager destroy its stored building when
 * the timer ends, and skips a null building.
 */
using UnityEngine;

public class BuildingTimeFinish : TimePlanner.ITimePlannerComplete {

    private Building _building;

    public BuildingTimeFinish(Building building) {
        _building = building;
    }

    public void onTimeComplete() {
        if (_building == null)
            return;
        
        Singleton<BuildingManager>.Instance.destroyEntity(_building);
    }
    
}
