using System;

/// <summary>
/// One row of the "achievements" table (quoted text cells). Action is the name of a TAction;
/// ActionData its argument (a comma list of names, or "small"/"big"); the achievement is done
/// when ActionCount (or, for level and crown goals, ActionTarget) is reached. Type "Daily" marks a
/// daily achievement, rewarded with the league's battle bonus times GoldRewardLeagueBonusMulti and
/// available again after CoolDownTimeSec. PreRequisite names the achievement (comma list) that
/// has to be completed first.
/// </summary>
[Serializable]
public class AchievementModel : BaseModel<AchievementModel>
{
    public string Name;
    public string Type;
    public string Action;
    public string ActionData;
    public int ActionTarget;
    public int ActionCount;
    public string PreRequisite;
    public int LevelRequired;
    public bool IsAccumulative;
    public int GemsReward;
    public int GoldRewardLeagueBonusMulti;
    public int CoolDownTimeSec;
    public int Priority;
}
