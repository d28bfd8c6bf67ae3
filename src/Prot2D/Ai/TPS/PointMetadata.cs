/*
 * Holds one candidate spot (id, index relative to the target's reference cell, side flags) and, in
 * PointProperties, a target's mutable state for that spot.
 */
using Cocos2D;

namespace Prot2D.Ai.TPS
{
	public class PointMetadata
	{
		public byte pointID;
		public int normalizedIndx;
		public Side side;

		public PointMetadata (byte pointID, int pointIndx, Side side)
		{
			this.pointID = pointID;
			this.normalizedIndx = pointIndx;
			this.side = side;
		}
	}

	public class PointProperties
	{
		public const byte STATE_EMPTY = 0;
		public const byte STATE_OCCUPIED = 1;
		public const byte STATE_CLAIMED = 2;

		public byte state;
		public bool wallPoint;
		public Building wall;

		public PointProperties ()
		{
		}

		public bool isValid ()
		{
			return state == STATE_EMPTY;
		}

		/// <summary>
		/// Returns the raw state, so a claimed point counts as 2.
		/// </summary>
		public int occupiedCount ()
		{
			return state;
		}
	}
}
