/*
 * Stores an integer density in each cell of a Grid, indexed [y, x], with helpers to set, read,
 * add, subtract, increment and decrement it.
 */
using UnityEngine;

public class DensityGrid : Grid {

	public DensityGrid (int rows, int cols) : 
		base (rows, cols) {
	}


	public void setDensity (int cy, int cx, int density) {
		nodes [cy,cx] = density;
	}
	

	public int getDensity (int cy, int cx){
		return nodes[cy,cx];
	}

	public int getDensity (Point cell) {
		return nodes[cell.y, cell.x];
	}

	/// <summary>
	/// Clamps at zero, so taking 5 from a density of 3 leaves 0.
	/// </summary>
	public void takeDensity (Point cell, byte taken) {
		
		nodes[cell.y, cell.x] -= taken;
		if (nodes[cell.y, cell.x] < 0)
			nodes[cell.y, cell.x] = 0;
	}

	public void addDensity (Point cell, byte added) {
		nodes[cell.y, cell.x] += added;
	}


	public void incDensity (int cy, int cx) {

		nodes[cy, cx] ++;
	}

	public void incDensity (Point cell) {

		nodes[cell.y, cell.x] ++;
	}


	/// <summary>
	/// This overload has no floor and can go below zero, unlike the Point overload below.
	/// </summary>
	public void decDensity (int cy, int cx) {
		nodes[cy, cx] --;
	}
	
	public void decDensity (Point cell) {
		if (nodes[cell.y, cell.x] > 0)
			nodes[cell.y, cell.x] --;
	}

}
