/*
 * Serializable pair of a unit type and that squad's unit level.
 */
using UnityEngine;

[System.Serializable]
public class DebugSquadsInfo {
	public TID unitType;
	public int unitsLevel;
}
