/*
 * Battle rules shared by the battle, its report and the replays: what a unit looks for, stars from
 * the destroyed part, and the crowns (and match-making points) that change hands. Crowns work like
 * a rating: the crowns at stake come from the town halls' BattleCrowns and are shared by how
 * likely the attacker was to win (a stronger defender gives more for a win and takes less for a
 * loss); each star wins a third of them, no star loses the attacker's part. Only PvP battles
 * change crowns.
 */
using UnityEngine;

public static class BattleUtils
{
	// Crowns (or points) of both players after the battle, by stars won (0..3).
	public class CrownsResult
	{
		public int[] atkCronwsAfterBattle = new int[4];
		public int[] defCronwsAfterBattle = new int[4];
		// what the attacker wins with three stars / loses with none
		public int atkWinCrownsMax;
		public int atkLoseCrownsMax;
	}

	// rating difference at which the stronger side is ten times as likely to win
	private const float RATING_SCALE = 400f;

	// The target a unit searches: its preferred building class while such a building stands.
	public static TID decideTIDLookFor(Unit unit) {
		TID searchTID = TIDExtensions.buildingClassToTID(unit.unitModel.PreferedTargetBuildingClass);
		if (searchTID != TID.ANY_BUILDING && !unit.battleMap.buildingClassesCounter.existInBattle(unit)) {
			searchTID = TID.ANY_BUILDING;
		}
		return searchTID;
	}

	// destroyed: 0..1. Half the base gives a star, all of it (town hall included) three.
	public static int pertentageDestroyedToStars(float destroyed) {
		if (destroyed >= 1f) {
			return 3;
		}
		return Mathf.RoundToInt(destroyed * 100f) / 50;
	}

	// atkMaxCrowns/defMaxCrowns: BattleCrowns of each town-hall level (0 when the defender has none).
	public static CrownsResult calculateCrowns(int atkCrowns, int atkMaxCrowns, int defCrowns, int defMaxCrowns, bool isPVP) {
		int stake = defMaxCrowns > 0 ? (atkMaxCrowns + defMaxCrowns) / 2 : atkMaxCrowns;
		return calculate(atkCrowns, defCrowns, stake, isPVP);
	}

	// Match-making points move the same way, with the attacker's town-hall level's stake.
	public static CrownsResult calculateMatchMakingPoints(int atkPoints, int defPoints, int atkTownHallLevel, bool isPVP) {
		int stake = 0;
		TownHallLevelModel model = BaseModel<TownHallLevelModel>.FindByName(atkTownHallLevel.ToString(), 1);
		if (model != null) {
			stake = model.BattleCrowns;
		}
		return calculate(atkPoints, defPoints, stake, isPVP);
	}

	private static CrownsResult calculate(int atk, int def, int stake, bool changes) {
		CrownsResult result = new CrownsResult();
		if (changes && stake > 0) {
			float atkWinChance = 1f / (1f + Mathf.Pow(10f, (def - atk) / RATING_SCALE));
			result.atkWinCrownsMax = Mathf.Max(1, Mathf.RoundToInt(stake * (1f - atkWinChance)));
			result.atkLoseCrownsMax = Mathf.Max(1, Mathf.RoundToInt(stake * atkWinChance));
		}

		result.atkCronwsAfterBattle[0] = Mathf.Max(0, atk - result.atkLoseCrownsMax);
		result.defCronwsAfterBattle[0] = def + result.atkLoseCrownsMax;
		for (int stars = 1; stars <= 3; stars++) {
			int won = Mathf.RoundToInt(result.atkWinCrownsMax * stars / 3f);
			result.atkCronwsAfterBattle[stars] = atk + won;
			result.defCronwsAfterBattle[stars] = Mathf.Max(0, def - won);
		}
		return result;
	}
}
