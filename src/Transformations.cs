/*
 * Converts a world-space point into an agent's local frame, given the agent's position and its
 * unit heading and side vectors, by way of a C2DMatrix. Vector2Utils.pointToLocalSpace computes
 * the same result.
 */
using UnityEngine;

public static class Transformations{
	/// <summary>
	/// Transform a point from world space to a local space relative to the entity specified by
	/// AgentHeading, AgentSide and AgentPosition
	/// </summary>
	/// <returns>
	/// transformation of the point
	/// </returns>
	/// <param name='point'>
	/// Point.
	/// </param>
	/// <param name='AgentHeading'>
	/// Agent heading.
	/// </param>
	/// <param name='AgentSide'>
	/// Agent side.
	/// </param>
	/// <param name='AgentPosition'>
	/// Agent position.
	/// </param>
	public static Vector2 pointToLocalSpace(Vector2 point,
	                                        Vector2 AgentHeading, Vector2 AgentSide, Vector2 AgentPosition)
	{
		Vector2 TransPoint = point;
		C2DMatrix matTransform = new C2DMatrix();
		// The translation terms are the agent position projected on heading and on side, negated,
		// so the agent's own position lands at the local origin.
		float Tx = -Vector2Utils.dot(AgentPosition, AgentHeading);
		float Ty = -Vector2Utils.dot(AgentPosition, AgentSide);
		// Heading and side fill the matrix columns, so local x follows the heading and local y
		// follows the side.
		matTransform._11(AgentHeading.x); matTransform._12(AgentSide.x);
		matTransform._21(AgentHeading.y); matTransform._22(AgentSide.y);
		matTransform._31(Tx); matTransform._32(Ty);

		matTransform.TransformVector2D(ref TransPoint);
		return TransPoint;
	}

}
