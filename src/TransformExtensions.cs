/*
 * Transform shorthand: set the z of the position, keeping x and y (a dragged building is lifted
 * and put back this way).
 */
using UnityEngine;

public static class TransformExtensions
{
	public static void setZ(this Transform t, float z)
	{
		Vector3 p = t.position;
		t.position = new Vector3(p.x, p.y, z);
	}
}
