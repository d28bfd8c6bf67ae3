/*
 * Debug switches of the game, set in the editor on the scene object (all off by default): what
 * the debug renderers draw, and filters for the tactical-point drawing (0 = no filter).
 */
using UnityEngine;

public class DebugConstants : SingletonMono<DebugConstants>
{
	// what is drawn on screen (only what the camera sees)
	public bool drawOnScreen;

	// battle entities
	public bool drawBuildingStateText;
	public bool drawBuildings;
	public bool drawBuildingsAttackRange;
	public bool drawBuildingsIDText;
	public bool drawBuildingsProjBezCurve;
	public bool drawHrchyDensity;
	public bool drawTriggers;
	public bool drawUnitPaths;
	public bool drawUnits;
	public bool drawWallDestroyed;

	// tactical points (TPS)
	public bool drawBuildingTacticalPointsIDs;
	public bool drawBuildingTacticalPointsNormIndexes;
	public bool drawTacticalAttUnitsPoints;
	public bool drawTacticalBuildingsPoints;
	public bool drawTacticalBuildingsPointsWalls;
	public bool drawTacticalDefUnitsPoints;
	public bool drawTacticalPoints;
	public bool drawUnitsTacticalPointsIDs;
	public bool drawUnitsTacticalPointsNormIndexes;

	// battle-map grids
	public bool drawHrchyNavGridBlockPoints;
	public bool drawHrchyNavGridLines;
	public bool drawHrchyNavGridPoints;
	public bool drawHrchyRangeGridBlockPoints;
	public bool drawHrchyRangeGridLines;
	public bool drawHrchyRangeGridPoints;
	public bool drawNavGridBlockPoints;
	public bool drawNavGridLines;
	public bool drawNavGridPoints;
	public bool drawSpawnProtectionAreaGridBlockPoints;
	public bool drawSpawnProtectionAreaGridLines;
	public bool drawSpawnProtectionAreaGridPoints;

	// big map grids
	public bool drawBigMapCellsNums;
	public bool drawBigMapL1CellId;
	public bool drawBigMapLOD1NavGridLines;
	public bool drawBigMapLOD1NavGridPoints;
	public bool drawBigMapLOD1NavGridPointsBlockPoints;
	public bool drawBigMapLOD2NavGridLines;
	public bool drawBigMapLOD2NavGridPoints;
	public bool drawBigMapLOD2NavGridPointsBlockPoints;
	public bool drawBigMapNavGridLines;
	public bool drawBigMapNavGridPoints;
	public bool drawBigMapSectorNavGridLines;
	public bool drawBigMapSectorNavGridPoints;
	public bool drawBigMapSectorNavGridPointsBlockPoints;

	// other
	public bool debugMana;
	public bool showLatency;
	// tactical-point drawing shows only points made for this owner size, range and target size
	public int ownerSize;
	public int ownerRange;
	public int targetSize;
}
