/*
 * The eight areas around a rectangle of cells, numbered anticlockwise from the right side:
 * 0 right, 1 lower right, 2 below, 3 lower left, 4 left, 5 upper left, 6 above, 7 upper right
 * (even numbers are sides, odd ones corners); INSIDE for a cell in the rectangle.
 */
public static class ABCDAreas
{
	public const int INSIDE = -1;

	// The rectangle spans x..x+w and y..y+h (w and h are the extents, ends included).
	public static int whereAreaIm(int x, int y, int w, int h, Point cell) {
		bool left = cell.x < x;
		bool right = cell.x > x + w;
		bool below = cell.y < y;
		bool above = cell.y > y + h;

		if (right) {
			return below ? 1 : (above ? 7 : 0);
		}
		if (left) {
			return below ? 3 : (above ? 5 : 4);
		}
		if (below) {
			return 2;
		}
		if (above) {
			return 6;
		}
		return INSIDE;
	}

	// Puts cell margin cells outside the rectangle (lowerLeft to right/top, ends included) on
	// the side of its area; a cell inside stays.
	public static void moveCellOutsideRect(ref Point cell, int area, Point lowerLeft, int right, int top, int margin) {
		switch (area) {
			case 0: cell.x = right + margin; break;
			case 1: cell.x = right + margin; cell.y = lowerLeft.y - margin; break;
			case 2: cell.y = lowerLeft.y - margin; break;
			case 3: cell.x = lowerLeft.x - margin; cell.y = lowerLeft.y - margin; break;
			case 4: cell.x = lowerLeft.x - margin; break;
			case 5: cell.x = lowerLeft.x - margin; cell.y = top + margin; break;
			case 6: cell.y = top + margin; break;
			case 7: cell.x = right + margin; cell.y = top + margin; break;
		}
	}
}
