/*
 * Produces mana one point at a time on a GlobalTimePlanner timer. It runs while the player has
 * some spell unlocked and mana is not full. Each timer callback adds one mana and schedules the
 * next, and stops once mana is full. On village scene load it marks the spell house as built, then
 * either starts the timer or waits for a research-finish event. It also listens for mana changes
 * so it can restart when no timer is pending. Leaving the village unregisters the pending timer.
 */
using System;
using UnityEngine;
using Prot2D.Game;

[System.Serializable] 
public class AttackStationSpellHouse
{
	/// <summary>
	/// ID of the pending planner; only values above 0 count as an active timer, and -1 marks it
	/// cleared.
	/// </summary>
	private int _invokeId;

    public delegate void ListenersDependencies();

    public event ListenersDependencies OnRegisterListenersHandler;
    public event ListenersDependencies OnUnRegisterListenersHandler;

	private AttackStation _attackStation;

	/// <summary>
	/// Seconds taken off the next timer once, then reset to zero.
	/// </summary>
	private double _deductExtraTime = 0d;

	bool _soundPerMana = true;

	public AttackStationSpellHouse(AttackStation attackStation)
	{
		this._attackStation = attackStation;
	}

	public void init()
    {
        if (SingletonMono<SceneManager>.Instance.isVillage())
        {
            SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapSceneWasLoaded;
        }
        
        if (!SingletonMono<SceneManager>.Instance.isLoadingScene())
        {
            onBattleMapSceneWasLoaded(SingletonMono<SceneManager>.Instance.getCurScene());
        }
    }

	/// <summary>
	/// When no timer is pending, for example after mana was spent from full, the scene-load logic
	/// runs again to restart production.
	/// </summary>
	private void onManaChange(int currentValue, int maxValue)
	{
		if(getTimePlanner() == null)
		{
			onBattleMapSceneWasLoaded(SingletonMono<SceneManager>.Instance.getCurScene());
		}
	}


    void onBattleMapSceneWasLoaded(GameScene gameScene)
    {
        if (gameScene.isVillage())
        {
            if (OnRegisterListenersHandler != null)
            {
                OnRegisterListenersHandler.Invoke();
            }

			Singleton<DataPersistent>.Instance.getMainPlayer().getSpellEquipped().setSpellHouseBuilt();

			if (Singleton<DataPersistent>.Instance.getMainPlayer().getResearchInfo().hasAnySpellUnlock())
			{
				if (!Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().isFull(EResource.MANA))
				{
					calculateTimeForNextMana();
				}
			}
            else
            {
				// With no spell unlocked yet, the handler waits for the research lab; removing it
				// before adding it prevents duplicate subscriptions.
				ResearchLab lab = SingletonMono<BattleMap>.Instance.getBuildingByType<ResearchLab >(TID.TID_BUILDING_RESEARCH_LAB);
				if (lab != null)
				{
					lab.OnResearchFinish -= onResearchFinish;
					lab.OnResearchFinish += onResearchFinish; 
				}
            }

			// The mana listener is removed before it is added, so repeated loads keep one
			// listener.
			Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().removeListener(EResource.MANA, onManaChange);
            Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().addListener(EResource.MANA, onManaChange);
        }
        else
        {
            // Outside the village, the pending timer is dropped.
            if (_invokeId > 0)
            {
                SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeId);
				_invokeId = -1;
            }
        }
    }

	private void onResearchFinish()
	{
		// Unsubscribes itself only after it starts production; otherwise it keeps listening for
		// later research.
		if (Singleton<DataPersistent>.Instance.getMainPlayer().getResearchInfo().hasAnySpellUnlock() && !Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().isFull(EResource.MANA))
		{
			calculateTimeForNextMana();
			ResearchLab lab = SingletonMono<BattleMap>.Instance.getBuildingByType<ResearchLab>(TID.TID_BUILDING_RESEARCH_LAB);
			if(lab != null)
			{
				lab.OnResearchFinish -= onResearchFinish;
			}
		}
	}

	public int getRemainingMana()
	{
		int currentMana = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().getCurrentValue(EResource.MANA);
		int maxMana = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().getMaxValue(EResource.MANA);

		int remainingCount = (maxMana - currentMana);

		return remainingCount;
	}

	/// <summary>
	/// Converts extra mana into time saved on the next timer; 0.5 with a ManaTrainingTime of 60
	/// deducts 30 seconds.
	/// </summary>
	public void setExtraMana(float extraMana)
	{
		float time = _attackStation.buildingModel.ManaTrainingTime;

		_deductExtraTime = extraMana * time;
	}

	public void calculateTimeForNextMana()
	{
		if (Singleton<DataPersistent>.Instance.getMainPlayer().getResearchInfo().hasAnySpellUnlock())
		{
			int time = _attackStation.buildingModel.ManaTrainingTime;
			double secTime = time;

			// Duration is ManaTrainingTime minus the stored deduction, for example 60 - 30 = 30
			// seconds; the deduction is used up here.
			secTime -= _deductExtraTime;
			_deductExtraTime = 0;

			_invokeId = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), secTime, new InvokeTimeFinish(onProduceOneMana), 0.010f, 0.010f).id;
		}
	}

	private void onProduceOneMana()
	{
		Singleton<DataPersistent>.Instance.getMainPlayer().getManaSys().addMana(1);

		if (_soundPerMana)
			Locator.getEffectSys().playEffect("ManaTrainingFinished");
		
		// Schedules the next point until mana is full; at full the ID is cleared, so onManaChange
		// can restart production later.
		if (!Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().isFull(EResource.MANA))
		{
			calculateTimeForNextMana();
		}
		else
		{
			_invokeId = -1;
		}
	}

	public void finishNowProduction(int gemsToFinishNow)
	{
		_soundPerMana = false;
		ResourceManager pm = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager();

		// Fills mana to its maximum in one step; at 7 of 10 it adds 3.
		int unitCount = pm.getMaxValue(EResource.MANA) - pm.getCurrentValue(EResource.MANA);

		Singleton<DataPersistent>.Instance.getMainPlayer().getManaSys().addMana(unitCount);

        Client.sendCmd(CMD.FinishNowTrainMana, _attackStation, new String[] {_attackStation.getID().ToString()});
		Locator.getEffectSys().playEffect("ManaTrainingFinished");

		// The pending timer is cancelled, since mana is now full.
		if (_invokeId > 0)
		{
			SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeId);
		}
		_invokeId = -1;
		_soundPerMana = true;
    }

	public void destroy()
	{
		OnRegisterListenersHandler = null;
        if (GameApplication.reLoading || GameApplication.quitting)
        {
            return;
        }
        if (OnUnRegisterListenersHandler != null)
        {
            OnUnRegisterListenersHandler.Invoke();
        }
        OnUnRegisterListenersHandler = null;
        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapSceneWasLoaded;
        Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().removeListener(EResource.MANA, onManaChange);
        // The planner singleton is checked for null, since it may already be gone when this runs.
        if (_invokeId != -1)
        {
            if (SingletonMono<GlobalTimePlanner>.Instance != null)
            {
                SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeId);
            }
			_invokeId = -1;
        }
	} 

	public AttackStation getAttackStation()
	{
		return _attackStation;
	}

	/// <summary>
	/// Returns null whenever no timer ID above 0 is held.
	/// </summary>
	public TimePlanner getTimePlanner()
	{
		if(_invokeId > 0)
		{
			return SingletonMono<GlobalTimePlanner>.Instance.findTimePlanner(_invokeId);
		}

		return null;
	}
}
