/*
 * Computes the trophy window for an opponent search from the player's attack points and the
 * town-hall level table. It also keeps a byte index that cycles through the rows of a constant
 * table.
 */
using UnityEngine;

public class CrownBasket {

        #region Data
        byte index;
        Player player;
        #endregion

        #region Constructors
        public CrownBasket(Player newPlayer) {
            player = newPlayer;
        }
        #endregion

        public void increment() {
            // The index wraps to 0 after the last row of the first dimension; getBasket does not
            // read it.
            index = (byte)(++index % (Constants.CROWNS_BASKET_MIN_MAX_ARR.GetLength(0)));
        }

        public int[] getBasket(int thLevel) {
            PlayerInfo info = player.getPlayerInfo();
            int totalCrowns = info.getAtkPoints();
            TownHallLevelModel thlevelModel = BaseModel<TownHallLevelModel>.FindByName(thLevel.ToString(), 1);


            int resetCrowns = Mathf.Max(totalCrowns, thlevelModel.MinMatchMaking);

            int minCrownOppPossible = BaseModel<GlobalsModel>.FindByName("ABSOLUTE_MIN_MATCH_MAKING_POINTS", 1).NumberValue;

            int[] basket = new int[2];
            // Example: 800 points, a level minimum of 500, base 400 and range 0.25 give a centre
            // of 800 and a window of [700, 900]. Only the lower bound is raised to the absolute
            // minimum.
            int MMpercent = Mathf.FloorToInt(thlevelModel.MatchMakingBase * Constants.MATCH_MAKING_POINTS_RANGE_PC);
            basket[0] = resetCrowns - MMpercent;
            basket[1] = resetCrowns + MMpercent;
            if (basket[0] < minCrownOppPossible) {
                basket[0] = minCrownOppPossible;
            }
            return basket;
        }

        public byte getIdx() {
            return index;
        }
    }
