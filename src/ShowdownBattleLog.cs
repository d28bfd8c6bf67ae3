/*
 * One battle of a showdown's battle log (ShowdownBatteLogLeaderboardData): who attacked whom, stars,
 * destruction and the replay, which ClickInReplay plays while it has not expired (REPLAY_EXPIRES_DAYS).
 */
using System.ComponentModel;
using SimpleJSON;
using UnityEngine;

public class ShowdownBattleLog : INotifyPropertyChanged
{
	public event PropertyChangedEventHandler PropertyChanged;

	private Showdown _parent;
	private int _index;
	private ShowdownBattleLogData _data;

	public ShowdownBattleLog(Showdown parent, int index)
	{
		_parent = parent;
		_index = index;
		_data = new ShowdownBattleLogData();
	}

	public void Read(JSONNode node)
	{
		_data = new ShowdownBattleLogData();
		_data.Read(node);
		if (PropertyChanged != null)
		{
			PropertyChanged(this, new PropertyChangedEventArgs("Data"));
		}
	}

	public ShowdownBattleLogData Data
	{
		get { return _data; }
	}

	public int Index
	{
		get { return _index; }
	}

	public void ClickInReplay()
	{
		if (string.IsNullOrEmpty(_data.ReplayId))
		{
			return;
		}
		if (SingletonMono<GlobalTimePlanner>.Instance.isComplete(_data.ExpireTime))
		{
			SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_TEXT_REPLAY_EXPIRED, Color.red);
			return;
		}
		_parent.Player.getReplaySys().downloadAndPlayReplay(_data.ReplayId);
	}

	public void Dispose()
	{
		PropertyChanged = null;
	}
}
