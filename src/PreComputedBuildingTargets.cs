using UnityEngine;
using EvtaDor.Building;

public class PreComputedBuildingTargets
{
	public PreComputedBuildingTargets()
	{
	}
}
