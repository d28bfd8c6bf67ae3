/*
 * Returns the two Bézier control points, as offsets from A, for a curve from A to B. The curve
 * bends along the perpendicular, and which side it bends to depends on A's horizontal position and
 * the direction of travel.
 */
using UnityEngine;
using Cocos2D;

namespace EvtaDor.BanditCampaign {
public static class BanditNodePathCurbeConfig
{
	public static Vector2[] cntrlPoints(Vector2 A, Vector2 B, float contentW, float contentH)
	{
		A.x += contentW / 2;
		B.x += contentW / 2;

		Vector2 BA = B - A;
		Vector2 N = (B - A).normalized;
		Vector2[] E = new Vector2[2];

		float eJex = contentH / 4;
		Vector2 wJ = new Vector2(-N.y, N.x);
		// Near either edge, both control points sit at the midpoint pushed 100 units out. In the
		// middle, the points at one third and two thirds are pushed 50 units, with the sign of y
		// flipped for the second.
		if (A.x <= eJex)
		{
			if (N.x > 0)
			{
				if (wJ.y > 0) { wJ.y = -wJ.y; }
			}
			else
			{
				if (wJ.y < 0) { wJ.y = -wJ.y;}
			}
			
			E[0] = BA / 2 + wJ * 100;
			E[1] = BA / 2 + wJ * 100;
		}
		else if (A.x >= contentW - eJex)
		{
			if (N.x > 0 && wJ.y < 0) {wJ.y = -wJ.y; }
			
			E[0] = BA / 2 + wJ * 100;
			E[1] = BA / 2 + wJ * 100;
		}
		else
		{
			if (N.x < 0)
			{
				if (wJ.y < 0) { wJ.y = -wJ.y; }
			}
			else
			{
				if (wJ.y > 0) {wJ.y = -wJ.y; }
			}
			E[0] = BA / 3 + wJ * 50;
			wJ.y = -wJ.y;
			E[1] = BA / 3 * 2 + wJ * 50;
		}

		return E;
	}
}
}
