/*
 * Shows a repair badge over the town hall while it is below full lives and not busy. Scene loads
 * decide the wiring: in a village, battleMapLoaded attaches the selection, upgrade, repair and
 * life-change listeners, and in any other scene it removes them all. Each trigger ends in
 * setSelected, which picks visibility from the controller state and the current life count.
 */
#pragma warning disable 0168
#pragma warning disable 0219
using UnityEngine;
using EvtaDor.Production;

public class BHUDTownHallRepair : BHUD{
	
	public Color _defaultColor = Color.white;

    public BHUDTownHallRepair()
        : base()
    {
    }

	public override void init()
	{		
		base.init();
		hide();
		setPositionInMiddleTop();
		GetComponent<UnityEngine.UI.Image>().color = _defaultColor;
	}

	public override void setPositionInMiddleTop() {
		base.setPositionInMiddleTop();
		// Doubles whatever size the base positioning leaves, so a 40x40 rect becomes 80x80.
		Vector2 v = GetComponent<RectTransform>().sizeDelta*2;
		GetComponent<RectTransform>().sizeDelta = v;
	}


	protected override void registerAllListeners()
	{
		// Only a town hall gets the scene subscription; for any other building nothing is attached
		// and the badge stays hidden from init.
		if(_bmEntity.getCommonModel().getTID()==TID.TID_BUILDING_TOWN_HALL)
		{
			SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded+=battleMapLoaded;
			if(SingletonMono<SceneManager>.Instance.isVillage())
			{
				// If the village is already the current scene, the handler runs now so the
				// listeners attach without waiting for another load event.
				battleMapLoaded(SingletonMono<SceneManager>.Instance.getCurScene());
			}
		}
	}
	


	private void battleMapLoaded(GameScene gameScene)
	{
		if(gameScene.isVillage())
		{
			_bmEntity.getListenersInterface().addSelectedListener(new BuildingControllerListeners.SelectedListener(setSelected));			
			_bmEntity.getListenersInterface().addStartUpgradeListener(new BuildingControllerListeners.StartUpgradeListener(startUpgrade));
			_bmEntity.getListenersInterface().addFinishUpgradeListener(new BuildingControllerListeners.FinishUpgradeListener(finishUpgrade));

			// Repair start reuses startUpgrade, so the badge hides when either an upgrade or a
			// repair begins.
			_bmEntity.getListenersInterface().addStartRepairListener(new BuildingControllerListeners.StartRepairListener(startUpgrade));
			_bmEntity.getListenersInterface().addFinishRepairListener(new BuildingControllerListeners.FinishRepairListener(finishRepair));

			if(_bmEntity.getCommonModel().getTID()==TID.TID_BUILDING_TOWN_HALL)
			{
				(_bmEntity as TownHall).onChangeLifes += onLifesChange;
			}
			setSelected(false);
		}
		else
		{
			// Leaving the village also drops the scene-load subscription, so a later load does not
			// reattach anything unless registerAllListeners runs again.
			onRemoveListenersHandler();
		}
	}

	

	private void onRemoveListenersHandler()
	{
		_bmEntity.getListenersInterface().removeSelectedListener(new BuildingControllerListeners.SelectedListener(setSelected));
		_bmEntity.getListenersInterface().removeStartUpgradeListener(new BuildingControllerListeners.StartUpgradeListener(startUpgrade));
		_bmEntity.getListenersInterface().removeFinishUpgradeListener(new BuildingControllerListeners.FinishUpgradeListener(finishUpgrade));
		
		_bmEntity.getListenersInterface().removeStartRepairListener(new BuildingControllerListeners.StartRepairListener(startUpgrade));
		_bmEntity.getListenersInterface().removeFinishRepairListener(new BuildingControllerListeners.FinishRepairListener(finishRepair));

		if(_bmEntity.getCommonModel().getTID()==TID.TID_BUILDING_TOWN_HALL)
		{
			(_bmEntity as TownHall).onChangeLifes -= onLifesChange;
		}
		SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded-=battleMapLoaded;
		hide ();
	}	

	public void onLifesChange(int currentLifes, int maxLifes)
	{
		// Full lives pass true, which hides the badge; any shortfall passes false so setSelected
		// re-checks busy states and lives, e.g. 2 of 3 lives shows the badge on an idle building
		// when 2 is below the global limit.
		setSelected(currentLifes>=maxLifes);
	}

	public void startUpgrade()
	{
		setShow(false);
	}

	public void finishRepair()
	{
		finishUpgrade (true);
	}

	public void finishUpgrade(bool ok)
	{
		 if(!_bmEntity.getController().isSelected())
		{
			 setSelected(false);
		}
	}

	public bool setSelected(bool selected)
	{
		if(selected)
		{
			setShow(false);
		}else{
			if(_bmEntity.getController().isUpgrading() || _bmEntity.getController().isCreating() || _bmEntity.getController().isRepairing())
			{
				return true;
			}
			// The limit is the global MAX_TOWN_HALL_LIVES value, not the maxLifes that the
			// life-change event passes.
			if(((TownHall)(_bmEntity)).getCurrentLifes() < BaseModel<GlobalsModel>.FindByName("MAX_TOWN_HALL_LIVES").NumberValue )
			{
				setShow(true);
			}else{
				setShow(false);
			}
		}
		return true;
	}

	public void setShow(bool showGraphic)
	{
		if(showGraphic)
		{
			show();
		}else{
			hide();
		}
	}
	
	protected override void OnDestroy()
	{
		if (GameApplication.reLoading || GameApplication.quitting)
			return;
		SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded-=battleMapLoaded;
		base.OnDestroy();
		unRegisterAllListeners();
		onRemoveListenersHandler ();
	}
}
