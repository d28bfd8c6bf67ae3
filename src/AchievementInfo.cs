/*
 * Tracks one player's progress on a single achievement against the target count held in its model.
 * Progress is clamped so it never exceeds that target. Gold and stone rewards scale with the main
 * player's current league and level. A cooldown is kept as an absolute completion time set by
 * setNextCompletionTime and later compared with the current time.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using EvtaDor.Framework.TriggerSys;

public class AchievementInfo {
    public ObscuredInt _value;
    public AchievementModel model;
    public ObscuredDouble completionTime;
    public ObscuredInt totalCount;

    public AchievementInfo(AchievementModel newModel)
    {
        model = newModel;
    }

	/// <summary>
	/// For accumulative models, the baseline from AchievementSys is subtracted first, then the
	/// result is clamped to the target; e.g. value 25, baseline 12, target 10 gives 13, clamped to
	/// 10.
	/// </summary>
	public void setValue(int value) {
        if (model.IsAccumulative) {
			value -= AchievementSys.getAccumulativeValue(model);
        }
		_value = (ObscuredInt)Mathf.Min(value, getTargetCount());
	}

	public int getValue() {
        return _value;
    }

    public bool isFinish() {
        return _value >= getTargetCount();
    }

    public int getTargetCount() {
		// Reach-crowns achievements measure against ActionTarget, and all others against
		// ActionCount. A non-positive target requests an application reload, but the value is
		// still returned.
		switch (AchievementSys.stringToEAchivemenetActions(model.Action))
		{
			case TAction.ach_reach_crowns:
				if (model.ActionTarget <= 0) { SingletonMono<GameApplication>.Instance.doReload(); }
				return model.ActionTarget;
		}
		if (model.ActionCount <= 0) { SingletonMono<GameApplication>.Instance.doReload(); }
        return model.ActionCount;
    }

    public int getGemReward() {
        return model.GemsReward;
    }

    public int getGoldReward() {
        Player mainPlayer = Singleton<DataPersistent>.Instance.getMainPlayer();
        TID currLeague = mainPlayer.getPlayerInfo().getLeague();
        int currLeagueLevel = mainPlayer.getPlayerInfo().getLeagueLevel();
        LeaguesModel leagueModel = BaseModel<LeaguesModel>.getByTID(currLeague, currLeagueLevel);
        int goldBattleBonus = leagueModel.BattleBonusGold;
        // The league's battle bonus is multiplied by the model's multiplier, e.g. a bonus of 50
        // and a multiplier of 3 give 150.
        return goldBattleBonus * model.GoldRewardLeagueBonusMulti;
    }

    public int getStoneReward()
    {
        Player mainPlayer = Singleton<DataPersistent>.Instance.getMainPlayer();
        TID currLeague = mainPlayer.getPlayerInfo().getLeague();
        int currLeagueLevel = mainPlayer.getPlayerInfo().getLeagueLevel();
        LeaguesModel leagueModel = BaseModel<LeaguesModel>.getByTID(currLeague, currLeagueLevel);
        int stoneBattleBonus = leagueModel.BattleBonusStone;
        return stoneBattleBonus * model.GoldRewardLeagueBonusMulti;
    }

    public void setNextCompletionTime() {
        completionTime = SingletonMono<GlobalTimePlanner>.Instance.nowSec() + model.CoolDownTimeSec;
    }

    public bool isInCoolDown()
    {
		// This stays true until the time stored by setNextCompletionTime has passed.
		return SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec(completionTime) > 0;
    }

    public double getRemainingTime()
    {
		return SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec(completionTime);
    }

    /// <summary>
    /// Copies the progress, completion time and model from the other record; totalCount is left
    /// unchanged.
    /// </summary>
    public void copyData(AchievementInfo dailyAchievement)
    {
        _value = dailyAchievement._value;
        completionTime = dailyAchievement.completionTime;
        model = dailyAchievement.model;
    }
}
