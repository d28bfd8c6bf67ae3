/*
 * Static 2D geometry tests on Unity vectors, plus outline builders for integer grid Points. The
 * distance routines project P onto segment AB and clamp the result to its ends. The intersection
 * overloads solve for the fractions Ua and Ub along each segment and count a hit only strictly
 * inside both. createEllipse builds a grid ring from four corner arcs filtered by
 * TileUtils.insideRangeEllipse and four straight sides from insertLine, then draws it through
 * printListPoints. createLine and insertLine share one stepping rule: the first returns a new list
 * and the second appends to a list it is given.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Geometry
{
	public Geometry ()
	{
	

	}

	public static bool lineSegmentCircleIntersection(Vector2 A, Vector2 B, Vector2 P, float radius)
	{
		// Compares squared values so no square root is taken. A segment exactly radius away from P
		// does not count as a hit.
		float dist = distToLineSegmentSq(A, B, P);
		if (dist < radius * radius) {
			return true;
		}
		return false;
	}
	static public bool lineIntersectRectangle (Vector2 A, Vector2 B, 
	                                           Vector2 topRight, Vector2 lowerLeft)
	{
		// Sorts the segment's x extent into tmin..tmax and clips it to the rectangle's x range. An
		// empty clipped range means there is no overlap.
		float tmin = A.x, tmax = B.x;
		
		if (A.x > B.x) {
			
			tmin = B.x;
			tmax = A.x;
		}
		
		if (tmax > topRight.x)
			tmax = topRight.x;
		if (tmin < lowerLeft.x)
			tmin = lowerLeft.x;
		if (tmin > tmax)
			return false;
		
		// A non-vertical segment gets its y values at the clipped x ends from y = E·x + F. A
		// near-vertical one (|Δx| ≤ 1e-7) keeps A.y and B.y. Example: A(0,0), B(4,4) against
		// lowerLeft(1,3), topRight(2,5) clips x to 1..2, so y is 1..2. The bottom clip raises y to
		// 3, the range is empty, and the result is false.
		float tymin = A.y, tymax = B.y;			
		float den = B.x - A.x; 
		
		if (Mathf.Abs (den) > 1e-7f) {  
			float E = (B.y - A.y) / den;
			float F = A.y - E * A.x;
			tymin = E * tmin + F;
			tymax = E * tmax + F;
		}
		
		if (tymin > tymax) {
			// swap values
			float temp = tymax;
			tymax = tymin;
			tymin = temp;
		}
		
		if (tymax > topRight.y)
			tymax = topRight.y;
		if (tymin < lowerLeft.y)
			tymin = lowerLeft.y;
		if (tymin > tymax)
			return false;
		
		return true;
	}
	
	static public float distToLineSegmentSq(Vector2 A, Vector2 B, Vector2 P){
		// r_numerator is dot(P−A, B−A). Zero or less puts P's projection at or before A, so A is
		// the nearest point.
		float r_numerator = (P.x-A.x)*(B.x-A.x) + (P.y-A.y)*(B.y-A.y);
		if (r_numerator <= 0) {
			return Vector2Utils.distanceSq(A, P);
		}
		
		// dot(P−B, A−B) zero or less puts the projection at or beyond B. The two dot products sum
		// to |B−A|², so their ratio below is the projection fraction along AB.
		float r_denomenator = (P.x-B.x)*(A.x-B.x) + (P.y-B.y)*(A.y-B.y);
		
		if (r_denomenator <= 0) {
			return Vector2Utils.distanceSq(B, P);
		}
		
		// Example: A(0,0), B(4,0), P(1,2) give 4 and 12, a fraction of 4/16, foot Pn(1,0) and a
		// squared distance of 4.
		Vector2 Pn = A + (B-A)*r_numerator/(r_numerator+r_denomenator);
		return Vector2Utils.distanceSq(P, Pn);
	
		
	}
	
	
	//	-----------------------------------------------
	//	lineIntersection2D
	//
	//	PURPOSE:	. To determine whether two 2D line segments intersect
	//
	//	INPUTS:		. A = start of first line segment
	//				. B = end of first line segment
	//				. C = start of second line segment
	//				. D = end of second line segment
	//	-----------------------------------------------
	
	public static bool lineIntersection2D (Vector2 A, Vector2 B, Vector2 C, Vector2 D) {
		// Ua and Ub are the fractions along AB and CD where the two infinite lines cross. The
		// denominator is the cross product of the two directions. It is zero for parallel or
		// collinear segments, and those return false here.
		float Ua_numerator = ((A.y - C.y) * (D.x - C.x) - (A.x - C.x) * (D.y - C.y));
		float Ub_numerator = ((A.y - C.y) * (B.x - A.x) - (A.x - C.x) * (B.y - A.y));
		float denominator = ((B.x - A.x) * (D.y - C.y) - (B.y - A.y) * (D.x - C.x));
		if (denominator == 0) {
			return false;
		}
		float invDenominator = 1/denominator;
		float Ua_aux = Ua_numerator*invDenominator;
		float Ub_aux = Ub_numerator*invDenominator;
		// The bounds are strict, so a crossing exactly at an endpoint is not reported. Example:
		// A(0,0), B(2,2), C(0,2), D(2,0) give −4/−8 for both, so Ua = Ub = 0.5, a hit at (1,1).
		if (Ua_aux>0 && Ua_aux<1 && Ub_aux>0 && Ub_aux<1) {
			return true;
		}
		return false;
	
	}
	 
	public static bool lineIntersection2D (Vector2 A, Vector2 B, Vector2 C, Vector2 D, ref float dist){
		float Ua_numerator = ((A.y - C.y) * (D.x - C.x) - (A.x - C.x) * (D.y - C.y));
		float Ub_numerator = ((A.y - C.y) * (B.x - A.x) - (A.x - C.x) * (B.y - A.y));
		float denominator = ((B.x - A.x) * (D.y - C.y) - (B.y - A.y) * (D.x - C.x));

		if (denominator == 0) {
			// Parallel lines count as a hit only when both numerators are also zero, meaning the
			// segments lie on one line. In that case dist is left as it was passed in.
			if ( Ua_numerator == 0 && Ub_numerator == 0) {
				return true;
			}
			return false;
		}
		
		float Ua_aux = Ua_numerator/denominator;
		float Ub_aux = Ub_numerator/denominator;
		
		if (Ua_aux>0 &&  Ua_aux<1) {
			if(Ub_aux>0 && Ub_aux<1) {
				// dist is the length along AB to the crossing. In the example above it is √8·0.5 ≈
				// 1.41.
				dist = Vector2.Distance(A, B)*Ua_aux;
				return true;
			}
		}
		// A miss resets dist to 0.
		dist = 0;
		return false;
	}
	
	public static bool lineIntersection2D (Vector2 A, Vector2 B, Vector2 C, Vector2 D, ref float dist, ref Vector2 point){
		float Ua_numerator = ((A.y - C.y) * (D.x - C.x) 	 - (A.x - C.x) * (D.y - C.y));
		float Ub_numerator = ((A.y - C.y) * (B.x - A.x) - (A.x - C.x) * (B.y - A.y));

		float Ua_denominator = ((B.x - A.x) * (D.y - C.y)  - (B.y - A.y) * (D.x - C.x));
		float Ub_denominator = ((B.x - A.x) * (D.y - C.y) - (B.y - A.y) * (D.x - C.x));


		// Both denominators hold the same cross product. Parallel or collinear segments therefore
		// return false, and dist and point are left unchanged.
		if (Ua_denominator == 0 || Ub_denominator == 0) {
			return false;
		}
		
		float Ua_aux = Ua_numerator/Ua_denominator;
		float Ub_aux = Ub_numerator/Ub_denominator;
		
		if (Ua_aux>0 &&  Ua_aux<1) {
			if(Ub_aux>0 && Ub_aux<1) {
				dist = Vector2.Distance(A, B)*Ua_aux;
				// point is the crossing itself, A moved Ua of the way to B. It is written only on
				// a hit.
				point = A + Ua_aux*(B-A);
				return true;
			}
		}
		dist = 0;
		return false;
	}
	
	/// <summary>
	/// Uses the same clamped projection as distToLineSegmentSq but returns the true distance
	/// through Vector2.Distance.
	/// </summary>
	public static float distToLineSegment(Vector2 A, Vector2 B, Vector2 P)
	{	
		float r_numerator = (P.x-A.x)*(B.x-A.x) + (P.y-A.y)*(B.y-A.y);
		if (r_numerator <= 0) { 
			return Vector2.Distance(A, P);
		}
		
		float r_denomenator = (P.x-B.x)*(A.x-B.x) + (P.y-B.y)*(A.y-B.y);
		
		if (r_denomenator <= 0) {
			return Vector2.Distance(B, P);
		}
		
		Vector2 Pn = A + (B-A)*r_numerator/(r_numerator+r_denomenator);
		
		return (Vector2.Distance(P, Pn));
}
	
	/// <summary>
	/// Evaluates the result between two circles
	/// </summary>
	/// <returns>
	/// <c>True</c> if occurs a overlapping between the circles
	/// </returns>
	/// <param name='x1'>
	/// Center X1 of the first circle
	/// </param>
	/// <param name='y1'>
	/// Center Y1 of the first circle
	/// </param>
	/// <param name='r1'>
	/// Radio of the first circle
	/// </param>
	/// <param name='x2'>
	/// Center X2 of the second circle
	/// </param>
	/// <param name='y2'>
	/// Center Y2 of the second circle
	/// </param>
	/// <param name='r2'>
	/// Radio of the second circle
	/// </param>
	public static bool twoCirclesOverlapped(float x1, float y1, float r1,
	                                        float x2, float y2, float r2)
	{
		float d = Mathf.Sqrt((x1 - x2) * (x1 - x2) + (y1 - y2) * (y1 - y2));
		
		// Circles overlap when the distance between centres is below r1 + r2. Circles that exactly
		// touch return false.
		if (d < r1 + r2 || d < Mathf.Abs(r1 - r2))
			return true;
		
		return false;
	}
	
	public static bool twoCirclesOverlapped(Vector2 c1, float r1, Vector2 c2, float r2)
	{
		// Compares the squared centre distance with (r1+r2)², so no square root is needed. The
		// result matches the float overload.
		double d = Mathf.Abs((c1.x - c2.x) * (c1.x - c2.x) + (c1.y - c2.y) * (c1.y - c2.y));
		
		if (  d< (r1+r2)*(r1+r2))
			return true;
		
		return false;
	}
	
	/// <summary>
	/// Evaluates the result between a circle and  a point
	/// </summary>
	/// <returns>
	/// <c>True</c> if is inside of the circle
	/// </returns>
	/// <param name='center'>
	/// Center of the circle
	/// </param>
	/// <param name='radius'>
	/// Radius of the circle
	/// </param>
	/// <param name='point'>
	/// The point
	/// </param>
	public static bool circleOverlapPoint(Vector2 center, float radius, Vector2 point)
	{
		// The test is strict, so a point exactly on the rim counts as outside.
		return ((point.x - center.x) * (point.x - center.x) + (point.y - center.y) * (point.y - center.y) < radius * radius);
	}

	public static IList<Point> createEllipse(int attackRange,Point lowerLeft, int width, int height, int widthOther, int heightOther)
	{
		// Collects the cells forming a ring at distance attackRange around a width×height
		// footprint whose lower-left cell is lowerLeft.
		IList<Point> group = new List<Point>();
		Debug.Log("widthOther "+widthOther + " heightO  "+ heightOther);
		Point center = new Point(lowerLeft.x, lowerLeft.y);
		// Each corner pass scans offsets 1..attackRange−1 on both axes from a corner point. It
		// keeps cells that insideRangeEllipse accepts with greater at attackRange−1 and with
		// lessOrEqual at attackRange, measured around that footprint corner, which gives a band
		// one cell thick.
		Point corner = new Point(-attackRange, -attackRange);
		//lower left
		for (int i = 1; i < attackRange; i++)
		{
			for (int j = 1; j < attackRange; j++)
			{
				// Only this first pass adds lowerLeft to the relative corner. The later passes set
				// corner in absolute coordinates.
				Point gridPosition = (corner + new Point(j, i))+(lowerLeft);
				if (TileUtils.insideRangeEllipse(gridPosition,1, 1, center, 1, 1, attackRange - 1,Comparation.greater ) &&
				    TileUtils.insideRangeEllipse(gridPosition, 1, 1, center, 1, 1, attackRange ,Comparation.lessOrEqual ))
				{
					// Cells on the left side are moved left by widthOther−1, and cells on the
					// lower side are moved down by heightOther−1. Right and upper cells are not
					// moved. Example: widthOther = heightOther = 2 moves the lower-left arc one
					// cell left and one cell down.
					group.Add(gridPosition - new Point(widthOther-1, heightOther-1));
				}
			}
		}
		//lower right
		corner.set(lowerLeft.x + width - 1, lowerLeft.y - attackRange);
		center.set(lowerLeft.x + width - 1, lowerLeft.y);
		for (int i = 1; i < attackRange; i++)
		{
			for (int j = 1; j < attackRange; j++)
			{
				Point gridPosition = corner + new Point(j, i);
				if (TileUtils.insideRangeEllipse(gridPosition, 1, 1, center, 1, 1, attackRange - 1, Comparation.greater) &&
				    TileUtils.insideRangeEllipse(gridPosition, 1, 1, center, 1, 1, attackRange ,Comparation.lessOrEqual ))
				{
					group.Add(gridPosition - new Point(0, heightOther-1));
				}
			}
		}
		//upper right
		corner.set(lowerLeft.x + width - 1, lowerLeft.y+height-1);
		center.set(lowerLeft.x + width-1, lowerLeft.y+height-1);
		for (int i = 1; i < attackRange; i++)
		{
			for (int j = 1; j < attackRange; j++)
			{
				Point gridPosition = corner + new Point(j, i);
				if (TileUtils.insideRangeEllipse(gridPosition, 1, 1, center, 1, 1, attackRange - 1, Comparation.greater) &&
				    TileUtils.insideRangeEllipse(gridPosition, 1, 1, center, 1, 1, attackRange,Comparation.lessOrEqual ))
				{
					group.Add(gridPosition);
				}
			}
		}
		//upper left
		corner.set(lowerLeft.x-attackRange, lowerLeft.y+height-1);
		center.set(lowerLeft.x, lowerLeft.y+(height-1));
		for (int i = 1; i < attackRange; i++)
		{
			for (int j = 1; j < attackRange; j++)
			{
				Point gridPosition = corner + new Point(j, i);
				if (TileUtils.insideRangeEllipse(gridPosition, 1, 1, center, 1, 1, attackRange - 1, Comparation.greater ) &&
				    TileUtils.insideRangeEllipse(gridPosition, 1, 1, center, 1, 1, attackRange,Comparation.lessOrEqual ))
				{
					group.Add(gridPosition - new Point(widthOther-1, 0));
				}
			}
		}

		// The four straight sides join the arcs. The left and right columns sit at x offsets
		// −attackRange−(widthOther−1) and attackRange+width−1. The top and bottom rows sit at y
		// offsets height−1+attackRange and −attackRange−(heightOther−1). Each side includes both
		// of its endpoints.
		insertLine (group, lowerLeft + new Point(-attackRange-(widthOther-1), -(heightOther-1)), lowerLeft + new Point (-attackRange-(widthOther-1), height-1), true);
		insertLine (group, lowerLeft + new Point(attackRange+width-1, -(heightOther-1)), lowerLeft + new Point (attackRange+width-1, height-1), true);
		insertLine (group, lowerLeft + new Point(-(widthOther-1), height-1+attackRange), lowerLeft + new Point (width-1, height-1+attackRange), true);
		insertLine (group, lowerLeft + new Point(-(widthOther-1), -attackRange-(heightOther-1)), lowerLeft + new Point (width-1, -attackRange-(heightOther-1)), true);


		// Draws every collected cell as a small black circle before returning.
		printListPoints(group, Color.black);
		return group;
	}

	public static void printListPoints (IList<Point> points, Color c){
		for (int i = 0; i < points.Count; i++) {
			// Each cell is mapped to world space with the battle-map grid spacing and drawn as a
			// circle of radius 0.02.
			Vector3 puntoCentral = GridExtensions.gridSpaceToWorldSpace(points[i], Constants.BATTLE_MAP_GRID_SPACE);
			DebugUtils.drawCircle(puntoCentral, 0.02f, c, 5);		
	
		}
	}
	
	/// <summary>
	/// Each pass moves one unit on x and then one unit on y toward to, so a diagonal run becomes a
	/// staircase of 4-connected cells. Example: (0,0) to (2,1) with include gives (0,0), (1,0),
	/// (1,1), (2,1).
	/// </summary>
	public static IList<Point> createLine(Point from, Point to, bool include, int max = int.MaxValue){
		IList<Point> group = new List<Point>();
		if (include) {
			group.Add(from);
		}
		
		// max drops by one for every added cell, and the loop keeps running while max is zero or
		// more, which bounds the path length. A single pass can add two cells.
		while (from != to && max>=0) {
			if (from.x<to.x) {
				from.x++;
				group.Add(from);
				max--;
			}
			else if (from.x>to.x) {
				from.x--;
				group.Add(from);
				max--;
			}
			if (from.y<to.y) {
				from.y++;
				group.Add(from);
				max--;
			}
			else if (from.y>to.y) {
				from.y--;
				group.Add(from);
				max--;
			}
		}
		
		// Without include, the start is never added and the last added cell is removed. That last
		// cell is to whenever the walk reached it.
		if (!include && group.Count > 0) {
			group.RemoveAt(group.Count-1);
		}
		
		return group;
	}
	
	/// <summary>
	/// Uses the same stepping as createLine but appends to the caller's list. createEllipse builds
	/// its sides this way.
	/// </summary>
	public static void insertLine(IList<Point> group, Point from, Point to, bool include, int max = int.MaxValue){
		int startCount = group.Count;
		if (include) {
			group.Add(from);
		}
		
		while (from != to && max>=0) {
			if (from.x<to.x) {
				from.x++;
				group.Add(from);
				max--;
			}
			else if (from.x>to.x) {
				from.x--;
				group.Add(from);
				max--;
			}
			if (from.y<to.y) {
				from.y++;
				group.Add(from);
				max--;
			}
			else if (from.y>to.y) {
				from.y--;
				group.Add(from);
				max--;
			}
		}
		
		if (!include && group.Count > startCount) {
			group.RemoveAt(group.Count-1);
		}
	}

	/// <summary>
	/// Returns the y of the line AB given a specified x x
	/// </summary>
	/// <returns>The y of the line AB given a specified x x.</returns>
	/// <param name="x">The x coordenate.</param>
	/// <param name="a">The Point A.</param>
	/// <param name="b">The Point B.</param>
	public static float getYGivenXOfTheLineAB (float x, Vector2 a, Vector2 b){
		float yResult;
		float Xa, Xb, Ya, Yb;
		Xb = b.x;
		Xa = a.x;
		Yb = b.y;
		Ya = a.y;
		// Uses the two-point line form. Example: a(0,0), b(2,4), x = 1 gives (−1)(−4)/(−2) + 4 =
		// 2. If a and b share an x coordinate, the division by zero gives an infinite or NaN
		// float.
		yResult = ((x-Xb)*(Ya-Yb)/(Xa-Xb))+Yb;

		return yResult;
	}

	/// <summary>
	/// Returns the x of the line AB given a specified y y
	/// </summary>
	/// <returns>The x given y of line AB.</returns>
	/// <param name="y">The y coordenate.</param>
	/// <param name="a">The Point A.</param>
	/// <param name="b">The Point B.</param>
	public static float getXGivenYOfTheLineAB (float y, Vector2 a, Vector2 b){
		float xResult;
		float Xa, Xb, Ya, Yb;
		Xb = b.x;
		Xa = a.x;
		Yb = b.y;
		Ya = a.y;
		// Same as above with the axes swapped. If a and b share a y coordinate, the division by
		// zero gives an infinite or NaN float.
		xResult = ((y-Yb)*(Xa-Xb)/(Ya-Yb))+Xb;
		return xResult;
	}
}
