/*
 * Supplies candidate spot lists and projectile arcs. generatePointMTD reads a cached normalized
 * list from PointDb, keyed by requester width, attack range and target width.
 * generateNormalizedPointMTDs builds such lists with the grid helpers and rewrites their indices
 * relative to a lower-left cell. generateBezierCurve builds a cubic Bezier config whose control
 * points are lifted in proportion to the throw distance, then fills in its sampled length and
 * starting angle.
 */
using System.Collections.Generic;
using Cocos2D;
using UnityEngine;

namespace Prot2D.Ai.TPS
{
    public class Generator
    {
        public PointDb pointDb;
        public QueryLibrary queryLibrary;

        public Generator (PointDb pointDb, QueryLibrary queryLibrary)
        {
            this.pointDb = pointDb;
            this.queryLibrary = queryLibrary;
        }

        public void init ()
        {
		
        }

        /// <summary>
        /// Returns the list object stored in PointDb, so all callers share it; the lookup throws if
        /// that width, range and width combination was never saved. The float range is truncated,
        /// so 2.9 becomes 2.
        /// </summary>
        public List<PointMetadata> generatePointMTD (Query query)
        {

            int ownerRange = (int)query.genericFloatDic ["attack_range_spots_from_attentionTarget"];
            int ownerWidth = query.entityRequester.cellsCollW;
            int targetWidth = query.entityTarget.cellsCollW;
			return pointDb.retrieveNormalizedPointMTDs(ownerWidth, ownerRange, targetWidth);
        }

        /// <summary>
        /// Range 1 takes the direct neighbour ring around the target; larger ranges take an ellipse
        /// of cells.
        /// </summary>
        List<PointMetadata> generatePointMTDs (int gridCols, int gridRows, Point lowerLeftCell, int targetWidth, int targetHeight, int ownerRange, int ownerWidth, int ownerHeight)
        {
            DebugUtils.Assert (ownerRange >= 1, "generatePointIndexes::invalidRange: " + ownerRange);
            List<PointMetadata> pointMTDs = null;
            if (ownerRange == 1) {
                pointMTDs = GridExtensions.getNeighboursOf (gridCols, gridRows, lowerLeftCell, targetWidth, targetHeight, ownerWidth, ownerHeight, true, 30);
            } else {
                pointMTDs = GridExtensions.getEllipseOf (gridCols, gridRows, lowerLeftCell, targetWidth, targetHeight, ownerWidth, ownerHeight, ownerRange);
            }
            return pointMTDs;
        }


        public List<PointMetadata> generateNormalizedPointMTDs (int gridCols, int gridRows, Point lowerLeftCell, int targetWidth, int targetHeight, int ownerRange, int ownerWidth, int ownerHeight)
        {
            DebugUtils.Assert (ownerRange >= 1, "generatePointIndexes::invalidRange: " + ownerRange);
            List<PointMetadata> pointMTDs = generatePointMTDs (gridCols, gridRows, lowerLeftCell, targetWidth, targetHeight, ownerRange, ownerWidth, ownerHeight);
            List<PointMetadata> normalizedPointMTDs = new List<PointMetadata> ();
            if (pointMTDs != null) {
                // Row-major index of the lower-left cell: for (5,3) with N columns it is 3N + 5,
                // so a point at 4N + 6 becomes N + 1. The PointMetadata objects are edited in
                // place and then added to the new list.
                int startingIndx = lowerLeftCell.y * Constants.BATTLE_MAP_GRID_SPACE.numCols + lowerLeftCell.x;
                for (int i = 0; i < pointMTDs.Count; i++) {
                    pointMTDs [i].normalizedIndx -= startingIndx;
                    normalizedPointMTDs.Add (pointMTDs [i]);
                }
            }
            return normalizedPointMTDs;
        }

        public CCBezierConfig generateBezierCurve (ProjectileModel projModel, Vector2 startPos, Vector2 endPos, GridSpace gridSpace, float maxTiles = 6, int lenPoints = 2)
        {
            Vector2 touchLocation = endPos - startPos;
            Vector2 controlPoint1 = startPos + (touchLocation / 3);
            Vector2 controlPoint2 = (startPos + ((touchLocation / 3) * 2));
            // gridDestX works out to maxTiles * tileSizeX, the span of maxTiles tiles. The
            // displacement is divided by that span, so with 32-wide tiles and 6 tiles a 192-unit
            // throw gives endXMult 1.
            float fTileSizeX = 1 / gridSpace.tileSizeX;
            float fTileSizeY = 1 / gridSpace.tileSizeY;
            float gridDestX = maxTiles / fTileSizeX;
            float gridDestY = maxTiles / fTileSizeY;
            float endXMult = (touchLocation.x / gridDestX);
            float endYMult = (touchLocation.y / gridDestY);
            float magnitude = Utils.fastMagnitude (endXMult * endXMult + endYMult * endYMult);
            // A HeightMult of 0 leaves the lift unscaled rather than flattening it.
            if (projModel.HeightMult != 0) {
                magnitude *= projModel.HeightMult;
            }
            CCBezierConfig bezConfig = new CCBezierConfig ();
            bezConfig.ControlPoint1 = new Vector2 (controlPoint1.x, controlPoint1.y + magnitude);
            bezConfig.ControlPoint2 = new Vector2 (controlPoint2.x, controlPoint2.y + magnitude);
            bezConfig.EndPosition = endPos;
            bezConfig.nPointsLen = getBezierCurveLength (bezConfig, lenPoints);
            bezConfig.startAngleD = getBezierStartAngleD (bezConfig);
            return bezConfig;
        }


        /// <summary>
        /// Adds Vector2Utils.fastMagnitude between consecutive samples, starting from the origin.
        /// The loop runs while t &lt;= 1 + 1/nPoints, so nPoints 2 samples t = 0, 0.5, 1 and 1.5.
        /// </summary>
        float getBezierCurveLength (CCBezierConfig bezConfig, int nPoints = 2)
        {
            Vector2 pos = new Vector2 ();
            Vector2 lastPos = new Vector2 ();
            Vector2 origin = new Vector2 ();
            float segments = (float)(1.0 / nPoints);
            float length = 0.0f;

            for (float i = 0; i <= 1 + segments; i += segments) {
                float xa = 0;
                float xb = bezConfig.ControlPoint1.x;
                float xc = bezConfig.ControlPoint2.x;
                float xd = bezConfig.EndPosition.x;
                float x = Cocos2D.CCBezierBy.bezierat (xa, xb, xc, xd, i);


                float ya = 0;
                float yb = bezConfig.ControlPoint1.y;
                float yc = bezConfig.ControlPoint2.y;
                float yd = bezConfig.EndPosition.y;
                float y = Cocos2D.CCBezierBy.bezierat (ya, yb, yc, yd, i);

                pos.Set (origin.x + x, origin.y + y);
				length += Vector2Utils.fastMagnitude (lastPos.x, lastPos.y, pos.x, pos.y);
				lastPos = pos;
			}
			return length;
		}

		/// <summary>
		/// Takes the direction from the origin to the curve point at t = 0.05; 57.295 converts
		/// radians to degrees, and adding 360 to negatives maps -90 to 270.
		/// </summary>
		float getBezierStartAngleD (CCBezierConfig bezConfig)
		{
			float xa = 0;
			float xb = bezConfig.ControlPoint1.x;
			float xc = bezConfig.ControlPoint2.x;
			float xd = bezConfig.EndPosition.x;
			float ya = 0;
			float yb = bezConfig.ControlPoint1.y;
			float yc = bezConfig.ControlPoint2.y;
			float yd = bezConfig.EndPosition.y;
			float x = Cocos2D.CCBezierBy.bezierat (xa, xb, xc, xd, 0.05f);
			float y = Cocos2D.CCBezierBy.bezierat (ya, yb, yc, yd, 0.05f);
			// Normalize angle to [0 ..360]
			float angle = Mathf.Atan2(y,x);
			float ccD = angle*57.295f;
			if (ccD < 0) ccD += 360;
			return ccD;
		}
	}
}
