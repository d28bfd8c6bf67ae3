/*
 * A grid cell: column x and row y (lower left is 0,0). A mutable value, compared by its
 * coordinates, so it also serves as a dictionary key. Grid-space conversions are the TileUtils
 * extensions (gridSpaceToWorldSpace, gridSpaceToGridSpace, cellToIndx).
 */
using System;

public struct Point : IEquatable<Point>
{
	public int x;
	public int y;

	public Point(int x, int y) {
		this.x = x;
		this.y = y;
	}

	public static Point Zero() {
		return new Point(0, 0);
	}

	public void set(int x, int y) {
		this.x = x;
		this.y = y;
	}

	// Squared distance in cells.
	public int distSq(Point other) {
		int dx = other.x - x;
		int dy = other.y - y;
		return dx * dx + dy * dy;
	}

	// Distance in whole cells.
	public int dist(Point other) {
		return (int)Math.Sqrt(distSq(other));
	}

	// Is other one of the eight cells around this one?
	public bool isNeighbourOf(Point other) {
		int dx = Math.Abs(other.x - x);
		int dy = Math.Abs(other.y - y);
		return dx <= 1 && dy <= 1 && (dx + dy) > 0;
	}

	//---------------------------------------------------------------------------------------------

	public static Point operator +(Point a, Point b) {
		return new Point(a.x + b.x, a.y + b.y);
	}

	public static Point operator -(Point a, Point b) {
		return new Point(a.x - b.x, a.y - b.y);
	}

	public static Point operator -(Point a) {
		return new Point(-a.x, -a.y);
	}

	public static Point operator *(Point a, int k) {
		return new Point(a.x * k, a.y * k);
	}

	public static Point operator *(int k, Point a) {
		return new Point(a.x * k, a.y * k);
	}

	public static Point operator /(Point a, int k) {
		return new Point(a.x / k, a.y / k);
	}

	public static bool operator ==(Point a, Point b) {
		return a.x == b.x && a.y == b.y;
	}

	public static bool operator !=(Point a, Point b) {
		return a.x != b.x || a.y != b.y;
	}

	public bool Equals(Point other) {
		return x == other.x && y == other.y;
	}

	public override bool Equals(object obj) {
		return obj is Point && Equals((Point)obj);
	}

	public override int GetHashCode() {
		return (x * 397) ^ y;
	}

	public override string ToString() {
		return "(" + x + ", " + y + ")";
	}
}
