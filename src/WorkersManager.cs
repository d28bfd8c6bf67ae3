/*
 * Tracks one slot per worker house, each pairing the house with an optional worker unit and the
 * entity that worker is building. A slot's state comes from which references are null: at home
 * (neither set), going home (worker only) or working (both). sentBuilderToWork takes the first
 * free slot and either redirects a returning worker or spawns a new one. stopBuilderFromWork and
 * workerReachedHome then move the slot back through going home to at home. For the main player,
 * the BUILDER resource is kept in step with these moves, and workers are steered by dispatched
 * messages keyed by their ID.
 */
using System;
using System.Collections.Generic;
using EvtaDor.Messages;
using UnityEngine;

public class WorkersManager
{
	private class WokerMap
    {
		private Building house;
		private Unit worker;
		private BattleMapGameEntity entity;

		public WokerMap()
		{
		}

		/// <summary>
		/// Clears only the entity and keeps the worker, which leaves the slot in the going-home
		/// state.
		/// </summary>
		public void goHome()
		{
			entity = null;
		}

		/// <summary>
		/// Clears the worker. Called after goHome, this returns the slot to the at-home state.
		/// </summary>
		public void sleep()
		{
			worker = null;
		}

		public bool workerIsAtHome()
		{
			return worker == null && entity == null;
		}

		public bool workerIsGoingHome()
		{
			return worker != null && entity == null;
		}

		public bool workerIsWorking()
		{
			return worker != null && entity != null;
		}

		public void setHouse(Building house)
		{
			this.house = house;
		}

		public void setEntity(BattleMapGameEntity e)
		{
			this.entity = e;
		}

		public Building getHouse()
		{
			return house;
		}

		public void setWorker(Unit worker)
		{
			this.worker = worker;
		}

		public Unit getWorker()
		{
			return worker;
		}

		public BattleMapGameEntity getEntity()
		{
			return entity;
		}
	}

	private List<WokerMap> workersInfoList;
	private Player player;

	public WorkersManager(Player p)
	{
		this.player = p;
		// The player data value sets only the list's starting capacity; addBuilding still grows
		// the list.
		workersInfoList = new List<WokerMap>((int)p.getPlayerInfo().getData()["b"]);
		// Only non-main players subscribe. The handler unsubscribes itself on its first call, so
		// it runs once.
		if (!p.isMainPlayer())
		{
			SingletonMono<BattleMap>.Instance.getAttackManager().getBattleController().OnStartBattle += OnStartBattle;
		}
	}

	/// <summary>
	/// Every working slot is sent home and its worker receives Msg_RushHome. The BUILDER resource
	/// is not touched here.
	/// </summary>
	private void OnStartBattle()
	{
		SingletonMono<BattleMap>.Instance.getAttackManager().getBattleController().OnStartBattle -= OnStartBattle;
		for (int i = 0; i < workersInfoList.Count; i++)
		{
			if (workersInfoList[i].workerIsWorking())
			{
				workersInfoList[i].goHome();
				SingletonMono<MessageDispatcher>.Instance.DispatchMsg(0.0, 0, workersInfoList[i].getWorker().getID(), MessageType.Msg_RushHome, null);
			}
		}
	}

	public int workerBuildingsCount()
	{
		return workersInfoList.Count;
	}

	public void BuilderPurchased()
	{
		var townHall = player.getEntitties().getBuildingByTID(TID.TID_BUILDING_TOWN_HALL);
        addBuilding(townHall);
	}
	
	/// <summary>
	/// Adds as many slots as the player data value, and every one of them uses the same house b.
	/// </summary>
	public void AddTownhall(Building b)
	{
		int numTownHalls = (int)player.getPlayerInfo().getData()["b"];
		for (int i = 0; i < numTownHalls; i++)
        {
            addBuilding(b);
		}
	}

	public void addBuilding(Building building)
	{
		var wokerMap = new WokerMap();
		wokerMap.setHouse(building);
		workersInfoList.Add(wokerMap);
		
		// Each added slot raises both the maximum and the current BUILDER count by 1 for the main
		// player.
		if (player.isMainPlayer())
		{
			player.getResourceManager().modifyMaxValue(EResource.BUILDER, 1);
			player.getResourceManager().modifyCurrentValue(EResource.BUILDER, 1);
		}
	}

	/// <summary>
	/// For the main player with 2 houses and a current count of 0, this returns false. With 0
	/// houses it returns true. Other players always get true.
	/// </summary>
	public bool hasFreeBuilder()
	{
		if (player.isMainPlayer())
		{
			int numWokerHouses = workerBuildingsCount();
			int numWokers = player.getResourceManager().getCurrentValue(EResource.BUILDER);
			return numWokers > 0 || numWokerHouses == 0;
		}
		return true;
	}

	/// <summary>
	/// A worker is sent only while upgrading or repairing, or while creating or removing with a
	/// time above 0. Instant creates and removes return before any resource or slot changes.
	/// </summary>
	public void sentBuilderToWork(BattleMapGameEntity entity)
	{
		if (workersInfoList.Count==0) {
			return;
		}

		bool isUpgrading = entity.getController().isUpgrading() || 
            (entity.getController().isCreating() && entity.getCommonModel().getTotalUpgradeInSec() > 0);
		isUpgrading |= entity.getController().isRemoving() && entity.getCommonModel().getTotalRemoveInSec() > 0;
		isUpgrading |= entity.getController().isRepairing();
		if (!isUpgrading)
		{
			return;
		}
		
		if (player.isMainPlayer())
		{
			// The count is decremented before a slot is searched for, so it drops even if the
			// search below finds nothing.
			player.getResourceManager().modifyCurrentValue(EResource.BUILDER, -1);
		}

		WokerMap workerMapper = null;
		// Takes the first slot in list order that is either going home or at home.
		for (int i = 0; i < workersInfoList.Count; i++)
		{
			if (workersInfoList[i].workerIsGoingHome() || workersInfoList[i].workerIsAtHome())
			{
				workerMapper = workersInfoList[i];
				break;
			}
		}
		if(workerMapper == null){
			Debug.LogError("HEYY cehck thiss");
			return;
		}

		// A returning worker is redirected with Msg_WorkOnEntity instead of spawning a new unit.
		if (workerMapper.workerIsGoingHome())
		{
			SingletonMono<MessageDispatcher>.Instance.DispatchMsg(0.0, 0, workerMapper.getWorker().getID(), MessageType.Msg_WorkOnEntity, entity);
		}
		else
		{
			Point spawnCel = new Point();
			// While a scene is loading, the spawn point is the entity's blocking centre offset by
			// (0, cellsCollH / 2). Otherwise it is the house's centre with the same offset, so
			// cellsCollH 5 gives an offset of (0, 2).
			spawnCel = SingletonMono<SceneManager>.Instance.isLoadingScene() ? entity.getBlockingCenterCell() - new Point(0, entity.cellsCollH / 2) : 
			    workerMapper.getHouse().getBlockingCenterCell() - new Point(0, workerMapper.getHouse().cellsCollH / 2);
			
			// Creates a level-1 worker with the next valid ID, owned by the entity's player.
			Unit worker = entity.battleMap.create(BaseModel<UnitModel>.getByTID(TID.TID_WORKER, 1), 
                entity.getPlayer(), AdminID.getNextValidID(), false, false, true);
			workerMapper.setWorker(worker);
			worker.spawn(spawnCel);
		}
		
		workerMapper.setEntity(entity);
	}

	/// <summary>
	/// Matches working slots only, so a worker that is going home yields null.
	/// </summary>
	public BattleMapGameEntity getEntityOfWorker(Unit worker)
	{
		for (int i = 0; i < workersInfoList.Count; i++)
		{
			if (workersInfoList[i].workerIsWorking())
			{
				if (workersInfoList[i].getWorker().getID() == worker.getID())
				{
					return workersInfoList[i].getEntity();
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Matches any slot that has a worker, including one that is going home.
	/// </summary>
	public Building getWorkersHome(Unit worker){
		for (int i = 0; i < workersInfoList.Count; i++)
		{
			if (workersInfoList[i] != null && workersInfoList[i].getWorker() != null) {
				if (workersInfoList[i].getWorker().getID() == worker.getID())
				{
					return workersInfoList[i].getHouse();
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Notifies only the first working slot on that entity, using Msg_EntityMoved.
	/// </summary>
	public void entityMoved(BattleMapGameEntity entity)
	{
		for (int i = 0; i < workersInfoList.Count; i++)
		{
			if (workersInfoList[i].workerIsWorking() && workersInfoList[i].getEntity().getID() == entity.getID())
			{
				SingletonMono<MessageDispatcher>.Instance.DispatchMsg(0.0, 0, workersInfoList[i].getWorker().getID(), MessageType.Msg_EntityMoved, entity);
				break;
			}
		}
	}

	/// <summary>
	/// Moves the matching slot to going home and sends Msg_EntityFinish. For the main player it
	/// also returns 1 BUILDER.
	/// </summary>
	public void stopBuilderFromWork(BattleMapGameEntity entity)
	{
		for (int i = 0; i < workersInfoList.Count; i++)
		{
			if (workersInfoList[i].workerIsWorking() && workersInfoList[i].getEntity().getID() == entity.getID())
			{
				workersInfoList[i].goHome();
				SingletonMono<MessageDispatcher>.Instance.DispatchMsg(0.0, 0, workersInfoList[i].getWorker().getID(), MessageType.Msg_EntityFinish, null);
				if (player.isMainPlayer())
				{
					player.getResourceManager().modifyCurrentValue(EResource.BUILDER, 1);
				}
				break;
			}
		}
	}

	/// <summary>
	/// Only a going-home slot is put to sleep, so a report from a worker that is still working is
	/// ignored.
	/// </summary>
	public void workerReachedHome(Unit worker)
	{
		for (int i = 0; i < workersInfoList.Count; i++)
		{
			if (workersInfoList[i].workerIsGoingHome())
			{
				if (workersInfoList[i].getWorker().getID() == worker.getID())
				{
					workersInfoList[i].sleep();
					break;
				}
			}
		}
	}

	/// <summary>
	/// Returns null when no slot is working. On equal times the first slot found is kept, because
	/// the comparison is strict.
	/// </summary>
	public BattleMapGameEntity getEntityWithMinCompleteTime()
	{
		double minCompleteTimeSec = Double.MaxValue;
		BattleMapGameEntity entity = null;
		for (int i = 0; i < workersInfoList.Count; i++)
		{
			if (workersInfoList[i].workerIsWorking())
			{
				double completeTimeSec = workersInfoList[i].getEntity().getController().getBarHelper().getCompletedTimeSec();
				if (completeTimeSec < minCompleteTimeSec)
				{
					minCompleteTimeSec = completeTimeSec;
					entity = workersInfoList[i].getEntity();
				}
			}
		}
		return entity;
	}

	public List<Unit> getWorkersWorking()
	{
		List<Unit> workers = new List<Unit>(workersInfoList.Count);
		for (int i = 0; i < workersInfoList.Count; i++)
		{
			if (workersInfoList[i].workerIsWorking())
			{
				workers.Add(workersInfoList[i].getWorker());
			}
		}
		return workers;
	}
	
	public void dispose()
	{
	}

}
