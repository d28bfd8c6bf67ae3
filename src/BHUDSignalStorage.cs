/*
 * Shows a storage marker when its BuildingResource reports full, but never while the building is
 * selected, upgrading or creating. Selection, upgrade-start and upgrade-finish events from the
 * building's listener interface can hide it. Nothing here shows it again except the next full
 * event, so visibility depends on when the collector-full event fires.
 */
using UnityEngine;
using UnityEngine.UI;

public class BHUDSignalStorage : BHUD
{
	public Color _defaultColor = Color.white;

	public override void init()
	{
		base.init();
		this.hide();
		this.setPositionInMiddleTop();
		base.GetComponent<Image>().color = this._defaultColor;
	}

	public override void setPositionInMiddleTop()
	{
		base.setPositionInMiddleTop();
		Vector2 sizeDelta = base.GetComponent<RectTransform>().sizeDelta;
		base.GetComponent<RectTransform>().sizeDelta = sizeDelta;
	}

	protected override void registerAllListeners()
	{
		BuildingResource buildingResource = (BuildingResource)this._bmEntity;
		buildingResource.OnCollectorFull += new CollectorFull(this.setFull);
		IListener listenersInterface = this._bmEntity.getListenersInterface();
		listenersInterface.addSelectedListener(new BuildingControllerListeners.SelectedListener(this.setSelected), 1);
		listenersInterface.addStartUpgradeListener(new BuildingControllerListeners.StartUpgradeListener(this.startUpgrade));
		listenersInterface.addFinishUpgradeListener(new BuildingControllerListeners.FinishUpgradeListener(this.finishUpgrade));
	}

	protected void removeAllListeners()
	{
		BuildingResource buildingResource = (BuildingResource)this._bmEntity;
		buildingResource.OnCollectorFull -= new CollectorFull(this.setFull);
		IListener listenersInterface = this._bmEntity.getListenersInterface();
		listenersInterface.removeSelectedListener(new BuildingControllerListeners.SelectedListener(this.setSelected));
		listenersInterface.removeStartUpgradeListener(new BuildingControllerListeners.StartUpgradeListener(this.startUpgrade));
		listenersInterface.removeFinishUpgradeListener(new BuildingControllerListeners.FinishUpgradeListener(this.finishUpgrade));
	}

	/// <summary>
	/// Hides only while the component is active and enabled.
	/// </summary>
	public void startUpgrade()
	{
		if (base.isActiveAndEnabled)
		{
			this.hide();
		}
	}

	/// <summary>
	/// Reapplies the deselected rule when an upgrade ends and the building isn't selected.
	/// </summary>
	public void finishUpgrade(bool ok)
	{
		if (!this._bmEntity.getController().isSelected())
		{
			this.setSelected(false);
		}
	}

	/// <summary>
	/// Selecting always hides the marker. Deselecting hides it only during upgrade or creation and
	/// otherwise leaves it as it was. Always returns true.
	/// </summary>
	public bool setSelected(bool selected)
	{
		if (!selected)
		{
			if (this._bmEntity.getController().isUpgrading() || this._bmEntity.getController().isCreating())
			{
				this.setShow(false);
			}
			return true;
		}
		this.setShow(false);
		return true;
	}

	public void setFull(bool full)
	{
		// For example, full but selected gives false, so the marker hides.
		if (full && !this._bmEntity.getController().isSelected() && (!this._bmEntity.getController().isUpgrading() && !this._bmEntity.getController().isCreating()))
		{
			this.setShow(true);
		}
		else
		{
			this.setShow(false);
		}
	}

	public void setShow(bool showGraphic)
	{
		if (showGraphic)
		{
			if (!this.isVisible())
			{
				this.show();
			}
		}
		else
		{
			this.hide();
		}
	}

	protected override void OnDestroy()
	{
		if (GameApplication.reLoading || GameApplication.quitting)
		{
			return;
		}
		base.OnDestroy();
		this.removeAllListeners();
	}
}
