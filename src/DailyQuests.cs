/*
 * The main player's daily quests: NUM_QUESTS slots (QuestRegister), each holding a quest rolled by
 * QuestFactory.GetNextQuest from the quests table and the player's village (so new quests are rolled only in the
 * village), and the reward bar (QuestCounter).
 *   - A new quest gets a class (common 60%, rare 30%, epic 10%) and a reward for it: crowns, plus the league's
 *     battle bonus in gold or, for a player with a stone storage, in stones, times the class (1, 2, 3).
 *   - Claiming a completed quest (QuestRegister.ClaimQuest) gives the reward, fills the bar one step, counts for the
 *     achievements (QuestController) and empties the slot for DAILY_QUEST_COOL_DOWN_HOURS; then a new quest comes.
 *   - Skipping (QuestRegister.SkipQuest) replaces a running quest with a new one, once every
 *     DAILY_QUEST_COOL_DOWN_HOURS (SkipCt: when the next skip is allowed).
 * Commands: CMD.DailyQuestUpdate / DailyQuestClaim / DailyQuestSkip (see CMD) with the register's JSON.
 * Game state qst["dq"]: {"r":[register JSON per slot],"sk":skipCt,"cq":quests claimed towards the bar,
 *   "qc":daily quests completed ever (QuestController)}; without it the copy kept with SaveSys is used.
 * PropertyChanged ("SkipCt") when the skip time changes; each register and the counter tell their own changes.
 */
using System;
using System.ComponentModel;
using EvtaDor.Quest;
using Prot2D.Game;
using SimpleJSON;
using UnityEngine;

public class DailyQuests : INotifyPropertyChanged
{
	public const int NUM_QUESTS = 3;
	public const int DEFAULT_COOL_DOWN_HOURS = 6;
	public const int DEFAULT_GOLD_REWARD = 100;
	public const int DEFAULT_STONES_REWARD = 10;

	private static readonly int[] CLASS_WEIGHTS = { 60, 30, 10 };
	private static readonly int[] CROWNS_BY_CLASS = { 2, 4, 6 };

	public const string SAVE_KEY = "DAILY_QUESTS";
	public const string GAME_STATE_KEY = "dq";

	public event PropertyChangedEventHandler PropertyChanged;

	private Player _player;
	private QuestRegister[] _questRegisters;
	private QuestCounter _questCounter;
	private int _skipCt;
	private int _plannerId = -1;
	private bool _sceneListener;
	private bool _disposed;

	public DailyQuests(Player player)
	{
		_player = player;
		_questRegisters = new QuestRegister[NUM_QUESTS];
		for (int i = 0; i < NUM_QUESTS; i++)
		{
			_questRegisters[i] = new QuestRegister(this, i);
		}
		_questCounter = new QuestCounter(this);
	}

	//---------------------------------------------------------------------------------------------

	public void Read(JSONNode qst)
	{
		JSONNode state = qst != null ? qst[GAME_STATE_KEY] : null;
		if (state == null || state["r"] == null)
		{
			string saved = Singleton<SaveSys>.Instance.getString(SAVE_KEY, string.Empty);
			state = string.IsNullOrEmpty(saved) ? null : JSONNode.Parse(saved, false);
		}

		if (state != null)
		{
			JSONArray registers = state["r"].AsArray;
			for (int i = 0; i < NUM_QUESTS; i++)
			{
				JSONNode node = registers != null && i < registers.Count ? registers[i] : null;
				_questRegisters[i].setData(QuestRegister.readData(node));
			}
			_skipCt = state["sk"].AsInt;
			_questCounter.setClaimed(state["cq"].AsInt);
		}

		if (!_sceneListener)
		{
			_sceneListener = true;
			SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onSceneLoaded;
		}
		schedule();
	}

	public void Dispose()
	{
		_disposed = true;
		stopPlanner();
		if (_sceneListener)
		{
			_sceneListener = false;
			SceneManager scenes = SingletonMono<SceneManager>.InstanceNoNCreating;
			if (scenes != null)
			{
				scenes.OnBattleMapSceneWasLoaded -= onSceneLoaded;
			}
		}
		PropertyChanged = null;
	}

	//---------------------------------------------------------------------------------------------

	public QuestRegister[] QuestRegisters
	{
		get { return _questRegisters; }
	}

	public QuestCounter QuestCounter
	{
		get { return _questCounter; }
	}

	// When the next skip is allowed (unix seconds; 0 = now)
	public int SkipCt
	{
		get { return _skipCt; }
	}

	public Player Player
	{
		get { return _player; }
	}

	//---------------------------------------------------------------------------------------------
	// Claim and skip (QuestRegister)

	public void claim(QuestRegister register)
	{
		QuestRegisterData data = register.Data;
		if (_disposed || data.NextInCt != 0 || data.Claimed || !data.Completed)
		{
			return;
		}

		PlayerInfo info = _player.getPlayerInfo();
		info.setCrowns(info.getCrowns() + data.CrownsAmount);
		ResourceManager resources = _player.getResourceManager();
		if (resources != null && data.ResourceAmount > 0)
		{
			resources.modifyCurrentValue(rewardResource(data), data.ResourceAmount, null);
		}

		data.Claimed = true;
		data.NextInCt = SingletonMono<GlobalTimePlanner>.Instance.nowSecAsInt() + coolDownSec();
		register.dataChanged();
		_questCounter.addClaimed();

		QuestController questController = _player.getQuestController();
		if (questController != null)
		{
			questController.addQuestCompleted();
		}

		save();
		Client.sendCmd(CMD.DailyQuestClaim, CMDExtensions.sharedObjCMD, register.Slot.ToString(), data.CrownsAmount.ToString(),
			data.ResourceRweward, data.ResourceAmount.ToString(), register.asJson().ToString());
		schedule();
	}

	public void skip(QuestRegister register)
	{
		QuestRegisterData data = register.Data;
		if (_disposed || data.NextInCt != 0 || data.Claimed)
		{
			return;
		}
		GlobalTimePlanner timePlanner = SingletonMono<GlobalTimePlanner>.Instance;
		if (!timePlanner.isComplete(_skipCt))
		{
			return;
		}
		if (!roll(register, false))
		{
			return;
		}

		_skipCt = timePlanner.nowSecAsInt() + coolDownSec();
		save();
		Client.sendCmd(CMD.DailyQuestSkip, CMDExtensions.sharedObjCMD, register.Slot.ToString(), _skipCt.ToString(), register.asJson().ToString());
		notify("SkipCt");
	}

	//---------------------------------------------------------------------------------------------
	// New quests

	// Rolls a quest into every slot that has none or whose waiting time is over (in the village only: the quests
	// depend on its buildings)
	public void refill()
	{
		if (_disposed || !SingletonMono<SceneManager>.Instance.isVillage())
		{
			return;
		}
		GlobalTimePlanner timePlanner = SingletonMono<GlobalTimePlanner>.Instance;
		bool changed = false;
		for (int i = 0; i < _questRegisters.Length; i++)
		{
			QuestRegisterData data = _questRegisters[i].Data;
			bool empty = data.NextInCt < 0 || (data.NextInCt > 0 && timePlanner.isComplete(data.NextInCt));
			if (empty && roll(_questRegisters[i], true))
			{
				changed = true;
			}
		}
		if (changed)
		{
			save();
		}
		schedule();
	}

	private bool roll(QuestRegister register, bool send)
	{
		TID questTid;
		string subject;
		int count;
		try
		{
			QuestFactory.GetNextQuest(_player, out questTid, out subject, out count);
		}
		catch (Exception e)
		{
			Debug.LogWarning("DailyQuests: no quest for slot " + register.Slot + ": " + e.Message);
			return false;
		}
		if (questTid == TID.TID_NONE)
		{
			return false;
		}

		QuestRegisterData data = new QuestRegisterData();
		data.QuestTID = questTid;
		data.Data = subject;
		data.DataMaxCount = Math.Max(1, count);
		data.NextInCt = 0;
		data.Class = rollClass();
		setReward(data);
		register.setData(data);

		if (send)
		{
			Client.sendCmd(CMD.DailyQuestUpdate, CMDExtensions.sharedObjCMD, register.Slot.ToString(), register.asJson().ToString());
		}
		return true;
	}

	private static int rollClass()
	{
		int total = 0;
		for (int i = 0; i < CLASS_WEIGHTS.Length; i++)
		{
			total += CLASS_WEIGHTS[i];
		}
		int pick = UnityEngine.Random.Range(0, total);
		for (int i = 0; i < CLASS_WEIGHTS.Length; i++)
		{
			if (pick < CLASS_WEIGHTS[i])
			{
				return i;
			}
			pick -= CLASS_WEIGHTS[i];
		}
		return 0;
	}

	private void setReward(QuestRegisterData data)
	{
		int times = data.Class + 1;
		Leagues leagues = _player.getLeagues();
		LeaguesModel league = leagues != null ? leagues.getCurrent() : null;

		bool stones = _player.getEntitties().getBuildingByTID(TID.TID_BUILDING_STONE_STORAGE) != null && UnityEngine.Random.value < 0.5f;
		int amount;
		if (stones)
		{
			amount = league != null && league.BattleBonusStone > 0 ? league.BattleBonusStone : DEFAULT_STONES_REWARD;
		}
		else
		{
			amount = league != null && league.BattleBonusGold > 0 ? league.BattleBonusGold : DEFAULT_GOLD_REWARD;
		}

		data.ResourceRweward = stones ? "stones" : "gold";
		data.ResourceAmount = amount * times;
		data.CrownsAmount = CROWNS_BY_CLASS[Mathf.Clamp(data.Class, 0, CROWNS_BY_CLASS.Length - 1)];
	}

	public static EResource rewardResource(QuestRegisterData data)
	{
		return data.ResourceRweward == "stones" ? EResource.STONES : EResource.GOLD;
	}

	public static QuestModel findQuestModel(TID questTid)
	{
		if (BaseModel<QuestModel>.getAllExcelRows() == null)
		{
			return null;
		}
		return BaseModel<QuestModel>.getByTID(questTid, 1);
	}

	public static int coolDownSec()
	{
		int hours = DEFAULT_COOL_DOWN_HOURS;
		if (BaseModel<GlobalsModel>.getAllExcelRows() != null)
		{
			GlobalsModel global = BaseModel<GlobalsModel>.FindByName("DAILY_QUEST_COOL_DOWN_HOURS", 1);
			if (global != null)
			{
				hours = global.NumberValue;
			}
		}
		return hours * Globals.SECONDS_IN_HOUR;
	}

	//---------------------------------------------------------------------------------------------
	// Waiting slots

	// A timer for the first slot whose waiting ends
	private void schedule()
	{
		stopPlanner();
		if (_disposed)
		{
			return;
		}
		GlobalTimePlanner timePlanner = SingletonMono<GlobalTimePlanner>.Instance;
		double first = -1;
		for (int i = 0; i < _questRegisters.Length; i++)
		{
			int next = _questRegisters[i].Data.NextInCt;
			if (next > 0 && (first < 0 || next < first))
			{
				first = next;
			}
		}
		if (first < 0)
		{
			return;
		}
		double wait = Math.Max(1, timePlanner.remainingTimeSec(first) + 1);
		_plannerId = AdminID.getNextValidID();
		timePlanner.createAndRegisterTimePlanerNow(_plannerId, wait, new Battle(onWaitOver), 1f, 1f);
	}

	private void stopPlanner()
	{
		if (_plannerId >= 0)
		{
			GlobalTimePlanner timePlanner = SingletonMono<GlobalTimePlanner>.InstanceNoNCreating;
			if (timePlanner != null)
			{
				timePlanner.unRegisterPlanner(_plannerId);
			}
			_plannerId = -1;
		}
	}

	private void onWaitOver()
	{
		_plannerId = -1;
		refill();
	}

	private void onSceneLoaded(GameScene scene)
	{
		if (scene != null && scene.isVillage())
		{
			refill();
		}
	}

	//---------------------------------------------------------------------------------------------

	public JSONNode asJson()
	{
		JSONNode node = new JSONClass();
		JSONArray registers = new JSONArray();
		for (int i = 0; i < _questRegisters.Length; i++)
		{
			registers.Add(_questRegisters[i].asJson());
		}
		node["r"] = registers;
		node["sk"].AsInt = _skipCt;
		node["cq"].AsInt = _questCounter.CurrentQuestsClaimed;
		QuestController questController = _player.getQuestController();
		if (questController != null)
		{
			node["qc"].AsInt = questController.getQuestCompleted();
		}
		return node;
	}

	// Keeps the quests on the device (the game state's copy wins when there is one)
	public void save()
	{
		if (_disposed)
		{
			return;
		}
		Singleton<SaveSys>.Instance.setString(SAVE_KEY, asJson().ToString(), SaveSys.Mode.Local);
	}

	private void notify(string property)
	{
		if (PropertyChanged != null)
		{
			PropertyChanged(this, new PropertyChangedEventArgs(property));
		}
	}
}
