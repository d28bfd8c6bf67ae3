/*
 * One slot of the daily quest board (DailyQuests.QuestRegisters). Its Data holds the quest: what to do
 * (QuestTID and Data, the unit, spell, building or resource), how far it is (DataCurrentCount of DataMaxCount),
 * its class (0 common, 1 rare, 2 epic) and reward (crowns plus gold or stones), and NextInCt: 0 while the quest
 * runs, the time the next quest comes after one was claimed, -1 while the slot has none yet.
 * Battles add progress to the active quests (AddCurrentValue) and, at their end, send it (SendQuestToServer);
 * progress of a quest that needs a won battle is dropped when the battle gave no stars (ResetDirty goes back to
 * the count last sent). ClaimQuest and SkipQuest are done by DailyQuests.
 * PropertyChanged ("Data") follows every change of the quest.
 */
using System.ComponentModel;
using Prot2D.Game;
using SimpleJSON;

public class QuestRegister : INotifyPropertyChanged
{
	public event PropertyChangedEventHandler PropertyChanged;

	private DailyQuests _dailyQuests;
	private int _slot;
	private QuestRegisterData _data;
	private bool _dirty;
	private int _sentCount;

	public QuestRegister(DailyQuests dailyQuests, int slot)
	{
		_dailyQuests = dailyQuests;
		_slot = slot;
		_data = new QuestRegisterData();
	}

	//---------------------------------------------------------------------------------------------

	public QuestRegisterData Data
	{
		get { return _data; }
	}

	public DailyQuests DailyQuests
	{
		get { return _dailyQuests; }
	}

	public int Slot
	{
		get { return _slot; }
	}

	// A running quest that can still make progress
	public bool Active
	{
		get { return _data.NextInCt == 0 && !_data.Claimed && !_data.Completed; }
	}

	// Progress made since it was last sent
	public bool Dirty
	{
		get { return _dirty; }
	}

	public bool RequiresWinBattle
	{
		get
		{
			QuestModel model = DailyQuests.findQuestModel(_data.QuestTID);
			return model != null && model.WinBattleRequired;
		}
	}

	//---------------------------------------------------------------------------------------------

	public void AddCurrentValue(int value)
	{
		if (!Active || value <= 0)
		{
			return;
		}
		int count = _data.DataCurrentCount + value;
		if (count > _data.DataMaxCount)
		{
			count = _data.DataMaxCount;
		}
		if (count == _data.DataCurrentCount)
		{
			return;
		}
		_data.DataCurrentCount = count;
		_dirty = true;
		notify();
	}

	public void SendQuestToServer()
	{
		if (!_dirty)
		{
			return;
		}
		_dirty = false;
		_sentCount = _data.DataCurrentCount;
		_dailyQuests.save();
		Client.sendCmd(CMD.DailyQuestUpdate, CMDExtensions.sharedObjCMD, _slot.ToString(), asJson().ToString());
	}

	// Drops the progress not sent
	public void ResetDirty()
	{
		if (!_dirty)
		{
			return;
		}
		_dirty = false;
		_data.DataCurrentCount = _sentCount;
		notify();
	}

	public void ClaimQuest()
	{
		_dailyQuests.claim(this);
	}

	public void SkipQuest()
	{
		_dailyQuests.skip(this);
	}

	// The player has seen the quest (the board highlights unseen ones)
	public void SeeQuest()
	{
		if (_data.Seen || _data.NextInCt != 0)
		{
			return;
		}
		_data.Seen = true;
		_dailyQuests.save();
	}

	//---------------------------------------------------------------------------------------------

	// Puts a quest into the slot (as sent: nothing pending)
	public void setData(QuestRegisterData data)
	{
		_data = data;
		_dirty = false;
		_sentCount = data.DataCurrentCount;
		notify();
	}

	// The same quest changed (claimed, waiting)
	public void dataChanged()
	{
		_dirty = false;
		_sentCount = _data.DataCurrentCount;
		notify();
	}

	public JSONNode asJson()
	{
		JSONNode node = new JSONClass();
		node["t"].AsInt = (int)_data.QuestTID;
		node["c"].AsInt = _data.Class;
		node["d"] = _data.Data;
		node["n"].AsInt = _data.NextInCt;
		node["cc"].AsInt = _data.DataCurrentCount;
		node["mc"].AsInt = _data.DataMaxCount;
		node["cl"].AsInt = _data.Claimed ? 1 : 0;
		node["cr"].AsInt = _data.CrownsAmount;
		node["rr"] = _data.ResourceRweward;
		node["ra"].AsInt = _data.ResourceAmount;
		node["s"].AsInt = _data.Seen ? 1 : 0;
		return node;
	}

	public static QuestRegisterData readData(JSONNode node)
	{
		QuestRegisterData data = new QuestRegisterData();
		if (node == null || node["n"] == null)
		{
			return data;
		}
		data.QuestTID = (TID)node["t"].AsInt;
		data.Class = node["c"].AsInt;
		data.Data = node["d"].Value;
		data.NextInCt = node["n"].AsInt;
		data.DataCurrentCount = node["cc"].AsInt;
		data.DataMaxCount = node["mc"].AsInt;
		data.Claimed = node["cl"].AsInt != 0;
		data.CrownsAmount = node["cr"].AsInt;
		data.ResourceRweward = node["rr"].Value;
		data.ResourceAmount = node["ra"].AsInt;
		data.Seen = node["s"].AsInt != 0;
		return data;
	}

	private void notify()
	{
		if (PropertyChanged != null)
		{
			PropertyChanged(this, new PropertyChangedEventArgs("Data"));
		}
	}
}
