/*
 * A cubic Bezier curve that starts at (0,0): two control points and the end, all relative to the
 * start. nPointsLen (the curve's length measured over a few points) and startAngleD (the
 * direction it leaves the start in, in degrees) are filled in by whoever builds the curve.
 * lerp gives the point at t (0..1) for a curve laid from a given start.
 */
using UnityEngine;

namespace Cocos2D
{
    public struct CCBezierConfig
    {
        public Vector2 ControlPoint1;

        public Vector2 ControlPoint2;

        public Vector2 EndPosition;

        public float nPointsLen;

        public float startAngleD;

        public Vector2 lerp(float t, float startX, float startY)
        {
            // Example: control points (0,1) and (1,1), end (1,0), t 0.5 and start (2,2) give
            // (2.5, 2.75).
            float x = CCBezierBy.bezierat(0f, ControlPoint1.x, ControlPoint2.x, EndPosition.x, t);
            float y = CCBezierBy.bezierat(0f, ControlPoint1.y, ControlPoint2.y, EndPosition.y, t);
            return new Vector2(startX + x, startY + y);
        }
    }
}
