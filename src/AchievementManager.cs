/*
 * Keeps a table of achievement progress keyed by ID and sends unlock progress to Unity's Social
 * API, logging whether each report succeeded. The constructor first builds an empty table and then
 * checks the main player's level. That level check is skipped when the DataPersistent singleton or
 * its main player is null.
 */
using UnityEngine;
using System.Collections.Generic;

public class AchievementManager
{
    private Dictionary<string, AchievementInfo> _achievements;

    public AchievementManager()
    {
        // Order matters: the table has to exist before finishAchievement reads it.
        initAchievement();
        checkAllAchievement();
    }
    public void initAchievement()
    {
        // Assigning a new dictionary discards any entries tracked before.
        _achievements = new Dictionary<string, AchievementInfo>();
    }

    public void checkAllAchievement()
    {
        // Both null checks protect the chained getPlayerInfo().getPlayerLevel() call below.
        if (Singleton<DataPersistent>.Instance != null && Singleton<DataPersistent>.Instance.getMainPlayer() != null)
        {
            int level = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerLevel();
            reachLevel(level);
        }
    }

    public void achievementIncrement(string achievementID, int value)
    {
    }

    private AchievementInfo getAchivement(string ID)
    {
        return null;
    }

    public void showAchievementsUI()
    {
        Social.ShowAchievementsUI();
    }

    public void reachLevel(int level)
    {

    }

    public void finishAchievement(string id, int amount)
    {
        AchievementInfo info;
        // IDs missing from the table go to the else branch and nothing is reported.
        if (_achievements.TryGetValue(id, out info))
        {
            if (!info.isUnlock)
            {
                // A max of zero or less means there is no cap, so progress is always reported.
                // With a positive max, for example max 5 and current 5, the report is skipped.
                if (info.max > 0)
                {
                    if (info.current < info.max)
                        Social.ReportProgress(id, amount, reportProgressListener);
                }
                else
                {
                    Social.ReportProgress(id, amount, reportProgressListener);
                }
            }
        }
        else
        {
            Debug.Log("asdfasd");
        }
    }

    public void achievement_reach_level_2(bool finish)
    {
    }

    public void achievement_reach_level_3()
    {
    }

    public void achievement_reach_level_4()
    {
    }

    public void achievement_reach_level_5()
    {
    }

    public void achievement_reach_level_6()
    {
    }

    void reportProgressListener(bool success)
    {
        if (success)
            Debug.Log("report progress successful");
        else
            Debug.Log("report progress failed");
    }

    /// <summary>
    /// Data for one achievement. isUnlock skips reporting entirely, and current with max drive the
    /// cap check in finishAchievement.
    /// </summary>
    public class AchievementInfo
    {
        public string achievementIndex;
        public string achievementID;
        public int current;
        public int max;
        public bool isUnlock;
        public AchievementInfo()
        {
        }
    }
}
