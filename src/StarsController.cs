/*
 * Keeps BattleInfo's star count in step with destruction: one star per 50 percent destroyed plus
 * one once addStar has run.
 */
using UnityEngine;

public class StarsController
{
    private BattleInfo battleInfo;
    private bool thStar;

    public StarsController(BattleInfo battleInfo)
    {
        this.battleInfo = battleInfo;
    }

    public void addStar(int star)
    {
        battleInfo.addCurStars(1);
        thStar = true;
    }

    public int checkStars(float pcDestroyed)
    {
        int curStars = battleInfo.getCurStars();
        // E.g. 74.6 rounds to 75, integer division gives 1, plus 1 after addStar: 2.
        int starsDestroyed = Mathf.RoundToInt(pcDestroyed) / 50 + (thStar ? 1 : 0);
        int difference = starsDestroyed - curStars;
        // if difference is positive, player is NOT losing stars
        battleInfo.addCurStars(difference);
        return difference;
    }
}
