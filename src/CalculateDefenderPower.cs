/*
 * Adds up DebugDefensePowerPoints over every building and trap of the persistent defender,
 * returning 0 when there are none. The result is a plain sum with no weighting.
 */
using System.Collections.Generic;

public class CalculateDefenderPower
{
	public CalculateDefenderPower()
	{
	}

	public float calculatePower()
	{
		float power = 0f;
		List<Building> buildings = Singleton<DataPersistent>.Instance.getDefender().getEntitties().getBuildings();
		for (int i = 0; i < buildings.Count; i++)
		{
			power += buildings[i].buildingModel.DebugDefensePowerPoints;
		}
		List<Trap> traps = Singleton<DataPersistent>.Instance.getDefender().getEntitties().getTraps();
		for (int j = 0; j < traps.Count; j++)
		{
			power += traps[j].trapModel.DebugDefensePowerPoints;
		}
		return power;
	}
}
