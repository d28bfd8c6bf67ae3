/*
 * Decides whether the player may place a unit on the battle map and reports why not, with simple
 * checks of the player's army, shield and mana. A refused unit placement shows a red on-screen
 * message, limited by shared static state so that repeated refusals do not flood the screen. The
 * other checks only read player, resource and timer state and show nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActionConstraints {

	/// <summary>
	/// Time of the last message shown, in seconds since startup, compared with _msgFrequency to
	/// limit repeats of the same message.
	/// </summary>
	static public float _timestamp;
	static public float _msgFrequency = 1f;

	/// <summary>
	/// The last message shown and the one just chosen; a message that differs from the last one is
	/// shown at once, even inside the time window.
	/// </summary>
	static public TID _lastTIDMsg;
	static public TID _currentTIDMsg;

	public ActionConstraints () {}

	public static bool checkCanSpawnUnitConstraints (
		BattleMap battleMap, 
		SpawnProtectionArea spawnProcArea, 
		AttackItems atkItems,
		AttackItem AItemInfo, 
		int spawnx, 
		int spawny) {

		// Converts the spawn cell from BATTLE_MAP_GRID_SPACE into BATTLE_MAP_HRCHY_GRID_SPACE
		// coordinates, the form that both map checks below take.
		var placementPoint = GridExtensions.gridSpaceToGridSpace (spawnx, spawny, Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
		string msg = null;
		bool isValid = true;

		// can not spawn in spawn protection area
		if (battleMap.map.isSpawnProtectionArea (placementPoint)) {
			_currentTIDMsg = TID.TID_INVALID_PLACEMENT;
			msg = TextModel.findByNameAndReplaceLbs (TID.TID_INVALID_PLACEMENT, new KeyValuePair<string, string>[0]);
			// The protection area is first lerped to red, then lerped again to the same red with
			// alpha zero.
			spawnProcArea.colorLerp (0, 1, SpawnProtectionArea.red, false);
			var red = SpawnProtectionArea.red;
			red.a = 0f;
			spawnProcArea.colorLerp (6, 1, red, true);
			isValid = false;
		} else if (battleMap.map.isHrchCellBlocked (placementPoint)) {
			_currentTIDMsg = TID.TID_INVALID_PLACEMENT;
			msg = TextModel.findByNameAndReplaceLbs (TID.TID_INVALID_PLACEMENT, new KeyValuePair<string, string>[0]);
			isValid = false;
		} else if ( AItemInfo.getCount () <= 0) {
			isValid = false;
		}

		if (!isValid) {
			// With _msgFrequency 1, a second refusal of the same message 0.4 s later shows
			// nothing; a refusal of a different message, or one 1.2 s later, is shown.
			if (_currentTIDMsg != _lastTIDMsg || Time.realtimeSinceStartup - _timestamp > _msgFrequency ) {
				_timestamp = Time.realtimeSinceStartup;
				_lastTIDMsg = _currentTIDMsg;
				SingletonMono<BothGUIManager>.Instance.showMessage (msg, Color.red);
			}
		}

		return isValid;
	}

	public static bool checkCanSpawnSpellConstraints (
		BattleMap battleMap,
		AttackItem AItemInfo, 
		Point cell) {

		bool isValid = true;
		string msg = null;

		if (!isValid) {
			SingletonMono<BothGUIManager>.Instance.showMessage (msg, Color.red);
		}

		return isValid;
	}

	public static bool hasArmy (Player mp) {
		int armyAmount = mp.getAttackSys ().getTotalArmyCount ();
		return armyAmount > 0;
	}

	public static bool hasShield (Player mp) {
		double ct = mp.getPlayerInfo ().getShieldCT ();
		// A positive number of seconds left until the shield time means the shield is still
		// active.
		double remaining = SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec (ct);
		return remaining > 0;
	}

	public static bool isMinArmyTrained (Player mp) {
		return true;
	}

	public static bool isManaFullyCharged (Player mp) {

		bool isTrue = true;

		SpellEquipped spellsEquipped = mp.getSpellEquipped ();

		if (spellsEquipped.haveSpellsEquipped()) {

			float MIN_MANA_PERCENTAGE_CHARGED = 0f;

			int byteArray = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().getCurrentValue(EResource.MANA);
			int byteSize = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().getMaxValue(EResource.MANA);
			// Example: 30 of 120 gives 25; a max of zero gives 0 instead of dividing by zero.
			float curPercentage = byteSize > 0 ? (float)byteArray / byteSize * 100f : 0f;

			isTrue = curPercentage >= MIN_MANA_PERCENTAGE_CHARGED;
		}

		return isTrue;
	}
}
