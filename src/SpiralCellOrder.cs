/*
 * Yields grid cells in a square spiral outward from a start cell, one cell per nextPoint call.
 */
using UnityEngine;

public class SpiralCellOrder{
	
	private Point next;
	private	int cx; 
	private int cy;
	
	private int x;
	private int y;
	private int dx;
	private int dy;
	private int t;
	
	
	public SpiralCellOrder(Point start) {
		next = start;
		cx = start.x;
		cy = start.y;
		x = y = dx = 0;
		dy=-1;
		t = Mathf.Max(cx,cy);
	}
	
	public Point nextPoint() {
		next.x =x+cx;
		next.y =y+cy;
		// Turns left at each spiral corner, so the offsets run (0,0), (1,0), (1,1), (0,1), (−1,1),
		// (−1,0)…
		if ((x == y) || ((x < 0) && (x == -y)) || ((x > 0) && (x == 1-y))){
			t = dx;
			dx = -dy;
			dy = t;
		  }
		x += dx;
		y += dy;
		return next;
	}
}
