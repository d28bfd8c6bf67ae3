/*
 * Buckets buildings (static) and units (dynamic) into square world cells so collision queries only
 * look at nearby objects. A box around an object or query point is mapped to at most four cell
 * indices (x + y * cellsPerRow), packed at the front of the shared cellIds array and ended by
 * ID_EMPTY. Insert, remove and query all walk that array. Both cellIds and the found-object lists
 * are reused on every call, so a caller must use a result before making the next call.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpatialHashGrid {

	/// <summary>
	/// Reused by every getCellIds call, so each call overwrites the indices returned by the one
	/// before.
	/// </summary>
	int[]             cellIds = new int[4];
	const int         ID_EMPTY = -1;
	List<Unit>[]      dynamicCells;  //units
	List<Building>[]  staticCells;   //buildings
	int               cellsPerRow;
	int               cellsPerCol;
	float             cellSize;

	int               sizeInTilesCol;
	int               sizeInTilesRow;

	List<Unit>        foundUnitObjects;
	List<Building>    foundBuildingObjects;

	Color             debugColor = new Color (0.9f, 0.2f, 0.9f);
	Vector2           startPos;
	/// <summary>
	/// Scratch rectangle reused by every getCellIds call.
	/// </summary>
	Rectangle         rect;
	
	public SpatialHashGrid (float worldWidth, float worldHeight, float cellSize, Vector2 startPos) {

		this.cellSize = cellSize;
		// Truncated tile counts per cell, used only by hasStaticEntities.
		sizeInTilesCol = (int)(cellSize / Constants.TILE_SIZE_X);
		sizeInTilesRow = (int)(cellSize / Constants.TILE_SIZE_Y);

		// Rounded up so a partial cell at the edge still exists; a width of 95 with cellSize 10
		// gives 10 cells per row.
		cellsPerCol        = Mathf.CeilToInt(worldHeight / cellSize);
		cellsPerRow        = Mathf.CeilToInt(worldWidth / cellSize);
		this.startPos = startPos;
		
		int noOfCells = cellsPerRow * cellsPerCol;
		dynamicCells  = new List<Unit>[noOfCells];
		staticCells   = new List<Building>[noOfCells];
		
		for (int i = 0; i < noOfCells; i++) {
			dynamicCells [i] = new List<Unit> (10);
			staticCells  [i] = new List<Building> (3);
		}
		
		foundUnitObjects     = new List<Unit>(10);
		foundBuildingObjects = new List<Building>(3);

		rect = new Rectangle ();
	}

	public void insertStaticObject (Building obj) {
		
		int[] cellIds = getCellIds (obj);
		int i = 0;
		int cellId;

		// Valid indices are packed at the front, so the loop stops at the first ID_EMPTY or after
		// four entries.
		while (i <= 3 && (cellId = cellIds[i++]) != -1) {
			staticCells[cellId].Add (obj);
		}

	}
	
	
	public void insertDynamicObject (Unit obj) {
		
		int[] cellIds = getCellIds (obj);
		int i = 0;
		int cellId;
		while (i <= 3 && (cellId = cellIds[i++]) != -1) {
			dynamicCells[cellId].Add (obj);
		}
		
	}

	/// <summary>
	/// Removal recomputes cells from the current position, so it only finds the object in the cells
	/// it was inserted into if it has not moved since.
	/// </summary>
	public void removeDynamicObject (Unit obj) {

		int[] cellIds = getCellIds (obj);
		int i = 0, cellId;
		while (i <= 3 && (cellId = cellIds[i++]) != -1) {			
			dynamicCells [cellId].Remove (obj);
		}
	}

	public void removeStaticObject (Building obj) {
		int[] cellIds = getCellIds (obj);
		int i = 0;
		int cellId;

		while (i <= 3 && (cellId = cellIds[i++]) != -1) {
			staticCells[cellId].Remove (obj);
		}
	}


	public void clearDynamicCells () {
		int ln = dynamicCells.Length;
		for (int i = 0; i < ln; i++) {
			dynamicCells[i].Clear ();
		}
	}

	
	public void clearStaticCells () {
		int ln = staticCells.Length;
		for (int i = 0; i < ln; i++) {
			staticCells[i].Clear ();
		}
	}


	
	public List<Unit> getUnitColliders (Vector2 worldPos, Unit owner) {
		
		// Clearing reuses the same list, so an earlier returned list is emptied by this call.
		foundUnitObjects.Clear ();
		int[] cellIds = getCellIds(worldPos);
		int i = 0;
		int cellId;
		
		while (i <= 3 && (cellId = cellIds[i++]) != -1) {
			int ln = dynamicCells[cellId].Count;
			for (int j = 0; j < ln; j++) {
				Unit colliderObj = dynamicCells [cellId][j];
				// An object spanning several cells appears in each of them; the Contains check
				// keeps one copy, and the owner is left out.
				if (owner != colliderObj && !foundUnitObjects.Contains(colliderObj)){
					foundUnitObjects.Add (colliderObj);
				}
			}
		}
		
		return foundUnitObjects;
	}
	
	
	
	public List<Building> getBuildingColliders (Vector2 worldPos) {
		
		foundBuildingObjects.Clear ();
		int[] cellIds = getCellIds(worldPos);
		
		int i = 0;
		int cellId;
		while (i <= 3 && (cellId = cellIds[i++]) != -1) {
			int ln = staticCells[cellId].Count;
			for (int j = 0; j < ln; j++) {
				Building colliderObj = staticCells [cellId][j];
				if (!foundBuildingObjects.Contains(colliderObj)){
					foundBuildingObjects.Add (colliderObj);
				}
			}
		}
		
		return foundBuildingObjects;
	}

	public int[] getCellIds (BattleMapGameEntity obj){

		float rad = obj.getBoundingRadius ();
		// The box is built from the position and bounding radius; its corner cells are found
		// below.
		rect.set (obj.getPos().x - rad, obj.getPos().y - rad, rad, rad);
		
		// Columns and rows of the box edges relative to startPos. Example with startPos (0,0),
		// cellSize 10: bottomLeft.x 8 and width 5 give fromX 0 and toX 1, so the box spans two
		// columns.
		int fromX = Mathf.FloorToInt ((rect.bottomLeft.x - startPos.x) / cellSize);
		int fromY = Mathf.FloorToInt ((rect.bottomLeft.y - startPos.y) / cellSize);
		int toX = Mathf.FloorToInt ((rect.bottomLeft.x - startPos.x + rect.width) / cellSize);
		int toY = Mathf.FloorToInt ((rect.bottomLeft.y - startPos.y + rect.height) / cellSize);

		// Same cell in both axes: at most one index, or ID_EMPTY if it is outside the grid.
		if (fromX == toX && fromY == toY) {
			if (fromX >= 0 && fromX < cellsPerRow && fromY >= 0 && fromY < cellsPerCol)
				cellIds[0] = fromX + fromY * cellsPerRow;
			else
				cellIds[0] = ID_EMPTY;			
			cellIds[1] = ID_EMPTY;
			cellIds[2] = ID_EMPTY;
			cellIds[3] = ID_EMPTY;
		}else if (fromX == toX) {
			int c = 0; //valid cell counter
			
			if (fromX >= 0 && fromX < cellsPerRow){
				if (fromY >= 0 && fromY < cellsPerCol)
					cellIds[c++] = fromX + fromY * cellsPerRow;
				
				if (toY >= 0 && toY < cellsPerCol)
					cellIds[c++] = fromX + toY * cellsPerRow;
			}
			
			while (c <= 3) cellIds[c++] = ID_EMPTY;
			
		}else if (fromY == toY) {
			int c = 0; //valid cell counter
			
			if (fromY >= 0 && fromY < cellsPerCol){
				if (fromX >= 0 && fromX < cellsPerRow)
					cellIds[c++] = fromX + fromY * cellsPerRow;
				
				if (toX >= 0 && toX < cellsPerRow)
					cellIds[c++] = toX + fromY * cellsPerRow;
			}
			
			while (c <= 3) cellIds[c++] = ID_EMPTY;
			
		}else { //4 cells
			// Each of the four corners is kept only if in bounds; c counts valid entries so they
			// stay packed at the front.
			int c = 0; //valid cell counter
			
			int fromYrow = fromY * cellsPerRow;
			int toYrow = toY * cellsPerRow;
			
			if (fromX >= 0 && fromX < cellsPerRow && fromY >= 0 && fromY < cellsPerCol)
				cellIds[c++] = fromX + fromYrow;
			
			if (toX >= 0 && toX < cellsPerRow && fromY >= 0 && fromY < cellsPerCol)
				cellIds[c++] = toX + fromYrow;
			
			if (toX >= 0 && toX < cellsPerRow && toY >= 0 && toY < cellsPerCol)
				cellIds[c++] = toX + toYrow;
			
			if (fromX >= 0 && fromX < cellsPerRow && toY >= 0 && toY < cellsPerCol)
				cellIds[c++] = fromX + toYrow;
			
			while (c <= 3) cellIds[c++] = ID_EMPTY;
		}

		return cellIds;
	}

	public int[] getCellIds (Vector2 objPos, float objW, float objH){

		rect.set(objPos.x - objW, objPos.y - objH, objW, objH);
		
		int fromX = Mathf.FloorToInt((rect.bottomLeft.x - startPos.x) / cellSize);
		int fromY = Mathf.FloorToInt((rect.bottomLeft.y - startPos.y) / cellSize);
		int toX = Mathf.FloorToInt((rect.bottomLeft.x - startPos.x + rect.width) / cellSize);
		int toY = Mathf.FloorToInt((rect.bottomLeft.y - startPos.y + rect.height) / cellSize);
		
		if (fromX == toX && fromY == toY){
			if (fromX >= 0 && fromX < cellsPerRow && fromY >= 0 && fromY < cellsPerCol)
				cellIds[0] = fromX + fromY * cellsPerRow;
			else
				cellIds[0] = ID_EMPTY;			
			cellIds[1] = ID_EMPTY;
			cellIds[2] = ID_EMPTY;
			cellIds[3] = ID_EMPTY;
		}else if (fromX == toX){
			int c = 0; //valid cell counter
			
			if (fromX >= 0 && fromX < cellsPerRow){
				if (fromY >= 0 && fromY < cellsPerCol)
					cellIds[c++] = fromX + fromY * cellsPerRow;
				
				if (toY >= 0 && toY < cellsPerCol)
					cellIds[c++] = fromX + toY * cellsPerRow;
			}
			
			while (c <= 3) cellIds[c++] = ID_EMPTY;
			
		}else if (fromY == toY){
			int c = 0; //valid cell counter
			
			if (fromY >= 0 && fromY < cellsPerCol){
				if (fromX >= 0 && fromX < cellsPerRow)
					cellIds[c++] = fromX + fromY * cellsPerRow;
				
				if (toX >= 0 && toX < cellsPerRow)
					cellIds[c++] = toX + fromY * cellsPerRow;
			}
			
			while (c <= 3) cellIds[c++] = ID_EMPTY;
			
		}else { //4 cells
			int c = 0; //valid cell counter
			
			int fromYrow = fromY * cellsPerRow;
			int toYrow = toY * cellsPerRow;
			
			if (fromX >= 0 && fromX < cellsPerRow && fromY >= 0 && fromY < cellsPerCol)
				cellIds[c++] = fromX + fromYrow;
			
			if (toX >= 0 && toX < cellsPerRow && fromY >= 0 && fromY < cellsPerCol)
				cellIds[c++] = toX + fromYrow;
			
			if (toX >= 0 && toX < cellsPerRow && toY >= 0 && toY < cellsPerCol)
				cellIds[c++] = toX + toYrow;
			
			if (fromX >= 0 && fromX < cellsPerRow && toY >= 0 && toY < cellsPerCol)
				cellIds[c++] = fromX + toYrow;
			
			while (c <= 3) cellIds[c++] = ID_EMPTY;
		}
	
		return cellIds;
	}


	/// <summary>
	/// cx divided by tiles per cell gives the column part and cy divided the same way is scaled by
	/// cellsPerRow. Example: 4 tiles per cell, cx 9, cy 5 gives 2 + 1 * cellsPerRow. No bounds
	/// check is made, so the tile must lie inside the grid.
	/// </summary>
	public bool hasStaticEntities(int cx, int cy) {
		int y = cx / sizeInTilesCol;
		int x = cy / sizeInTilesRow;
		int id = y + x * cellsPerRow;
		return staticCells[id].Count > 0;
	}



	public int[] getCellIds (Vector2 worldPos) {

		// Point queries use a fixed box of this size instead of an object radius.
		float w = 1.375f;
		
		rect.set (worldPos.x - w, worldPos.y - w, w, w);
		
		
		int fromX = Mathf.FloorToInt ((rect.bottomLeft.x - startPos.x) / cellSize);
		int fromY = Mathf.FloorToInt ((rect.bottomLeft.y - startPos.y) / cellSize);
		int toX = Mathf.FloorToInt ((rect.bottomLeft.x - startPos.x + rect.width) / cellSize);
		int toY = Mathf.FloorToInt ((rect.bottomLeft.y - startPos.y + rect.height) / cellSize);
		
		if (fromX == toX && fromY == toY) {
			if (fromX >= 0 && fromX < cellsPerRow && fromY >= 0 && fromY < cellsPerCol)
				cellIds[0] = fromX + fromY * cellsPerRow;
			else
				cellIds[0] = ID_EMPTY;			
			cellIds[1] = ID_EMPTY;
			cellIds[2] = ID_EMPTY;
			cellIds[3] = ID_EMPTY;
		}
		else if (fromX == toX) {
			int c = 0; //valid cell counter
			
			if (fromX >= 0 && fromX < cellsPerRow){
				if (fromY >= 0 && fromY < cellsPerCol)
					cellIds[c++] = fromX + fromY * cellsPerRow;
				
				if (toY >= 0 && toY < cellsPerCol)
					cellIds[c++] = fromX + toY * cellsPerRow;
			}
			
			while (c <= 3) cellIds[c++] = ID_EMPTY;
			
		}
		else if (fromY == toY) {
			int c = 0; //valid cell counter
			
			if (fromY >= 0 && fromY < cellsPerCol){
				if (fromX >= 0 && fromX < cellsPerRow)
					cellIds[c++] = fromX + fromY * cellsPerRow;
				
				if (toX >= 0 && toX < cellsPerRow)
					cellIds[c++] = toX + fromY * cellsPerRow;
			}
			
			while (c <= 3) cellIds[c++] = ID_EMPTY;
			
		}
		else { //4 cells
			int c = 0; //valid cell counter
			
			int fromYrow = fromY * cellsPerRow;
			int toYrow = toY * cellsPerRow;
			
			if (fromX >= 0 && fromX < cellsPerRow && fromY >= 0 && fromY < cellsPerCol)
				cellIds[c++] = fromX + fromYrow;
			
			if (toX >= 0 && toX < cellsPerRow && fromY >= 0 && fromY < cellsPerCol)
				cellIds[c++] = toX + fromYrow;
			
			if (toX >= 0 && toX < cellsPerRow && toY >= 0 && toY < cellsPerCol)
				cellIds[c++] = toX + toYrow;
			
			if (fromX >= 0 && fromX < cellsPerRow && toY >= 0 && toY < cellsPerCol)
				cellIds[c++] = fromX + toYrow;
			
			while (c <= 3) cellIds[c++] = ID_EMPTY;
		}
		
		return cellIds;
	}
	
	
	public void render () {
		
		for (int i = 0; i < cellsPerCol; i++) {
			for (int j = 0; j < cellsPerRow; j++) {
				
				// Each cell's outline runs from its lower corner to the corner one cellSize
				// further in x and y.
				Vector3 tt = new Vector3 (j * cellSize + startPos.x, i * cellSize + startPos.y, 0);
				Vector3 bb = tt + new Vector3 (cellSize, cellSize);
				DebugUtils.drawRect (tt, bb, debugColor);				
			}
		}
	}
	
	
	/// <summary>
	/// Empties both layers; the cell lists themselves are kept for reuse.
	/// </summary>
	public void clear () {
		clearDynamicCells ();
		clearStaticCells ();
	}

}
