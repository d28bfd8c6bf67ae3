/*
 * Summary of one recorded battle for replay lists: identity and expiry, both players with their
 * clans, leagues, crowns, honor and points, loot, stars, battle percentage and map cells. Apart
 * from setState, every member only returns data.
 */
namespace Prot2D.Replay
{
    public interface IShortReplayLog
    {
        void setState(ReplayLog.State newState);
        ReplayLog.State getState();

        string getReplayID();
        double getExpireTime();
        bool isExpired();

		string getDefenderID();
        string getDefenderName();
        bool isVictory();

		double getBattleCompleteTime();
		double getBattleStartTime();
		double getBattleTimeAgo();

		int getGold();
		int getFood();

		int getAtkTownHallLevel();
		int getDefTownHallLevel();


        int getStones();
		float getBattlePercentage();

		int getStars();
        string getDefenderClanName();
		int getDefenderXP();
        int getDefenderLevel();

        //
        // Attack logs
        //

        bool isAttackReplay();

        string getAttackerID();
        string getAttackerName();
        int getAttackerLevel();
        int getAttackerXP();
        Point getDefenderMapCell();
        Point getAttackerMapCell();

        //
        // PvP logs
        //

        int getDefenderHonor();
        int getAttackerHonor();

        //
        // Both

        short getDefenderCrowns();
        TID getDefenderLeague();
        int getDefenderLeagueLevel();

        short getAttackerCrowns();
        TID getAttackerLeague();
        int getAttackerLeagueLevel();

        int getAttackerPoints();
        int getDefenderPoints();

        /// <summary>
        /// Fills both new crown totals through out parameters in one call, attacker first.
        /// </summary>
        void getCrownsAfterBattle(out int newAtkCrowns, out int newDefCrowns);

        /**
         * Return attacker and defender diff
         * X'= X - _X
         * Y'= Y - _Y
         */
        void getCrownsBattleDiff(out int atkCrownsDiff, out int defCrownsDiff);

		AttackItems getAttackItems ();
        ClanInfo getAtkClanInfo();
        ClanInfo getDefClanInfo();

        TID getDefenderNodeTID();
        TID getAttackerNodeTID();

        /// <summary>
        /// A byte, so the bounty level ranges from 0 to 255.
        /// </summary>
        byte getBountyLevel();
	}
}
