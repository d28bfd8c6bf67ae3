/*
 * Writes fixed codes into grid cells. markCells fills a rectangle with 50000, and analizeCell
 * picks a code for one cell from which of its eight neighbours isTidAtCell matches with 0.
 */
using UnityEngine;

public class SpawnProtectionAreaGrid : Grid
{
	public SpawnProtectionAreaGrid(int rows, int cols) : base(rows, cols) {}
	
	public void markCells(int row, int col, int heigh, int width)
	{
		// Only the anchor cell is validated; note that setValuesAtCells takes the column before
		// the row.
		if(isValidCell(row, col))
		{
			this.setValuesAtCells(col, row, width, heigh, 50000);
		}
	}
	
	public void analizeCell(int cy, int cx)
	{
		bool a = isTidAtCell(cy + 1, cx - 1, 0); bool b = isTidAtCell(cy + 1, cx, 0); 		bool c = isTidAtCell(cy + 1, cx + 1, 0);
		bool d = isTidAtCell(cy, 	 cx + 1, 0); 																bool e = isTidAtCell(cy - 1, cx + 1, 0);
		bool f = isTidAtCell(cy - 1, cx, 	 0); 	 																bool g = isTidAtCell(cy - 1, cx - 1, 0);
		bool h = isTidAtCell(cy, 	 cx - 1, 0); 
		
		//all
		if(!a && !b && !c && 
		   !d && !e && 
		   !f && !g && !h)
		   { setValue(cx, cy, 50000); return; }
		//left and right
		if( a && !b && c && 
		   !d && e && 
		   !f && g && !h)
		   { setValue(cx, cy, 50000); return; }
		// Rules are tried in order, the first match wins, and a cell that matches none keeps its
		// value. Neighbours a to h run clockwise from the upper left. For example, with a, b and h
		// set and the rest clear, every 50008 test fails, so the abh rule gives 50003.
		if(	!d && !h &&  b) { setValue(cx, cy, 50008); return; }
		if(  d && !f && !b) { setValue(cx, cy, 50008); return; }
		if(	!d && !h &&  f) { setValue(cx, cy, 50008); return; }
		if(	 h && !f && !b) { setValue(cx, cy, 50008); return; }
		
		//abh
		if(a && b && h) { setValue(cx, cy, 50003); return; }
		//bcd
		if(b && c && d) { setValue(cx, cy, 50004); return; }
		//def
		if(d && e && f) { setValue(cx, cy, 50002); return; }
		//fgh
		if(f && g && h) { setValue(cx, cy, 50001); return; }
	}

	public override void render()
	{
	}
}
