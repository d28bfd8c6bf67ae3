/*
 * Keeps the list of active player guides and drives them on a repeating timer while the village is
 * open. When a village scene finishes loading, it registers resource, card and research listeners
 * and builds every guide whose condition currently holds. When a village scene starts closing, it
 * finishes all guides and stops the timer. Each tick updates every guide and drops those that
 * report finished. The listeners and init methods share one rule: a guide is added at most once
 * per class name, and is finished again whenever its condition stops holding.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UserHelperManager : SingletonMono<UserHelperManager>
{
	/// <summary>
	/// Seconds between update ticks, also handed to every guide as its elapsed time. With 0.5,
	/// ticks fire at 0, 0.5 and 1.0 seconds, and each guide receives 0.5.
	/// </summary>
	public float _frequency;

	private List<UserHelperStateMachine> _stateMachines;

	/// <summary>
	/// Scratch list of guides to drop. It is filled during a pass over _stateMachines and emptied
	/// after that pass.
	/// </summary>
	private List<UserHelperStateMachine> _toRemove;

	/// <summary>
	/// Unit the research guide is about. The guide's transitions and the upgrade arrow state read
	/// it through the singleton, so changing it retargets all of them.
	/// </summary>
	public TID _tidToCheck = TID.TID_ARCHER;

	private void Start()
	{
		// The lists exist only after Start. finishBattleMapStatesMachine checks for null, but
		// update and addStateMachines assume Start has already run.
		this._stateMachines = new List<UserHelperStateMachine>();
		this._toRemove = new List<UserHelperStateMachine>();
		SingletonMono<SceneManager>.Instance.OnBattleMapStartClosing += this.onBattleMapStartClosing;
		SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += this.onBattleMapWasLoaded;
	}

	public void onBattleMapStartClosing(GameScene gameScene)
	{
		// Only a closing village ends the guides; through finishBattleMapStatesMachine this also
		// cancels the timer.
		if (gameScene.isVillage())
		{
			this.finishBattleMapStatesMachine();
		}
	}

	public void onBattleMapWasLoaded(GameScene gameScene)
	{
		// While the scripted tutorial plays, no listeners are registered and no guides start.
		if (SingletonMono<GameInfo>.Instance.playingTutorial)
		{
			return;
		}
		if (gameScene.isVillage())
		{
			this.initVillageListeners();
			this.startVillageStatesMachine();
		}
	}

	public void initVillageListeners()
	{
		if (!SingletonMono<SceneManager>.Instance.isVillage())
		{
			return;
		}
		// Population listeners are registered again only while the first-quest check passes.
		// Otherwise any running first-quest guide is finished.
		if (this.checkForFirstQuestFinish())
		{
			Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().removeListener(EResource.POBLATION, new ResourceManager.ResourceListener(this.onPopulationChange));
			Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().removeListener(EResource.HERO_POBLATION, new ResourceManager.ResourceListener(this.onHeroPopulationChange));
			Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().addListener(EResource.POBLATION, new ResourceManager.ResourceListener(this.onPopulationChange));
			Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().addListener(EResource.HERO_POBLATION, new ResourceManager.ResourceListener(this.onHeroPopulationChange));
		}
		else
		{
			this.finishStateMachine(typeof(UserHelperFirstQuest));
		}
		// Research listeners are wired only while the tracked unit is unresearched (level 1, the
		// base level: getLevel never gives less). After that, any change in the resource that pays
		// for its level-1 research, in its card count, or a finished research re-evaluates the
		// research guide.
		if (Singleton<DataPersistent>.Instance.getMainPlayer().getResearchInfo().getLevel(this._tidToCheck) <= 1)
		{
			EResource resourceCost = BaseModel<UnitModel>.getByTID(this._tidToCheck, 1).getResourceCost();
			Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().removeListener(resourceCost, new ResourceManager.ResourceListener(this.onResourceChangeForResearchTut));
			Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().addListener(resourceCost, new ResourceManager.ResourceListener(this.onResourceChangeForResearchTut));
			Singleton<DataPersistent>.Instance.getMainPlayer().getChestCardSystem().onCardChange -= new ChestCardSystem.OnNumberCardChange(this.onCardChangeForResesearchTut);
			Singleton<DataPersistent>.Instance.getMainPlayer().getChestCardSystem().onCardChange += new ChestCardSystem.OnNumberCardChange(this.onCardChangeForResesearchTut);
			ResearchLab buildingByType = SingletonMono<BattleMap>.Instance.getBuildingByType<ResearchLab>(TID.TID_BUILDING_RESEARCH_LAB);
			// Delegates to the same method on this instance compare equal, so unsubscribing first
			// keeps a handler from an earlier village load from being doubled.
			if (buildingByType != null)
			{
				buildingByType.OnResearchFinish -= this.onResearchFinish;
				buildingByType.OnResearchFinish += this.onResearchFinish;
			}
		}
	}

	private void checkFirstBossListener()
	{
	}

	private void onManaChange(int currentValue, int maxValue)
	{
		if (SingletonMono<SceneManager>.Instance.isVillage() && !SingletonMono<SceneManager>.Instance.isLoadingScene() && this.checkForEquipSpellTut())
		{
			this.initEquipSpellTutorial();
		}
	}

	private void onPopulationChange(int currentValue, int maxValue)
	{
		if (this.checkForFirstQuestFinish())
		{
			this.initFirstQuest();
		}
		else
		{
			this.finishStateMachine(typeof(UserHelperFirstQuest));
		}
	}

	private void onHeroPopulationChange(int currentValue, int maxValue)
	{
		if (this.checkForFirstQuestFinish())
		{
			this.initFirstQuest();
		}
		else
		{
			this.finishStateMachine(typeof(UserHelperFirstQuest));
		}
	}

	private void onResourceChangeForResearchTut(int currentValue, int maxValue)
	{
		this.initResearhLabTut();
	}

	private void onCardChangeForResesearchTut(TID card, int currentCards)
	{
		// Card changes for other units are ignored.
		if (card == this._tidToCheck)
		{
			this.initResearhLabTut();
		}
	}

	private void onResearchFinish()
	{
		// After a research completes, the tracked unit's level may be above 0. In that case
		// initResearhLabTut finishes the research guide.
		if (this.checkForEquipSpellTut())
		{
			this.initEquipSpellTutorial();
		}
		this.initResearhLabTut();
	}

	public void startVillageStatesMachine()
	{
		// Both branches first clear the existing guides. Outside the village this also stops the
		// timer, and nothing new starts.
		if (!SingletonMono<SceneManager>.Instance.isVillage())
		{
			this.finishBattleMapStatesMachine();
			return;
		}
		this.finishBattleMapStatesMachine();
		this.initStateMachines();
		// Cancelling before InvokeRepeating keeps a single timer, even though this runs on every
		// village load. The first tick fires at once (delay 0).
		base.CancelInvoke("update");
		base.InvokeRepeating("update", 0f, this._frequency);
	}

	private void initStateMachines()
	{
		// The first-chest guide starts only when the locally saved CHEST_COLLECTED flag is the
		// string "1". With the default "0" it is skipped.
		if (Singleton<SaveSys>.Instance.getString("CHEST_COLLECTED", "0", SaveSys.Mode.Local).Equals("1"))
		{
			UHFirstChest stateMachine = new UHFirstChest();
			this.addStateMachines(stateMachine);
		}
		if (this.checkForEquipSpellTut())
		{
			this.initEquipSpellTutorial();
		}
		if (this.checkForFirstQuestFinish())
		{
			this.initFirstQuest();
		}
		else
		{
			this.finishStateMachine(typeof(UserHelperFirstQuest));
		}
		// This runs unconditionally because initResearhLabTut itself decides whether to add or
		// finish the research guide.
		this.initResearhLabTut();
	}

	private bool checkForEquipSpellTut()
	{
		return false;
	}

	private void initEquipSpellTutorial()
	{
		if (this.checkForEquipSpellTut() && !this.existStateMachine(Type.GetType("UHSpellHouseTut")))
		{
			UHSpellHouseTut stateMachine = new UHSpellHouseTut();
			this.addStateMachines(stateMachine);
		}
	}

	public bool checkForFirstQuestFinish()
	{
		return false;
	}

	public void initFirstQuest()
	{
		if (this.checkForFirstQuestFinish())
		{
			if (!this.existStateMachine(typeof(UserHelperFirstQuest)))
			{
				UserHelperFirstQuest stateMachine = new UserHelperFirstQuest();
				this.addStateMachines(stateMachine);
			}
		}
		else
		{
			this.finishStateMachine(typeof(UserHelperFirstQuest));
		}
	}

	public bool checkForBossQuest()
	{
		bool result = false;
		return result;
	}

	public void initBossQuest()
	{
		if (this.checkForBossQuest() && !this.existStateMachine(typeof(UserHelperBossQuest)))
		{
			UserHelperBossQuest stateMachine = new UserHelperBossQuest();
			this.addStateMachines(stateMachine);
		}
	}

	/// <summary>
	/// Returns true only when the tracked unit is still unresearched, the research lab exists, and
	/// one of two cases holds: that unit is the one being researched now, or the lab reports it can
	/// be researched with the player's cards and research info. Example: at level 1 while the lab
	/// researches a different unit, the result is false, so the guide gets finished.
	/// </summary>
	public bool checkForResearhLabTut()
	{
		ResearchInfo researchInfo = Singleton<DataPersistent>.Instance.getMainPlayer().getResearchInfo();
		if (researchInfo.getLevel(this._tidToCheck) <= 1)
		{
			ResearchLab buildingByType = SingletonMono<BattleMap>.Instance.getBuildingByType<ResearchLab>(TID.TID_BUILDING_RESEARCH_LAB);
			// Returning false here when there is no lab means a research guide is only ever built
			// when a lab exists. The arrow-on-building state relies on that when it starts.
			if (buildingByType == null)
			{
				return false;
			}
			UnitModel byTID = BaseModel<UnitModel>.getByTID(this._tidToCheck, 1);
			if (researchInfo.isResearching())
			{
				return researchInfo.getResearchingTID() == this._tidToCheck;
			}
			return buildingByType.canResearch(byTID, Singleton<DataPersistent>.Instance.getMainPlayer().getChestCardSystem(), Singleton<DataPersistent>.Instance.getMainPlayer().getResearchInfo());
		}
		return false;
	}

	/// <summary>
	/// Adds at most one UHResearchTut. A failing check ends the running one, and update removes it
	/// on its next tick.
	/// </summary>
	public void initResearhLabTut()
	{
		if (this.checkForResearhLabTut())
		{
			if (!this.existStateMachine(typeof(UHResearchTut)))
			{
				UHResearchTut stateMachine = new UHResearchTut();
				this.addStateMachines(stateMachine);
			}
		}
		else
		{
			this.finishStateMachine(typeof(UHResearchTut));
		}
	}

	public void finishBattleMapStatesMachine()
	{
		// Every guide is finished first and then all are removed. The list is therefore empty
		// afterward, so the timer is always cancelled here.
		if (this._stateMachines != null)
		{
			for (int i = this._stateMachines.Count - 1; i >= 0; i--)
			{
				this._stateMachines[i].finish();
				this._toRemove.Add(this._stateMachines[i]);
			}
			for (int j = this._toRemove.Count - 1; j >= 0; j--)
			{
				this._stateMachines.Remove(this._toRemove[j]);
			}
			this._toRemove.Clear();
			if (this._stateMachines.Count <= 0)
			{
				base.CancelInvoke("update");
			}
		}
	}

	private void update()
	{
		if (SingletonMono<SceneManager>.Instance.isLoadingScene())
		{
			return;
		}
		// Walks the list backwards, ticks each guide with _frequency as elapsed time and collects
		// the finished ones. A guide that finishStateMachine marked finished earlier is picked up
		// here.
		for (int i = this._stateMachines.Count - 1; i >= 0; i--)
		{
			this._stateMachines[i].update(this._frequency);
			if (this._stateMachines[i].isFinish())
			{
				this._toRemove.Add(this._stateMachines[i]);
			}
		}
		if (this._toRemove.Count > 0)
		{
			int count = this._toRemove.Count;
			// Removes the head of _toRemove count times, which empties it. The count must be
			// cached first because RemoveAt shrinks the list.
			for (int j = 0; j < count; j++)
			{
				this._stateMachines.Remove(this._toRemove[0]);
				this._toRemove.RemoveAt(0);
			}
		}
	}

	public void addStateMachines(UserHelperStateMachine stateMachine)
	{
		// The guide is added before init runs, and init immediately runs its first state's init,
		// for example starting the arrow over the research lab.
		this._stateMachines.Add(stateMachine);
		stateMachine.init();
	}

	/// <summary>
	/// Matches by class name only. A guide that is marked finished but not yet removed still
	/// counts, so no new guide of that type is added until the next tick drops the old one.
	/// </summary>
	private bool existStateMachine(Type type)
	{
		for (int i = 0; i < this._stateMachines.Count; i++)
		{
			if (this._stateMachines[i].GetType().Name == type.Name)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Only marks matching guides finished, which runs their current state's finish. They leave the
	/// list on the next update tick.
	/// </summary>
	private void finishStateMachine(Type type)
	{
		for (int i = 0; i < this._stateMachines.Count; i++)
		{
			if (this._stateMachines[i].GetType().Name == type.Name)
			{
				this._stateMachines[i].finish();
			}
		}
	}

	private void OnDestroy()
	{
		// During an app reload or quit, nothing is unsubscribed or cancelled.
		if (GameApplication.reLoading || GameApplication.quitting)
		{
			return;
		}
		base.CancelInvoke();
		// Unity's overloaded null test also treats a destroyed singleton as absent, so an already
		// destroyed SceneManager or BattleMap is skipped.
		if (SingletonMono<SceneManager>.Instance != null)
		{
			SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= this.onBattleMapWasLoaded;
			SingletonMono<SceneManager>.Instance.OnBattleMapStartClosing -= this.onBattleMapStartClosing;
		}
		if (SingletonMono<BattleMap>.Instance != null)
		{
			ResearchLab buildingByType = SingletonMono<BattleMap>.Instance.getBuildingByType<ResearchLab>(TID.TID_BUILDING_RESEARCH_LAB);
			if (buildingByType != null)
			{
				buildingByType.OnResearchFinish -= this.onResearchFinish;
			}
		}
	}
}
