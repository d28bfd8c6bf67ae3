/*
 * Serializable entry linking a building TID to its list of action button types.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class GUIBuildingButtonsINFO
{
	public TID typeBuilding;
	public List<GUIBuildingButtonsManager.TYPE_BUTTON> buttons;

}
