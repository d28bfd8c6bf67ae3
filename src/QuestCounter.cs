/*
 * The bar under the daily quest board: every claimed daily quest fills one of MaxQuests steps; a full bar gives
 * GemsReward gems (more in higher leagues) on ClaimReward, sent with CMD.DailyQuestReward(gems, questsClaimed), and
 * starts again. PropertyChanged ("CurrentQuestsClaimed") follows every change.
 */
using System.ComponentModel;
using Prot2D.Game;

public class QuestCounter : INotifyPropertyChanged
{
	public const int MAX_QUESTS = 5;
	public const int BASE_GEMS_REWARD = 10;
	public const int GEMS_PER_LEAGUE = 2;

	public event PropertyChangedEventHandler PropertyChanged;

	private DailyQuests _dailyQuests;
	private int _claimed;

	public QuestCounter(DailyQuests dailyQuests)
	{
		_dailyQuests = dailyQuests;
	}

	public int CurrentQuestsClaimed
	{
		get { return _claimed; }
	}

	public int MaxQuests
	{
		get { return MAX_QUESTS; }
	}

	public bool IsFull
	{
		get { return _claimed >= MAX_QUESTS; }
	}

	// Gems of a full bar: a base plus a few for every league above the lowest
	public int GemsReward
	{
		get
		{
			int league = 0;
			Leagues leagues = _dailyQuests.Player.getLeagues();
			if (leagues != null && leagues.getCurrent() != null)
			{
				league = System.Math.Max(0, LeaguesModel.getIndexLeague(leagues.getCurrent()));
			}
			return BASE_GEMS_REWARD + GEMS_PER_LEAGUE * league;
		}
	}

	public void ClaimReward()
	{
		if (!IsFull)
		{
			return;
		}
		int gems = GemsReward;
		int claimed = _claimed;
		ResourceManager resources = _dailyQuests.Player.getResourceManager();
		if (resources != null)
		{
			resources.modifyCurrentValue(EResource.GEMS, gems, null);
		}
		setClaimed(0);
		_dailyQuests.save();
		Client.sendCmd(CMD.DailyQuestReward, CMDExtensions.sharedObjCMD, gems.ToString(), claimed.ToString());
	}

	//---------------------------------------------------------------------------------------------

	// One more daily quest claimed (the bar does not go past full)
	public void addClaimed()
	{
		if (_claimed < MAX_QUESTS)
		{
			setClaimed(_claimed + 1);
		}
	}

	public void setClaimed(int claimed)
	{
		if (claimed < 0)
		{
			claimed = 0;
		}
		if (claimed > MAX_QUESTS)
		{
			claimed = MAX_QUESTS;
		}
		if (claimed == _claimed)
		{
			return;
		}
		_claimed = claimed;
		if (PropertyChanged != null)
		{
			PropertyChanged(this, new PropertyChangedEventArgs("CurrentQuestsClaimed"));
		}
	}
}
