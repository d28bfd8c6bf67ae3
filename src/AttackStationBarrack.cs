/*
 * Runs an attack station's unit training queue through UnitProductionManager, and sends the
 * matching commands to the server with Client.sendCmd. _productionCapacity holds the housing space
 * currently queued, capped at the building's HousingSpace. Produced units reduce it through the
 * manager's OnProduceAUnit event, and checkCapacity rebuilds it from the live production. In the
 * village, population changes pause production when the in-progress unit no longer fits and resume
 * it when it does. init must run after construction, and destroy detaches the handlers.
 */
using Prot2D.Game;
using EvtaDor.Production;
using SimpleJSON;
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class AttackStationBarrack
{
	public delegate void ListenersDependencies();

	public delegate void CapacityChange();

	public event ListenersDependencies OnRegisterListenersHandler;

	public event ListenersDependencies OnUnRegisterListenersHandler;

	/// <summary>
	/// Raised after units are queued, cancelled or produced, so listeners can refresh their
	/// capacity display.
	/// </summary>
	public event CapacityChange OnCapacityChange;

	private AttackStation _attackStation;

	private UnitProductionManager _prodMan;

	/// <summary>
	/// Housing space of queued units; checkCapacity rebuilds it, so its value is derived rather
	/// than authoritative.
	/// </summary>
	private CapacityResource _productionCapacity;

	private EResource _resource;

	/// <summary>
	/// Turned off while finishProduction completes several units, so one sound plays at the end
	/// instead of one per unit.
	/// </summary>
	private bool _soundPerUnit = true;

	public AttackStationBarrack(AttackStation attackStation)
	{
		this._attackStation = attackStation;
	}

	public void init()
	{
		_resource = EResource.POBLATION;
		_productionCapacity = new CapacityResource(0);

		if (SingletonMono<SceneManager>.Instance.isVillage())
		{
			SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapSceneWasLoaded;

			Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().addListener(_resource, onChangeInPoblation);

			checkCapacity();
		}

		// If the scene is already loaded, the load event will not fire again, so the handler is
		// run directly.
		if (!SingletonMono<SceneManager>.Instance.isLoadingScene())
		{
			onBattleMapSceneWasLoaded(SingletonMono<SceneManager>.Instance.getCurScene());
		}

		// Assigned last, so the handlers run earlier in init fetch the manager through its
		// Instance rather than this field.
		_prodMan = UnitProductionManager.Instance;
	}

	void onBattleMapSceneWasLoaded(GameScene gameScene)
	{
		// Each manager handler is removed before it is added, so repeated scene loads leave a
		// single subscription.
		if (gameScene.isVillage())
		{
			if (OnRegisterListenersHandler != null)
			{
				OnUnRegisterListenersHandler.Invoke();
				OnRegisterListenersHandler.Invoke();
			}
			UnitProductionManager.Instance.OnProduceAUnit -= onProduceAUnitHandler;
			UnitProductionManager.Instance.OnProduceAUnit += onProduceAUnitHandler;

			UnitProductionManager.Instance.OnProductionChanged -= onProductionChanged;
			UnitProductionManager.Instance.OnProductionChanged += onProductionChanged;
		}

		// Capacity is rebuilt for every scene, including non-village ones.
		checkCapacity();
	}

	public void addUnitToProduction(ICommonModel unitInfo)
	{
		_soundPerUnit = true;

		float cost = 0.0f;

		// Queues one unit for this building, starting at the current time plus a zero cost.
		_prodMan.addProduction(getAttackStation().getID(), _attackStation.buildingModel.Level, AdminID.getNextValidID(), unitInfo.getTID(), unitInfo.getLevel(), 1, -1, SingletonMono<GlobalTimePlanner>.Instance.nowSec() + cost);
		_productionCapacity.add(unitInfo.getHousingSpace());

		if (OnCapacityChange != null)
			OnCapacityChange.Invoke();
	}

	/// <summary>
	/// Only sends the training command to the server; the local queue and capacity are not touched
	/// here.
	/// </summary>
	public void sentCommandTrainUnits(ICommonModel unitInfo, int numberUnits = 1)
	{
		Client.sendCmd(CMD.TrainUnit, _attackStation, new String[] { _attackStation.getID().ToString(), ((int)unitInfo.getTID()).ToString(), numberUnits.ToString()});
	}


	public void removeUnitToProduction(ICommonModel unitInfo, int numUnits, int index)
	{
		JSONNode jsonData = JSONNode.Parse("{}");
		jsonData["i"].AsInt = getAttackStation().getID();

		JSONNode jsonUnitInfo = null;
		// The local queue is changed first, and capacity drops by housing times count; 3 units of
		// housing 2 frees 6.
		_prodMan.removePartOfTheProduction(getAttackStation().getID(), index, unitInfo.getTID(), unitInfo.getLevel(), numUnits);
		_productionCapacity.take(unitInfo.getHousingSpace() * numUnits);

		if (OnCapacityChange != null)
			OnCapacityChange.Invoke();

		//JSON Params
		jsonUnitInfo = JSONNode.Parse("{}");
		jsonUnitInfo["t"] = (JSONNode)(unitInfo.getTID().ToStringAsInt());
		jsonUnitInfo["c"].AsInt = numUnits;
		jsonUnitInfo["i"].AsInt = index;
		// The payload has the form {"i": building ID, "u": {"t": TID, "c": count, "i": queue
		// index}}.
		jsonData["u"] = jsonUnitInfo;

		Client.sendCmd(CMD.CancelUnitProduction, _attackStation, new String[] { jsonData.ToString()});
	}

	/// <summary>
	/// Completes queued units one at a time while the next one still fits in free population. With
	/// current 40, max 50 and housing 5, one unit finishes at 40 and another at 45, and the loop
	/// stops at 50 because 55 exceeds 50. This assumes each finished unit raises the population
	/// value that is re-read at the end of every pass.
	/// </summary>
	public void finishProduction(int gemsToFinishNow)
	{
		UnitProduction prod = ((UnitProduction)_prodMan.getProduction(getAttackStation().getID()));
		
		UnitProfiles.UnitPrototypeData data = prod.getUnitProtoypeInProgress();
		UnitModel model = BaseModel<UnitModel>.getByTID(data.tid, data.level);

		ResourceManager rm = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager();

		_soundPerUnit = false;

		int current = rm.getCurrentValue(_resource);
		int max = rm.getMaxValue(_resource);

		while (current + model.HousingSpace <= max)
		{
			_prodMan.finishOneUnitOfTheProductionInProgress(getAttackStation().getID());

			if (_prodMan.isProductionOn(getAttackStation().getID()))
			{
				data = prod.getUnitProtoypeInProgress();
				// The model is reloaded when the next unit's TID differs, so the space check uses
				// the next unit's housing.
				if (data.tid != model.TID)
				{
					model = BaseModel<UnitModel>.getByTID(data.tid, data.level);
				}
			}
			else
			{
				//We finish all the production!!
				break;
			}

			current = rm.getCurrentValue(_resource);
		}

		// Production is paused after the loop; the population and production-changed handlers
		// resume it once there is room.
		_prodMan.pauseProduction(getAttackStation().getID(), true);

		//If still have some production we need to update time production.
		if (_prodMan.isProductionOn(getAttackStation().getID()))
		{
			UnitProduction unitProd = (_prodMan.getProduction(getAttackStation().getID()) as UnitProduction);
			     
			float cost = 0.0f;

			double startTime = SingletonMono<GlobalTimePlanner>.Instance.nowSec() + cost;
			// Leftover production gets timing that starts now with zero seconds per unit.
			unitProd.getTimeProtoypeInProgress().remainingSecPerUnit = cost;
			unitProd.getTimeProtoypeInProgress().completeTimeFirstUnit = startTime;
		}

		_soundPerUnit = true;

		Locator.getEffectSys().playEffect("TrainingFinished");

		Client.sendCmd(CMD.FinishNowTrainUnit, _attackStation, new String[] {getAttackStation().getID().ToString()});
	}

	public void onProduceAUnitHandler(int buildingID, TID tid, int level, int unitID)
	{
		// The manager raises this event for every building, so events for other IDs are ignored.
		if (getAttackStation().getID() == buildingID)
		{
			UnitModel UnitModel = BaseModel<UnitModel>.getByTID(tid, level);
			_productionCapacity.take(UnitModel.HousingSpace);

			if (OnCapacityChange != null)
				OnCapacityChange.Invoke();

			if (_soundPerUnit)
				Locator.getEffectSys().playEffect("TrainingFinished");
		}
	}

	public void onProductionChanged(int buildingID, Production production)
	{
		if (getAttackStation().getID() == buildingID)
		{
			// Resumes a paused, unfinished production once free population can hold the
			// in-progress unit.
			UnitProduction prod = (production as UnitProduction);

			if (prod.isPaused() && !prod.isCompleted())
			{
				int cap = (BaseModel<UnitModel>.getByTID(prod.getUnitProtoypeInProgress().tid, prod.getUnitProtoypeInProgress().level)).HousingSpace;
				bool haveEnoughSpaceToTrain = Requirements.Instance.haveEnoughEmptyResource(_resource, cap);
				if (haveEnoughSpaceToTrain)
				{
					UnitProductionManager.Instance.pauseProduction(buildingID, false);
				}
			}
		}
	}

	private void onFinishUpdate(bool success)
	{
		if (success)
		{
			// After a successful upgrade, HERO_POBLATION max is set to the station's housing
			// space.
			Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().setMaxValue(EResource.HERO_POBLATION, _attackStation.getCommonModel().getHousingSpace());
			checkUnlockUnits();
		}
	}

	private void checkUnlockUnits()
	{
		ResearchInfo info = Singleton<DataPersistent>.Instance.getMainPlayer().getResearchInfo();
		int currentLevel = getAttackStation().getCommonModel().getLevel();

		UnitModel[] models = BaseModel<UnitModel>.getAllExcelRowsFirstLevel();
		for (int i = models.Length - 1; i >= 0; i--)
		{
			UnitModel tmpModel = models[i];
			if (tmpModel.UnitType != "Attack")
			{
				continue;
			}
			if (tmpModel.getTID().isHero())
			{
				continue;
			}
		}
	}

	public void onChangeInPoblation(int currentPoblation, int maxPoblation)
	{
		// Skipped while the station upgrades or population is full; otherwise production is paused
		// only when the in-progress unit does not fit, and resumed when it does.
		if (!_attackStation.getController().isUpgrading() && currentPoblation < maxPoblation)
		{
			if (SingletonMono<UnitProductionManager>.Instance.isProductionOn(getAttackStation().getID()))
			{
				UnitProduction prod = (SingletonMono<UnitProductionManager>.Instance.getProduction(getAttackStation().getID()) as UnitProduction);
				if (prod != null)
				{
					int cap = (BaseModel<UnitModel>.getByTID(prod.getPrototypeInProgressTID(), prod.getPrototypeInProgressLevel())).getHousingSpace();
					bool pause = !Singleton<Requirements>.Instance.haveEnoughEmptyResource(_resource, cap);
					SingletonMono<UnitProductionManager>.Instance.pauseProduction(getAttackStation().getID(), pause);
				}

			}
		}

		int curQuantity = currentPoblation;

		//Count the units in production.
		if (SingletonMono<UnitProductionManager>.Instance.isProductionOn(getAttackStation().getID()))
		{
			List<UnitProfiles.UnitPrototypeData> protos = (SingletonMono<UnitProductionManager>.Instance.getProduction(getAttackStation().getID()) as UnitProduction).getUnitPrototypes();
			for (int i = protos.Count - 1; i >= 0; i--)
			{
				curQuantity += (int)protos[i].count;
			}
		}

		checkCapacity();
	}

	/// <summary>
	/// Rebuilds the queued capacity from scratch: it is cleared, capped at the building's
	/// HousingSpace, then set to the production's total housing. With max 20 and 8 queued, adding
	/// 12 passes and adding 13 fails.
	/// </summary>
	public void checkCapacity()
	{
		_productionCapacity.clear();
		_productionCapacity.setMaxCapacity(_attackStation.buildingModel.HousingSpace);

		if (SingletonMono<UnitProductionManager>.Instance.isProductionOn(getAttackStation().getID()))
		{
			UnitProduction prod = (UnitProduction)SingletonMono<UnitProductionManager>.Instance.getProduction(getAttackStation().getID());
			int cap = prod.getUnitProfiles().getHousingSpace();
			_productionCapacity.add(cap);
		}
	}

	public bool canAddToProductionByHousing(int housingSpace)
	{
		// The bound is inclusive, so filling the queue to exactly the maximum is allowed.
		return _productionCapacity.getCapacity() + housingSpace <= _productionCapacity.getMaxCapacity();
	}

	public CapacityResource getCapacity()
	{
		return _productionCapacity;
	}

	public void destroy()
	{
		// The unregister handler is copied before the events are cleared, so it can still be
		// invoked below.
		ListenersDependencies unregisterHandler = OnUnRegisterListenersHandler;
		OnRegisterListenersHandler = null;
		OnUnRegisterListenersHandler = null;
		OnCapacityChange = null;
		if (GameApplication.reLoading || GameApplication.quitting)
		{
			// On reload or quit, the singleton unsubscriptions below are skipped.
			return;
		}
		SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapSceneWasLoaded;
		if (unregisterHandler != null)
		{
			unregisterHandler.Invoke();
		}
		UnitProductionManager.Instance.OnProduceAUnit -= onProduceAUnitHandler;
		UnitProductionManager.Instance.OnProductionChanged -= onProductionChanged;
        
		Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().removeListener(_resource, onChangeInPoblation);
	}

	public AttackStation getAttackStation()
	{
		return _attackStation;
	}
}
