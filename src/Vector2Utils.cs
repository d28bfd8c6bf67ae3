/*
 * Static helpers for Unity Vector2: field-of-view and range tests, squared distances,
 * perpendiculars, clamping, frame changes through C2DMatrix, random jitter, eight-way direction
 * snapping, fast approximate magnitudes and angles in degrees. No member holds state. Geometry
 * relies on distanceSq and Transformations relies on dot. Several range tests compare squared
 * lengths so that no square root is taken.
 */
using System;
using UnityEngine;


public class Vector2Utils
{
	public Vector2Utils (){}
	
	/// <summary>
	/// Evaluates if second is inside the fov of the first one
	/// </summary>
	/// <returns>
	/// <c>True</c> if it is inside
	/// </returns>
	/// <param name='posFirst'>
	/// First one position
	/// </param>
	/// <param name='FacingFirst'>
	/// First one direction position
	/// </param>
	/// <param name='posSecond'>
	/// Second one position
	/// </param>
	/// <param name='fov'>
	/// First one fov
	/// </param>
	public static bool isSecondInFOVOfFirst(Vector2 posFirst, Vector2 facingFirst, Vector2 posSecond, float fov)
	{
		// fov is the full cone angle in radians. The test compares the cosine of the angle between
		// facing and direction with cos(fov/2); for fov = π/2 that limit is about 0.707.
		// facingFirst must have unit length for this to hold. Coincident positions normalize to
		// the zero vector, whose dot product is 0, so they pass only when fov ≥ π.
		Vector2 directionToSecond = (posSecond - posFirst).normalized;
		
		return Vector2.Dot(facingFirst, directionToSecond) >= Mathf.Cos(fov / 2);
	}


	public static bool isSecondInFrontOfFirst(Vector2 posFirst, Vector2 facingFirst,
	                                          Vector2 posSecond, float fov, float maxDistance)
	{
		Vector2 directionToSecond = posSecond - posFirst;
		// Checks range first on the squared length, so a target farther than maxDistance is
		// rejected before anything is normalized.
		if (directionToSecond.sqrMagnitude > maxDistance*maxDistance) {
			return false;
		} else {
			return Vector2.Dot(facingFirst, directionToSecond.normalized) >= Mathf.Cos(fov / 2);
		}
	}


	/// <summary>
	/// Distances to two points.
	/// </summary>
	/// <returns>
	/// The both coordenates squared .
	/// </returns>
	/// <param name='v1'>
	/// First point.
	/// </param>
	/// <param name='v2'>
	/// Second point.
	/// </param>
	public static float distanceSq(Vector2 v1, Vector2 v2)
	{
		float ySeparation = v2.y - v1.y;
		float xSeparation = v2.x - v1.x;
		return ySeparation * ySeparation + xSeparation * xSeparation;	
	}
	
	public static float distanceSq(float v1x, float v1y, float v2x, float v2y)
	{
		float ySeparation = v2y - v1y;
		float xSeparation = v2x - v1x;
		return ySeparation * ySeparation + xSeparation * xSeparation;
	}
	
	/// <summary>
	/// Evaluates if the distance two vectors is inside the fov of the first one
	/// </summary>
	/// <returns>
	/// <c>True</c> if it is inside
	/// </returns>
	/// <param name='v1'>
	/// First one position
	/// </param>
	/// <param name='fov'>
	/// First one fov
	/// </param>
	/// <param name='v2'>
	/// Second one position
	/// </param>
	public static bool isSecondInFieldOfViewOfFirst( Vector2 v1, float fov, Vector2 v2)
	{
		float ySeparation = v2.y - v1.y;
		float xSeparation = v2.x - v1.x;
		// Treats fov as a radius: returns true when the squared distance is below fov².
		return (ySeparation * ySeparation + xSeparation * xSeparation) < fov*fov;	
	}
	
	/// <summary>
	/// Distance of the two vectors.
	/// </summary>
	/// <returns>
	/// The square distance.
	/// </returns>
	/// <param name='v1'>
	/// First vector.
	/// </param>
	/// <param name='fov'>
	/// Field of view of the first vector.
	/// </param>
	/// <param name='v2'>
	/// Second vector.
	/// </param>
	/// <param name='fov2'>
	/// Fiel of view of the second vector.
	/// </param>
	public static float distanceSq( Vector2 v1, float fov, Vector2 v2, float fov2)
	{
		float ySeparation = v2.y - v1.y;
		float xSeparation = v2.x - v1.x;
		
		float rangeSum = fov + fov2;
		
		// The result is positive when the points are closer than fov + fov2, zero at exactly that
		// distance and negative beyond it. Example: fov 1, fov2 2 and points 2 apart give 9 − 4 =
		// 5.
		return (rangeSum*rangeSum - (ySeparation * ySeparation + xSeparation * xSeparation));	
	}
	
	/// <summary>
	/// Evaluates if the first vector is in range of the second one
	/// </summary>
	/// <returns>
	/// <c>True</c> if it is in range
	/// </returns>
	/// <param name='v1'>
	/// First vector.
	/// </param>
	/// <param name='fov'>Field of View of the first vector</param>
	/// <param name='v2'>
	/// Second vector.
	/// </param>
	/// <param name='fov2'>
	/// Field of View of the second vector
	/// </param>
	public static bool isSecondInRangeOfFirst(Vector2 v1, float fov, Vector2 v2 , float fov2)
	{
		float ySeparation = v2.y - v1.y;
		float xSeparation = v2.x - v1.x;
		
		float rangeSum = fov + fov2;
		
		// Boolean form of the overload above: true when the points are strictly closer than the
		// summed ranges.
		return (ySeparation * ySeparation + xSeparation * xSeparation)<(rangeSum*rangeSum);	
	}
	
	
	/// <summary>
	/// Returns a vector perpendicular to this one
	/// </summary>
	/// <returns>
	/// The perpendicular.
	/// </returns>
	/// <param name='v'>
	/// The normalized original vector
	/// </param>
	public static Vector2 perp(Vector2 v)
	{
		// Turns the vector a quarter turn counterclockwise, so (1,0) becomes (0,1).
		return new Vector2(-v.y, v.x);
	}
	
	
	public static Vector2 Vec2DRotateAroundOrigin(Vector2 v, float ang)
	{
		return Quaternion.AngleAxis(ang, Vector3.forward)*v;
	}
	
	public static Vector2 truncate(Vector2 v, float max)
	{
		// Example: (3,4) with max 2 has length 5 and becomes (1.2,1.6). A vector at or under max
		// is returned unchanged.
		if(v.magnitude > max)
			return  v.normalized*max;
		else
			return v;
	}


	public static Vector2 pointToLocalSpace(Vector2 point,
	                                        Vector2 AgentHeading, 
	                                        Vector2 AgentSide, 
	                                        Vector2 AgentPosition){
			
		// Same world-to-local transform as Transformations.pointToLocalSpace, with Vector2.Dot
		// computing the translation.
		Vector2 TransPoint = new Vector2(point.x, point.y);
		
		C2DMatrix matTransform = new C2DMatrix();
		
		float Tx = -Vector2.Dot(AgentPosition, AgentHeading);
		float Ty = -Vector2.Dot(AgentPosition, AgentSide);
		
		matTransform._11(AgentHeading.x); matTransform._12(AgentSide.x);
		matTransform._21(AgentHeading.y); matTransform._22(AgentSide.y);
		matTransform._31(Tx); matTransform._32(Ty);
		
		matTransform.TransformVector2D(ref TransPoint);

		return TransPoint;
	}
	
	public static Vector2 vectorToWorldSpace(Vector2 vec, Vector2 AgentHeading, Vector2 AgentSide){
		
		Vector2 TransVec = new Vector2(vec.x, vec.y);
		
		C2DMatrix matTransform = new C2DMatrix();
		
		// Sets only the heading/side rotation and no translation, so a direction is turned into
		// world space without being moved.
		matTransform.Rotate(AgentHeading, AgentSide);
		
		matTransform.TransformVector2D(ref TransVec);
		
		return TransVec;
	}
	
	
	public static Vector2 projectedPerp(Vector2 origin, Vector2 DirNormal, float radius, bool swapHand)
	{
		Vector2 dir;
		Vector2 res = new Vector2();
		if (swapHand){
			// swapHand picks the clockwise perpendicular (y,−x) instead of the counterclockwise
			// (−y,x). The result is origin pushed radius along that perpendicular. Example: origin
			// (0,0), DirNormal (1,0) and radius 2 give (0,2), or (0,−2) when swapHand is true.
			dir = new Vector2(DirNormal.y, -DirNormal.x);
		} else {
			dir = new Vector2(-DirNormal.y, DirNormal.x);
		}
		
		res.Set(origin.x+radius*dir.x,origin.y+radius*dir.y);
		
		return res;
	}
	
	public static float dot(Vector2 v1, Vector2 v2)
	{
		return ( (v1.x * v2.x) + (v1.y * v2.y) ) ;
	}
	
	public static void addNoiseToVector2(ref Vector2 aimingPos, float noise)
	{
		// Each axis gets its own offset drawn from −noise..noise, so the jitter covers a square
		// rather than a circle.
		float xOffset = UnityEngine.Random.Range(-noise, noise);
		float yOffset = UnityEngine.Random.Range(-noise, noise);
		
		aimingPos.Set(aimingPos.x+xOffset,aimingPos.y+yOffset);
	}
	
	public static Vector2 dirGivenAngle (float angleD){

		// Snaps an angle in degrees to one of eight 45° sectors centred on 0, 45, 90 and so on.
		// The wrap sector takes anything above 337.5 or below 22.5, negative angles included. The
		// diagonal sectors return fixed normalized vectors whose components differ, so they do not
		// point at the sector centre. An angle of exactly 22.5 matches no branch and returns the
		// zero vector.
		if (angleD>337.5f || angleD<22.5f)
			return new Vector2(1, 0);
		else if (angleD>22.5 && angleD<=67.5f)
			return new Vector2(Constants.TILE_SIZE_X, Constants.TILE_SIZE_Y).normalized;
		else if (angleD>67.5f && angleD<=112.5f)
			return new Vector2(0, 1);
		else if (angleD>112.5f && angleD<=157.5f)
			return new Vector2(-Constants.TILE_SIZE_X, Constants.TILE_SIZE_Y).normalized;
		else if (angleD>157.5f && angleD<=202.5)
			return new Vector2(-1, 0);
		else if (angleD>202.5  && angleD<=247.5)
			return new Vector2(-Constants.TILE_SIZE_X, -Constants.TILE_SIZE_Y).normalized;
		else if (angleD>247.5  && angleD<=292.5f)
			return new Vector2(0f, -1f);
		else if (angleD>292.5f && angleD<=337.5 )
			return new Vector2(Constants.TILE_SIZE_X, -Constants.TILE_SIZE_Y).normalized;
		return new Vector2(0, 0);
	}
	
	public static float fastMagnitude(float fromX, float fromY, float toX, float toY){
		float mag = ((toX - fromX) * (toX - fromX)) + ((toY - fromY) * (toY - fromY));
		if (mag == 0) {
			return 0;
		}
		// Approximates the square root by reading the float's bits as an integer and halving the
		// exponent. Example: 4 gives exactly 2, while 2 gives 1.5 against a true value of 1.414.
		// Zero returns early because these bit steps do not map zero to zero.
		Utils.FloatIntUnion fiu;
		fiu.tmp = 0;
		fiu.f = mag;
		fiu.tmp -= 1 << 23; /* Remove mantissa */
		fiu.tmp >>= 1; /* Exponent is square root, divide by 2 */
		fiu.tmp += 1 << 29; /* Add offset to restore the exponent bias */
		return fiu.f; /* Estimate of square root */
	}
	
	public static float fastMagnitude(float x, float y){
		// Same estimate computed from components, with the zero check made on the inputs before
		// squaring.
		if (x==0 && y==0) {
			return 0;
		}
		float mag = x*x+y*y;
		Utils.FloatIntUnion fiu;
		fiu.tmp = 0;
		fiu.f = mag;
		fiu.tmp -= 1 << 23; /* Remove mantissa */
		fiu.tmp >>= 1; /* Exponent is square root, divide by 2 */
		fiu.tmp += 1 << 29; /* Add offset to restore the exponent bias */
		return fiu.f; /* Estimate of square root */
	}

	public static float angleDegree(Vector2 from, Vector2 to)
	{
		Vector2 direction = to - from;
		float angleRad = Mathf.Atan2(direction.y, direction.x);
		// 57.295 is degrees per radian, and adding 360 moves atan2's negative half into 0..360.
		// Example: direction (0,−1) gives about −90, returned as about 270.
		float angleDeg = angleRad * 57.295f;
		if (angleDeg < 0) angleDeg += 360.0f;
		return angleDeg;
	}

	public static float angleDegree(float x, float y){
		float angleRad = Mathf.Atan2(y, x);
		float angleDeg = angleRad * 57.295f;
		if (angleDeg < 0) angleDeg += 360.0f;
		return angleDeg;
	}

	public static float angleDegree(Vector2 dir)
	{
		float angleRad = Mathf.Atan2(dir.y, dir.x);
		float angleDeg = angleRad * 57.295f;
		if (angleDeg < 0) angleDeg += 360.0f;
		return angleDeg;
	}
}
