/*
 * Hands out negative IDs from two descending counters, one starting at -5000 and one at -4000 for
 * unit-battle IDs, and moves them past IDs that were already loaded so that new IDs do not repeat
 * them.
 */
using UnityEngine;

public static class AdminID {

	public static class FixedID {
		public const int UnitBattleGameId = -4000;
		public const int UnitBattleGameMaxId = -5000;
		public const int InternalGameId = -5000;
	}

	static int nextValidID;
	static int nextNegValidID	= -5000;

	static int nextNegValidUnitID	= -4000;

	public static int getNextValidID () {
		int validID = 0;
		validID = nextNegValidID;
		nextNegValidID--;
		return validID;
	}

	public static int getNextValidUnitBattleID () {
		int validID = nextNegValidUnitID;
		nextNegValidUnitID--;
		return validID;
	}

	/// <summary>
	/// With nextNegValidID at -5001, a lastID of -5003 sets it to -5004, and a lastID of -4990
	/// leaves it as it is; an ID of zero only logs an error.
	/// </summary>
	public static void lastUsedID (int lastID) {

		if (lastID < 0) {
			if (lastID <= nextNegValidID) {
				nextNegValidID = lastID - 1;
			}
		} else if (lastID > 0) {
			if (nextValidID <= lastID) {
				nextValidID = lastID + 1;
			}
		} else {
			Debug.LogError("ID == 0. Json maps should not have 0 Ids..");
		}
	}

	public static void resetNextValidID () {
		nextValidID = 0;
		nextNegValidID	= -5000;
	}
	public static void resetNextUnitValidID () {
		nextNegValidUnitID	= -4000;
	}
}
