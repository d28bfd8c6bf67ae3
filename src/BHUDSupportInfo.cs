/*
 * Shows a text label over a support army building with the housing space used against the total
 * (for example 15/20). Current is the housing used by every unit in the player's support system;
 * max is summed over all support army buildings on the map. The label appears while the building
 * is selected, rises by _movingOffsetY when an upgrade or removal starts, and drops back after a
 * timed delay when one finishes. _position holds the resting local position that both moves
 * measure from. The pending drop timer's id is kept so a new move can cancel it.
 */
using TMPro;
using UnityEngine;

public class BHUDSupportInfo : BHUD
{
	public Color _defaultColor;

	private Vector3 _position;

	private int _invokeIdName;

	private TextMeshProUGUI _text;

	public float _movingOffsetY = 0.2f;

	public override void init()
	{
		base.init();
		this._text = base.GetComponent<TextMeshProUGUI>();
		// The text colour is set in code, so the inspector colour does not apply here.
		this._text.color = new Color(0.8f, 0.588f, 1f);
		this.setPositionInMiddleTop();
		this._position = base.transform.localPosition;
		this.hide();
	}

	public override void setPositionInMiddleTop()
	{
		Point totalSize = this._bmEntity.getCommonModel().getTotalSize();
		// The transform first holds only the vertical offset, half the height in tiles times half
		// TILE_SIZE_Y plus _offsetYPosition; for example, 3 × 0.5 × 1 × 0.5 = 0.75 when
		// TILE_SIZE_Y is 1 and the extra offset is 0. The next lines then place the label at the
		// blocking centre, raised by that offset.
		base.transform.position = totalSize.y * 0.5f * Vector3.up * Constants.TILE_SIZE_Y * 0.5f + Vector3.up * this._offsetYPosition;
		float x = this._bmEntity.getBlockingCenter().x;
		float y = this._bmEntity.getBlockingCenter().y;
		CSTransform.setPosition(base.transform, x, y + base.transform.position.y);
		this._position = base.transform.localPosition;
	}

	protected override void registerAllListeners()
	{
		IListener listenersInterface = this._bmEntity.getListenersInterface();
		listenersInterface.addSelectedListener(new BuildingControllerListeners.SelectedListener(this.selectBuilding), 1);
		listenersInterface.addStartUpgradeListener(new BuildingControllerListeners.StartUpgradeListener(this.moveUp));
		listenersInterface.addStartRemoveListener(new BuildingControllerListeners.StartRemoveListener(this.moveUp));
		listenersInterface.addFinishUpgradeListener(new BuildingControllerListeners.FinishUpgradeListener(this.moveDownAndCheck));
		listenersInterface.addFinishRemoveListener(new BuildingControllerListeners.FinishRemoveListener(this.moveDownSingle));
		SupportArmy supportArmy = this._bmEntity as SupportArmy;
		supportArmy.OnRegisterListenersHandler += new HouseBuilding.ListenersDependencies(this.onRegisterListenersHandler);
		supportArmy.OnUnRegisterListenersHandler += new HouseBuilding.ListenersDependencies(this.onRemoveListenersHandler);
		if (Singleton<DataPersistent>.Instance.getMainPlayer() != null)
		{
			Singleton<DataPersistent>.Instance.getMainPlayer().getSupportSys().OnUnitChange += new SupportSys.UnitChange(this.onHousingChange);
		}
		// Fills the text at once instead of waiting for the first unit change.
		this.onRegisterListenersHandler();
		// A building that is already upgrading or creating when listeners attach starts in the
		// raised position.
		if (this._bmEntity.getController().isUpgrading() || this._bmEntity.getController().isCreating())
		{
			this.moveUp();
		}
	}

	public override void unRegisterAllListeners()
	{
		base.unRegisterAllListeners();
		if (this._bmEntity != null)
		{
			IListener listenersInterface = this._bmEntity.getListenersInterface();
			listenersInterface.removeSelectedListener(new BuildingControllerListeners.SelectedListener(this.selectBuilding));
			listenersInterface.removeStartUpgradeListener(new BuildingControllerListeners.StartUpgradeListener(this.moveUp));
			listenersInterface.removeStartRemoveListener(new BuildingControllerListeners.StartRemoveListener(this.moveUp));
			listenersInterface.removeFinishUpgradeListener(new BuildingControllerListeners.FinishUpgradeListener(this.moveDownAndCheck));
			listenersInterface.removeFinishRemoveListener(new BuildingControllerListeners.FinishRemoveListener(this.moveDownSingle));
			SupportArmy supportArmy = this._bmEntity as SupportArmy;
			supportArmy.OnRegisterListenersHandler -= new HouseBuilding.ListenersDependencies(this.onRegisterListenersHandler);
			supportArmy.OnUnRegisterListenersHandler -= new HouseBuilding.ListenersDependencies(this.onRemoveListenersHandler);
			// Refreshes the text one last time as the listeners are removed.
			this.onRegisterListenersHandler();
			this.onRemoveListenersHandler();
		}
		if (Singleton<DataPersistent>.Instance.getMainPlayer() != null)
		{
			Singleton<DataPersistent>.Instance.getMainPlayer().getSupportSys().OnUnitChange -= new SupportSys.UnitChange(this.onHousingChange);
		}
	}

	private void onRegisterListenersHandler()
	{
		if (Singleton<DataPersistent>.Instance.getMainPlayer() == null)
		{
			return;
		}
		int current = Singleton<DataPersistent>.Instance.getMainPlayer().getSupportSys().getHousingSpaceAllUnits();
		int max = HouseBuilding.getTotalHousingSpace(SingletonMono<BattleMap>.Instance.getAllBuildingsByType<HouseBuilding>(TID.TID_BUILDING_SUPPORT_ARMY));
		this.onHousingChange(current, max);
	}

	private void onRemoveListenersHandler()
	{
	}

	private void onHousingChange(int current, int max)
	{
		if (this._text == null)
		{
			return;
		}
		this._text.text = current + "/" + max;
	}

	private bool selectBuilding(bool selected)
	{
		if (selected)
		{
			// Selecting shows the label except while creating or pre-creating; deselecting always
			// hides it.
			if (!this._bmEntity.getController().isCreating() && !this._bmEntity.getController().isPreCreating())
			{
				this.show();
			}
		}
		else
		{
			this.hide();
		}
		return true;
	}

	/// <summary>
	/// Cancels any pending drop so a finished earlier action can't lower the label mid-upgrade.
	/// </summary>
	private void moveUp()
	{
		SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(this._invokeIdName);
		this.setUp();
	}

	private void setUp()
	{
		base.transform.localPosition = this._position + Vector3.up * this._movingOffsetY;
	}

	private void moveDownSingle()
	{
		this.moveDown(false);
	}

	private void newBuilding(Building building)
	{
		// Buildings that are not SupportArmy are ignored.
		SupportArmy supportArmy = building as SupportArmy;
		if (supportArmy == null)
		{
			return;
		}
		int current = Singleton<DataPersistent>.Instance.getMainPlayer().getSupportSys().getHousingSpaceAllUnits();
		int max = HouseBuilding.getTotalHousingSpace(SingletonMono<BattleMap>.Instance.getAllBuildingsByType<HouseBuilding>(TID.TID_BUILDING_SUPPORT_ARMY));
		this.onHousingChange(current, max);
	}

	/// <summary>
	/// The resting point is recomputed first, because the building's size may differ after the
	/// upgrade. The text is then refreshed and the drop is scheduled from the new anchor.
	/// </summary>
	private void moveDownAndCheck(bool ok = true)
	{
		this.setPositionInMiddleTop();
		this._position = base.transform.localPosition;
		int current = Singleton<DataPersistent>.Instance.getMainPlayer().getSupportSys().getHousingSpaceAllUnits();
		int max = HouseBuilding.getTotalHousingSpace(SingletonMono<BattleMap>.Instance.getAllBuildingsByType<HouseBuilding>(TID.TID_BUILDING_SUPPORT_ARMY));
		this.onHousingChange(current, max);
		this.moveDown(true);
	}

	private void moveDown(bool ok = true)
	{
		SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(this._invokeIdName);
		// Replaces any earlier timer; the new id is stored so moveUp or OnDestroy can cancel it.
		this._invokeIdName = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), (double)this.getTimeShowAndHide(), new InvokeTimeFinish(new Battle(this.setDown)), this.getTimeShowAndHide(), 1f).id;
	}

	private void setDown()
	{
		base.transform.localPosition = this._position;
		// After lowering, visibility is re-derived from the current selection, since it may have
		// changed during the delay.
		this.selectBuilding(this._bmEntity.getController().isSelected());
	}

	protected override void OnDestroy()
	{
		// During a reload or quit, the method returns before cancelling the timer or
		// unsubscribing.
		if (GameApplication.reLoading || GameApplication.quitting)
		{
			return;
		}
		base.OnDestroy();
		SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(this._invokeIdName);
		this._bmEntity.getListenersInterface().removeSelectedListener(new BuildingControllerListeners.SelectedListener(this.selectBuilding));
		this._bmEntity.getListenersInterface().removeStartUpgradeListener(new BuildingControllerListeners.StartUpgradeListener(this.moveUp));
		this._bmEntity.getListenersInterface().removeStartRemoveListener(new BuildingControllerListeners.StartRemoveListener(this.moveUp));
		this._bmEntity.getListenersInterface().removeFinishUpgradeListener(new BuildingControllerListeners.FinishUpgradeListener(this.moveDownAndCheck));
		this._bmEntity.getListenersInterface().removeFinishRemoveListener(new BuildingControllerListeners.FinishRemoveListener(this.moveDownSingle));
		if (Singleton<DataPersistent>.Instance.getMainPlayer() != null)
		{
			Singleton<DataPersistent>.Instance.getMainPlayer().getSupportSys().OnUnitChange -= new SupportSys.UnitChange(this.onHousingChange);
		}
	}
}
