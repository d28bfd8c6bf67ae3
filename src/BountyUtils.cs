/*
 * Builds a reward pair, gold/food then stones, from a league's bronze values scaled by battle
 * stars; the overload below takes the league from the main player.
 */
using UnityEngine;

public static class BountyUtils
{
	public static int[] getBountyGFAndStonesReward(int bountyLvl, LeaguesModel leagueM, int battleStars= 3)
	{
		int[] result = new int[2];
		// Any other level leaves both entries zero.
		if (bountyLvl == 1)
		{
			result[0] = leagueM.BronzeBountyRewardGoldFood;
			result[1] = leagueM.BronzeBountyRewardStones;
		}

		if (battleStars != 3)
		{
			// Two stars on 300 gives round(600 / 3f) = 200.
			result[0] = Mathf.RoundToInt(result[0] * battleStars / 3f);
			result[1] = Mathf.RoundToInt(result[1] * battleStars / 3f);
		}

		return result;
	}

    public static int[] getBountyGFAndStonesReward(int bountyLvl, int crowns, int battleStars = 3)
    {
        LeaguesModel leagueM = BaseModel<LeaguesModel>.getByTID(Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getLeague(), Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getLeagueLevel());
        return getBountyGFAndStonesReward(bountyLvl, leagueM, battleStars);
    }
}
