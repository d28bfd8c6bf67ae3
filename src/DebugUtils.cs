/*
 * Static debug drawing helpers that build arrows, crosses, rectangles, circles, ellipses, grid
 * markers and Bezier curves out of line segments. Every segment goes to Debug.DrawLine for gizmos
 * and, when asked, to DebugUtilsDrawScreenLine for a screen overlay. Most paths check the static
 * bDebugMode switch first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Cocos2D;

public class DebugUtils
{

    public DebugUtils ()
    {
    }

    public static void Assert( bool condition )
    {
        if(!condition)
            throw new Exception();
    }

    public static void Assert( bool condition, string description )
    {
        if(!condition)
            throw new Exception( description );
    }

    public static int figureSides = 3;
    public static float figureSize = 0.02f;
    /// <summary>
    /// Master switch read by the drawing methods; setting it false turns drawLine and the shapes
    /// built on it into no-ops.
    /// </summary>
    public static bool bDebugMode = true;

    /// <summary>
    /// Gizmo lines go through Debug.DrawLine and show in the Scene view for duration seconds.
    /// Screen lines are queued only if DebugUtilsDrawScreenLine has enabled its static flag.
    /// </summary>
    public static void drawLine( Vector3 start, Vector3 end, Color color, float duration = 0, bool drawOnScreen = false, bool drawOnGuizmos = true )
    {
        if(bDebugMode) {
            if(drawOnGuizmos) {
                UnityEngine.Debug.DrawLine( start, end, color, duration );
            }

            if(drawOnScreen) {

                DebugUtilsDrawScreenLine.drawLineOnScreen( start, end, color, duration );

            }
        }
    }

    public static void drawArrow( Vector3 start, Vector3 end, Color color, float duration = 0, bool drawOnScreen = false, bool drawOnGuizmos = true )
    {
        if(bDebugMode) {
            // dir points from end back toward start, and cCenter is dir turned a quarter turn in
            // the XY plane, so the two head strokes lean back 45 degrees on either side.
            Vector3 dir = (start - end).normalized;
            Vector3 cCenter = new Vector2( -dir.y, dir.x ).normalized;

            float dist = (start - end).magnitude;
            // Head size is 10 percent of the arrow length, capped at 0.08: a 0.5 long arrow gets
            // 0.05, and a 2 long arrow gets 0.08. A zero-length arrow gets no head.
            float aMax = dist * 10 / 100;

            if(aMax > 0.08f)
                aMax = 0.08f;


            if(drawOnGuizmos) {
                UnityEngine.Debug.DrawLine( start, end, color, duration );
                UnityEngine.Debug.DrawLine( end, end + dir * aMax + cCenter * aMax, color, duration );
                UnityEngine.Debug.DrawLine( end, end + dir * aMax - cCenter * aMax, color, duration );
            }

            if(drawOnScreen) {

                DebugUtilsDrawScreenLine.drawLineOnScreen( start, end, color, duration );
                DebugUtilsDrawScreenLine.drawLineOnScreen( end, end + dir * aMax + cCenter * aMax, color, duration );
                DebugUtilsDrawScreenLine.drawLineOnScreen( end, end + dir * aMax - cCenter * aMax, color, duration );
            }

        }
    }

    public static Vector3 pointOffset = new Vector3( 0.02f, 0.02f, 0f );
    public static Vector3 pointOffset2 = new Vector3( 0.02f, -0.02f, 0f );

    public static void drawPoint( Vector3 start, Color color, float duration = 0, bool drawOnScreen = false, bool drawOnGuizmos = true )
    {
        if(bDebugMode) {
            // The gizmo branch calls drawLine with screen drawing off, so each screen line comes
            // only from the branches below and is never queued twice.
            if(drawOnGuizmos)
                drawLine( 
                    start - pointOffset, 
                    start + pointOffset, 
                    color, duration );

            if(drawOnGuizmos)
                drawLine( 
                    start - pointOffset2, 
                    start + pointOffset2,
                    color, duration );
            if(drawOnScreen)
                DebugUtilsDrawScreenLine.drawLineOnScreen( start - pointOffset, start + pointOffset, color, duration );
            if(drawOnScreen)
                DebugUtilsDrawScreenLine.drawLineOnScreen( start - pointOffset2, start + pointOffset2, color, duration );
        }
    }

    public static Vector3 crossOffset = new Vector3( 0.1f, 0.1f, 0f );
    public static Vector3 crossOffset2 = new Vector3( 0.1f, -0.1f, 0f );
    /// <summary>
    /// Both gizmo strokes use duration 0, so they last a single frame.
    /// </summary>
    public static void drawCross( Vector3 start, Color color, Vector3 offset, Vector3 offset2, bool drawOnScreen = false, bool drawOnGuizmos = true )
    {
        if(bDebugMode) {
            if(drawOnGuizmos)
                drawLine( start - offset, start + offset, color, 0, false );
            if(drawOnGuizmos)
                drawLine( start - offset2, start + offset2, color, 0, false );
            if(drawOnScreen)
                DebugUtilsDrawScreenLine.drawLineOnScreen( start - offset, start + offset, color );
            if(drawOnScreen)
                DebugUtilsDrawScreenLine.drawLineOnScreen( start - offset2, start + offset2, color );
        }
    }

    public static void drawRect( Vector3 botLeft, Vector3 topRight, Color color, float duration = 0, bool drawOnScreen = false, bool drawOnGuizmos = true )
    {
        if(bDebugMode) {
            // Corners become Vector2, dropping z, and the four edges are drawn left, top, right,
            // bottom.
            drawLine( new Vector2( botLeft.x, botLeft.y ), new Vector2( botLeft.x, topRight.y ), color, duration, drawOnScreen, drawOnGuizmos );
            drawLine( new Vector2( botLeft.x, topRight.y ), new Vector2( topRight.x, topRight.y ), color, duration, drawOnScreen, drawOnGuizmos );
            drawLine( new Vector2( topRight.x, topRight.y ), new Vector2( topRight.x, botLeft.y ), color, duration, drawOnScreen, drawOnGuizmos );
            drawLine( new Vector2( topRight.x, botLeft.y ), new Vector2( botLeft.x, botLeft.y ), color, duration, drawOnScreen, drawOnGuizmos );
        }
    }

    public static void drawCircle( Vector3 center, float rad, Color color, int points = 10, float duration = 0, bool drawOnScreen = false, bool drawOnGuizmos = true )
    {
        if(bDebugMode) {
            // Samples points evenly around the circle starting at angle 0 and draws a chord from
            // each new sample back to the previous one.
            float theta = 0f;
            float x = 0f;
            float y = 0f;
            double pi2 = Math.PI * 2;
            float fi = rad * Mathf.Cos( theta ) + center.x;
            float fiy = rad * Mathf.Sin( theta ) + center.y;

            // With points 10 the loop draws 9 chords at 36 degree steps, and the closing line from
            // the last sample back to angle 0 makes the 10th.
            for(int i = 1; i < points; i++) {

                theta = (float)( ( pi2 * i ) / points );// get the current angle

                x = ( rad * Mathf.Cos( theta ) ) + center.x;//calculate the x component 
                y = ( rad * Mathf.Sin( theta ) ) + center.y;//calculate the y component 

                drawLine( 
                    new Vector2( x, y ), 
                    new Vector2( fi, fiy ), color, duration, drawOnScreen, drawOnGuizmos );//draw the next point

                fi = x;
                fiy = y;
            }

            theta = 0f;
            x = ( rad * Mathf.Cos( theta ) ) + center.x;//calculate the x component 
            y = ( rad * Mathf.Sin( theta ) ) + center.y;//calculate the y component 
            drawLine( 
                new Vector2( x, y ), 
                new Vector2( fi, fiy ), color, duration, drawOnScreen, drawOnGuizmos );
        }
    }

    public static Vector3[] createEllipse( float x, float y, float radA, float radB, float theta, int resolution )
    {
        // One extra vertex: index resolution lands at angle 2 pi, repeating vertex 0 so the
        // outline closes.
        Vector3[] vertices = new Vector3[resolution + 1];
        // AngleAxis takes degrees, so theta rotates the ellipse in degrees around z before the
        // center is added.
        Quaternion rot =
            Quaternion.AngleAxis( theta, Vector3.forward );

        Vector3 center = new Vector3( x, y, 1 );
        for(int i = 0; i <= resolution; i++) {
            float rad = ( (float)i ) / resolution * 2 * Mathf.PI;
            vertices[i] = new Vector3( radA * Mathf.Cos( rad ),
                                      radB * Mathf.Sin( rad ), 0 );
            vertices[i] = rot * vertices[i] + center;
        }
        return vertices;
    }

    public static void drawElipse( Vector3 center, float radx, float rady, Color color, int points = 10, float duration = 0, bool drawOnScreen = false, bool drawOnGuizmos = true )
    {
        Vector3[] v = createEllipse( center.x, center.y, radx, rady, 0, points );

        // With points 10, createEllipse returns 11 vertices. The loop draws v0 to v9 as 9
        // segments, and the closing line v9 to v0 makes the 10th.
        for(int i = 1; i < v.Length - 1; i++) {
            drawLine( v[i - 1], v[i], color, duration, drawOnScreen, drawOnGuizmos );
        }

        drawLine( v[points - 1], v[0], color, duration, drawOnScreen, drawOnGuizmos );
    }

    public static void drawCircle( Point cell, float rad, Color color, int points = 10, float duration = 0 )
    {
        drawCircle( cell.gridSpaceToWorldSpace( Constants.BATTLE_MAP_GRID_SPACE ), rad, color, points, duration );
    }

    public static void drawPoints( IList<Point> points, Color c, GridSpace gridSpace )
    {
        for(int i = 0; i < points.Count; i++) {
            // Each point becomes a 0.02 radius, 5 segment circle that stays for 30 seconds.
            drawCircle( points[i].gridSpaceToWorldSpace( gridSpace ), 0.02f, c, 5, 30f );
        }
    }

    public static void drawPointsIndexes( IList<int> pointsIndexes, Color c, GridSpace gridSpace )
    {
        for(int i = 0; i < pointsIndexes.Count; i++) {
            Point p = pointsIndexes[i].indxToCell( gridSpace.numCols, gridSpace.numRows );
            drawCircle( p.gridSpaceToWorldSpace( gridSpace ), 0.02f, c, 5, 30f );
        }
    }

    public static void drawTargetCross( Vector3 center, float rad, Color color, int points = 10 )
    {
        if(bDebugMode) {
            drawCircle( center, rad, color, points, 0f );
            drawCross( center, color, crossOffset, crossOffset2 );
        }
    }

    public static void drawBuildingBorder( Vector3 botLeft, Vector2 size, Vector2 ToBlock, Color color, int duration = 0 )
    {
        if(bDebugMode) {
            // Only cells on the outer ring are drawn: for a 3 by 3 size, 8 circles are drawn and
            // the center (1,1) is skipped.
            for(int i = 0; i < size.y; i++) {
                for(int j = 0; j < size.x; j++) {
                    if(!( j == 0 || j == size.x - 1 || i == 0 || i == size.y - 1 ))
                        continue;

                    // j steps along world up by 0.275 and i along world right by 0.16375.
                    Vector3 offset = Vector3.up * j * 0.275f + Vector3.right * i * 0.16375f;
                    drawCircle( botLeft + offset, 0.1f, color, 10, duration );
                }
            }
        }
    }

    public static void Log( string txt )
    {
        UnityEngine.Debug.Log( txt );
    }

    public static void drawBezierCurve( Vector2 startPos, CCBezierConfig bezConfig, Color c, int npoints = 10, float duration = 0, bool drawOnScreen = false, bool drawOnGuizmos = true )
    {
        Vector2 oldPos = startPos;

        Vector2 newPos = startPos;

        // The limit adds half a step so accumulated float error cannot drop the t = 1 sample. With
        // npoints 10, delta 0.1 and limit 1.05, this gives 11 samples from 0 to about 1.0.
        float delta = 1.0f / npoints;

        float time = delta * (npoints + 0.5f);

        float t = 0;
        while(t <= time) {
            // The curve starts at 0, with control and end points taken relative to startPos, and
            // the result is added to startPos below.
            float xa = 0;
            float xb = bezConfig.ControlPoint1.x;
            float xc = bezConfig.ControlPoint2.x;
            float xd = bezConfig.EndPosition.x;

            float ya = 0;
            float yb = bezConfig.ControlPoint1.y;
            float yc = bezConfig.ControlPoint2.y;
            float yd = bezConfig.EndPosition.y;

            float x = CCBezierBy.bezierat( xa, xb, xc, xd, t );
            float y = CCBezierBy.bezierat( ya, yb, yc, yd, t );

            newPos = new Vector2( startPos.x + x, startPos.y + y );

            // The first pass has t 0, so this segment has zero length; each later pass draws one
            // chord.
            drawLine( oldPos, newPos, c, duration, drawOnScreen, drawOnGuizmos );

            oldPos = newPos;
            t += delta;
        }

        // Marks the start with a small blue gizmo-only circle, whatever c and drawOnScreen are.
        drawCircle( startPos, 0.03f, Color.blue, 10, duration, false, true );
    }
}
