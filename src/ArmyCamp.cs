/*
 * Tracks which units belong to a camp, along with how much of the camp's housing space they take
 * up. holdUnit and removeUnit keep the unit list and the CapacityResource in step. Each entry also
 * records whether its unit is physically at the camp. The Msg_UnitArrivedAtBuilding message sets
 * that flag to true, and moving the camp clears it and sends every held unit a Msg_EntityMoved
 * message. Upgrade, population and can-build listeners are registered only when init runs in the
 * village scene.
 */
using Facebook.Unity;
using EvtaDor.Messages;
using System.Collections.Generic;
using UnityEngine;

public class ArmyCamp : Building, IUnitHolder
{
	/// <summary>
	/// Sum of the housing space of held units, with the building model's HousingSpace as its
	/// maximum.
	/// </summary>
	private CapacityResource capacity;
	/// <summary>
	/// One entry per held unit, compared by reference in every lookup, with a flag for whether that
	/// unit has reached the camp.
	/// </summary>
	private IList<UnitHolderInfo> holdedUnitsInfo;

	private bool _registered = false;

	private BHUDUnitCounter _unitCounterText;

	public override bool init(BattleMap world, BuildingModel buildingInfo, Player p, Point cell, int id, bool readyForBattle)
	{
		// Base init runs before the capacity and list exist, so nothing that base init triggers
		// can use them.
		bool ret = base.init(world, buildingInfo, p, cell, id, readyForBattle);

		this.capacity = new CapacityResource(buildingInfo.HousingSpace);
		this.holdedUnitsInfo = new List<UnitHolderInfo>();

		if (SingletonMono<SceneManager>.Instance.isVillage())
		{
			getListenersInterface().addFinishUpgradeListener(new BuildingControllerListeners.FinishUpgradeListener(finishConstruction));

			generateFullSignal();

			generateUnitCounterText();

			Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().addListener(EResource.POBLATION, new ResourceManager.ResourceListener(changeInPoblation));
			getListenersInterface().addCanBuildListener(new BuildingControllerListeners.CanBuildListener(canBuild), 1);
		}
		return ret;
	}

	public override void setCell(Point cell)
	{
	}

	private void generateFullSignal()
	{
	}

	private void generateUnitCounterText()
	{
		string prefabPath = "gui/Signals/StandardText";
		_unitCounterText = GameObject.Instantiate(Resources.Load<GameObject>(prefabPath)).AddComponent<BHUDUnitCounter>();
		_unitCounterText.name = "FullSignal";
		// SetParent keeps the world position by default, so localPosition is reset afterwards to
		// pin the counter onto the "GUI" child.
		_unitCounterText.transform.SetParent(transform.Find("GUI"));
		_unitCounterText.transform.localPosition = Vector3.zero;

		_unitCounterText.init();
		// Created hidden, so the counter shows nothing until it is shown elsewhere.
		_unitCounterText.hide();
	}

	public void clear()
	{
		this.capacity.clear();
		this.holdedUnitsInfo.Clear();
	}

	public bool canAddCapacity(int capToAdd)
	{
		return this.capacity.canAdd(capToAdd);
	}

	/// <summary>
	/// A unit already in the list is ignored, so capacity is never counted twice; adding a unit
	/// with HousingSpace 5 twice raises capacity by 5 once. New entries start as not at the
	/// building until the arrival message comes in.
	/// </summary>
	public void holdUnit(Unit unit)
	{
		bool unitAlreadyRegistered = false;

		for (int i = 0; i < this.holdedUnitsInfo.Count; i++)
		{
			if (unit == this.holdedUnitsInfo[i].unit)
			{
				unitAlreadyRegistered = true;
				break;
			}
		}

		if (!unitAlreadyRegistered)
		{
			holdedUnitsInfo.Add(new UnitHolderInfo(unit, false));
			this.capacity.add(unit.unitModel.HousingSpace);
		}
	}

	/// <summary>
	/// Only the first matching entry is removed, and capacity drops by the unit's current
	/// HousingSpace; a unit that isn't held changes nothing.
	/// </summary>
	public void removeUnit(Unit unit)
	{
		for (int i = 0; i < this.holdedUnitsInfo.Count; i++)
		{
			if (unit == this.holdedUnitsInfo[i].unit)
			{
				this.holdedUnitsInfo.Remove(this.holdedUnitsInfo[i]);
				this.capacity.take(unit.unitModel.HousingSpace);
				break;
			}
		}
	}

	public void armyCampMoved()
	{
		for (int i = 0; i < holdedUnitsInfo.Count; i++)
		{
			holdedUnitsInfo[i].isAtBuilding = false;
			// Each message is addressed to the unit's own ID with zero delay.
			SingletonMono<MessageDispatcher>.Instance.DispatchMsg(0d, 0, holdedUnitsInfo[i].unit.getID(), MessageType.Msg_EntityMoved, null, true, true);
		}
	}

	/// <summary>
	/// Move notifications fire only when placement is valid and the touch state is no longer
	/// MOVING_BUILDING, so they are not sent during the drag; the method returns true in every case
	/// and never blocks building.
	/// </summary>
	bool canBuild(bool canBuild)
	{
		if (canBuild && TouchController.TouchState.MOVING_BUILDING != SingletonMono<TouchController>.Instance.getState())
		{
			armyCampMoved();
		}
		return true;
	}

	private void finishConstruction(bool finishOk)
	{
		if (finishOk)
		{
			if (!this._registered)
			{
				this._registered = true;
			}
			// The old maximum must be read before setMaxCapacity, because only the difference is
			// applied to the player's population maximum; for example old 20 and new 25 raises
			// POBLATION max by 5.
			int cap = this.getMaxCapacity();
			capacity.setMaxCapacity(this.buildingModel.HousingSpace);
			Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().modifyMaxValue(EResource.POBLATION, this.getMaxCapacity() - cap);
		}
	}

	private void changeInPoblation(int current, int maxPoblation)
	{
	}

	public int getCapacity()
	{
		return capacity.getCapacity();
	}

	public int getMaxCapacity()
	{
		return capacity.getMaxCapacity();
	}

	public bool isFull()
	{
		return capacity.isFull();
	}

	public IList<Unit> getHoldedUnits()
	{
		// A new list is built on each call, so callers that change it leave the camp's own list
		// untouched.
		IList<Unit> units = new List<Unit>();
		for (int i = 0; i < this.holdedUnitsInfo.Count; i++)
		{
			units.Add(this.holdedUnitsInfo[i].unit);
		}
		return units;
	}

	public bool isAtBuilding(Unit unit)
	{
		for (int i = 0; i < holdedUnitsInfo.Count; i++)
		{
			if (unit == holdedUnitsInfo[i].unit)
			{
				return holdedUnitsInfo[i].isAtBuilding;
			}
		}

		// A unit that isn't held also reports false.
		return false;
	}

	public override bool handleMessage(Telegram msg)
	{
		// The base handler always runs first; this method returns true only for the arrival
		// message, whose extraInfo must hold the Unit.
		base.handleMessage(msg);

		switch (msg.msg)
		{
			case MessageType.Msg_UnitArrivedAtBuilding:
				setAtBuilding((Unit)msg.extraInfo, true);
				return true;
		}
		return false;
	}

	/// <summary>
	/// An unknown unit is ignored, and only the first match is updated.
	/// </summary>
	private void setAtBuilding(Unit u, bool atBuilding)
	{
		for (int i = 0; i < holdedUnitsInfo.Count; i++)
		{
			if (holdedUnitsInfo[i].unit == u)
			{
				holdedUnitsInfo[i].isAtBuilding = atBuilding;
				break;
			}
		}
	}
}
