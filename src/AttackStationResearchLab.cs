/*
 * A serializable class with only an empty constructor and no state.
 */
using System;

[System.Serializable]
public class AttackStationResearchLab
{
	public AttackStationResearchLab()
	{

	}
}
