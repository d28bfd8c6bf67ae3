/*
 * Appends waypoints to a list the caller supplies, along either a straight line or a Bézier curve
 * between two points. The list is never cleared first.
 */
using Cocos2D;
using UnityEngine;
using System.Collections.Generic;

namespace EvtaDor.BanditCampaign {

	/// <summary>
	/// Bandit node path utils.
	/// </summary>
	public static class BanditNodePaths 
	{
		public static void pathLine(Vector2 A, Vector2 B, float space, List<Vector2> path)
		{
			Vector2 disCB = B - A;
			float len = disCB.magnitude;
			Vector2 disCBn = disCB.normalized;
			
			// Places points every space units starting at A and stops before B. For example, a
			// length of 10 with space 3 gives points at 0, 3, 6 and 9, so B itself is never added.
			for (float j = 0; j < len; j += space)
			{
				Vector2 front = A + disCBn * j;
				
				path.Add(front);
			}
		}
		
		public static void pathCurbe(Vector2 A, Vector2 B, 
									 float wpSpace, float flagRad, float contentW, float contentH, List<Vector2> path)
		{
			Vector2[] N = BanditNodePathCurbeConfig.cntrlPoints(A, B, contentW, contentH);
			CCBezierConfig tray = new CCBezierConfig();
			
			tray.ControlPoint1 = N[0];
			tray.ControlPoint2 = N[1];
			// The curve is defined relative to A: the end point and control points are offsets,
			// and lerp receives A's coordinates as the origin.
			tray.EndPosition = (B-A);
			
			//bezier
			float step = 0f;
			const float STEP = 0.015f;
			float sqrWpSpace = wpSpace * wpSpace;
			float sqrFlagRad = (flagRad*0.6f) * (flagRad*0.6f);
			float sqrMiniFlagRad = (flagRad*0.45f) * (flagRad*0.45f);
			
			// Takes about 67 samples. A sample is kept only if it is more than wpSpace from the
			// previous waypoint, at least 0.6·flagRad from A and at least 0.45·flagRad from B. All
			// of these checks use squared distances.
			while (step <= 1f)
			{
				bool add = true;
				
				Vector2 waypointPosition = tray.lerp(step, A.x, A.y);
				if(path.Count > 0)
				{
					float distWP = (path[path.Count-1] - waypointPosition).sqrMagnitude;
					add = distWP > sqrWpSpace;	
				}
				
				float distOr = (A - waypointPosition).sqrMagnitude;
				add = add && (distOr >= sqrFlagRad);
				
				//Only if it have no another origin point
				if (add)
				{
					float distDest = (B - waypointPosition).sqrMagnitude;
					add = add && (distDest >= sqrMiniFlagRad);
				}

				if (add)
				{
					path.Add(waypointPosition);
				}

				step += STEP;
			}
		}
	}
}
