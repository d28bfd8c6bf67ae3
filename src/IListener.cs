/// <summary>
/// Registers and unregisters building-controller callbacks, each typed by a delegate nested in
/// BuildingControllerListeners, in add/remove pairs for can-build, left-in-a-right-position,
/// selection, and the start and finish of upgrade, remove and repair. Only the can-build,
/// left-in-a-right-position and selected add methods take a priority, which defaults to 1; the
/// other add methods take just the listener. Removal passes the listener to the matching remove
/// method. Alongside the interface, NodeEnumerations sets Invalid_Node_Indx to -1, and the
/// byte-backed ObjectEnumerations lists wall, bot, waypoint, health, spawn point, weapon, obstacle
/// and door object types, numbered from 0 in declared order.
/// </summary>
public interface IListener
{
	void addCanBuildListener (BuildingControllerListeners.CanBuildListener newListener, int priority = 1);
	
	void removeCanBuildListener (BuildingControllerListeners.CanBuildListener listener);
	
	void addBuildingLeftInARightPositionListener (BuildingControllerListeners.BuildingLeftInARightPosition newListener, int priority = 1);
	
	void removeBuildingLeftInARightPositionListener (BuildingControllerListeners.BuildingLeftInARightPosition newListener);
	
	//selection
	void addSelectedListener (BuildingControllerListeners.SelectedListener newListener, int priority = 1);
	
	void removeSelectedListener (BuildingControllerListeners.SelectedListener listener);
	
	//upgrade
	void addStartUpgradeListener (BuildingControllerListeners.StartUpgradeListener newListener);
	
	void removeStartUpgradeListener (BuildingControllerListeners.StartUpgradeListener listener);
	
	void addFinishUpgradeListener (BuildingControllerListeners.FinishUpgradeListener newListener);
	
	void removeFinishUpgradeListener (BuildingControllerListeners.FinishUpgradeListener listener);	
	
	//remove 
	void addStartRemoveListener (BuildingControllerListeners.StartRemoveListener newListener);
	
	void removeStartRemoveListener (BuildingControllerListeners.StartRemoveListener listener);

	void addFinishRemoveListener (BuildingControllerListeners.FinishRemoveListener listener);
	
	void removeFinishRemoveListener (BuildingControllerListeners.FinishRemoveListener listener);
	
	//repair
	void addStartRepairListener (BuildingControllerListeners.StartRepairListener newListener);
	
	void removeStartRepairListener (BuildingControllerListeners.StartRepairListener listener);
	
	void addFinishRepairListener (BuildingControllerListeners.FinishRepairListener listener);
	
	void removeFinishRepairListener (BuildingControllerListeners.FinishRepairListener listener);	
}

public enum NodeEnumerations
{
	Invalid_Node_Indx = -1
};

public enum ObjectEnumerations : byte
{
	type_wall,
	type_bot,
	type_unused,
	type_waypoint,

	type_health,
	type_spawn_point,

	type_weapon_sword,
	type_rail_gun,
	type_rocket_launcher,
	type_shotgun,
	type_blaster,

	type_obstacle,
	type_sliding_door,
	type_door_trigger,
	type_weapon_arch
}
