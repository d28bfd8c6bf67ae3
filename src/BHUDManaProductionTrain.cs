/*
 * Shows a prompt over a spell house when it is idle: not selected, not being created, running no
 * production, and the player's mana not full. init hides it and waits for the battle map scene to
 * load before subscribing to selection, upgrade, production and mana events. Every event ends in
 * setShow, mostly through setSelected(false), which re-evaluates the idle rule.
 * unRegisterAllListeners removes the manager, mana and scene subscriptions.
 */
using UnityEngine;
using UnityEngine.UI;

public class BHUDManaProductionTrain : BHUD
{
	private float _offsetWhenBars = 60f;
		
	public override void init()
	{
		base.init();

		hide();

		setPositionInMiddleTop();

		if(_bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_SPELL_HOUSE)
		{
			// Removing before adding keeps a repeated init from subscribing the scene-loaded
			// handler twice.
			SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= battleMapLoaded;
			SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += battleMapLoaded;
		}
	}
		
	public override void setPositionInMiddleTop()
	{
		// Starting from the entity centre on every call keeps repeated calls from stacking the
		// upgrade offset.
		transform.position = _bmEntity.getCenter();
		base.setPositionInMiddleTop();

		if(_bmEntity.getController().isUpgrading())
		{
			// While upgrading, the prompt is raised by _offsetWhenBars (60 by default) in local
			// space.
			transform.localPosition += (Vector3.up * _offsetWhenBars);
		}

		GetComponent<Image>().SetNativeSize();
	}

	private void battleMapLoaded(GameScene gameScene)
	{
		// The handler removes itself, so the subscriptions below are made only once.
		SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= battleMapLoaded;
		_bmEntity.getListenersInterface().addSelectedListener(setSelected, 1);
		_bmEntity.getListenersInterface().addStartUpgradeListener(startUpgrade);
		_bmEntity.getListenersInterface().addFinishUpgradeListener(finishUpgrade);
		SingletonMono<EvtaDor.Production.UnitProductionManager>.Instance.OnProductionStart += onOnProductionStart;
		SingletonMono<EvtaDor.Production.UnitProductionManager>.Instance.OnProductionFinish += onProductionFinishHandler;
		SingletonMono<EvtaDor.Production.UnitProductionManager>.Instance.OnProductionPaused += onProductionPaused;
		Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().addListener(EResource.MANA, onChangeInResource);

		// Computes the first visibility as if the building were deselected.
		setSelected(false);
	}

	public override void unRegisterAllListeners()
	{
		base.unRegisterAllListeners();

		EvtaDor.Production.UnitProductionManager unitProductionManager = SingletonMono<EvtaDor.Production.UnitProductionManager>.Instance;
		unitProductionManager.OnProductionStart -= onOnProductionStart;
		unitProductionManager.OnProductionFinish -= onProductionFinishHandler;
		unitProductionManager.OnProductionPaused -= onProductionPaused;
		Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().removeListener(EResource.MANA, onChangeInResource);
		SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= battleMapLoaded;
	}

	private void onOnProductionStart(int buildingID, EvtaDor.Production.Production production)
	{
		if(buildingID == _bmEntity.getID())
		{
			setShow(false);
		}
	}

	private void onProductionPaused(int buildingID, EvtaDor.Production.Production production)
	{
		if(buildingID == _bmEntity.getID())
		{
			setShow(false);
		}
	}
		
	private void onProductionFinishHandler(int buildingID, EvtaDor.Production.Production production)
	{
		if(buildingID == _bmEntity.getID())
		{
			// A finished production shows the prompt only if it is not paused, the building is not
			// selected and mana is not full.
			if(production.isPaused() == false)
			{
				if(_bmEntity.getController().isSelected() == false)
				{
					bool manaFull = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().isFull(EResource.MANA);
					setShow(!manaFull);
				}
				else
				{
					setShow(false);
				}
			}
			else
			{
				setShow(false);
			}
		}
	}
		
	public void onChangeInResource(int currentMana, int maxMana)
	{
		// A drop below maximum re-runs the idle check; reaching full mana hides the prompt.
		if(currentMana < maxMana)
		{
			if(_bmEntity.getController().isSelected() == false)
			{
				setSelected(false);
			}
		}
		else
		{
			setShow(false);
		}
	}

	public void startUpgrade()
	{
		setShow(false);
	}
		
	public void finishUpgrade(bool ok)
	{
		if(_bmEntity.getController().isSelected() == false)
		{
			setSelected(false);
		}
	}

	public bool setSelected(bool selected)
	{
		if(selected)
		{
			setShow(false);
		}
		else
		{
			// While the building is being created, the visibility is left as it is.
			if(_bmEntity.getController().isCreating())
			{
				// The bool return matches the selected-listener signature; every path returns
				// true.
				return true;
			}
			
			bool hasProduction = false;
			EvtaDor.Production.Production production = SingletonMono<EvtaDor.Production.UnitProductionManager>.Instance.getProduction(_bmEntity.getID());
			if(production != null)
			{
				hasProduction = true;
			}
			
			bool noProductionAndManaNotFull = hasProduction == false && Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().isFull(EResource.MANA) == false;
			if(noProductionAndManaNotFull == true)
			{
				setShow(true);
			}
			else
			{
				setShow(false);
			}
		}

		return true;
	}

	public void setShow(bool showGraphic)
	{
		if(showGraphic == true)
		{
			setPositionInMiddleTop();
			show();
		}
		else
		{
			hide();
		}
	}
}
