/*
 * Shows a marker over a spell house when it is not selected, not upgrading, its unit production is
 * paused and the main player's mana storage is full. Listeners are attached only when the battle
 * map scene finishes loading, through battleMapLoaded. Each attach first removes the previous set,
 * so reloads never stack duplicates. Production events from UnitProductionManager are filtered by
 * building ID: starts and finishes hide the marker, and pauses re-run the setSelected check.
 */
using UnityEngine;
using UnityEngine.UI;

public class BHUDManaProductionFull : BHUD
{
	public Color _defaultColor = Color.white;
	
	public override void init()
	{
		base.init();

		// Hidden before positioning, so it appears only when setSelected decides to show it.
		hide();
		setPositionInMiddleTop();
		
		GetComponent<Image>().color = _defaultColor;
	}

	protected override void registerAllListeners()
	{
		// Only spell houses get listeners; for other buildings the marker stays hidden.
		if (_bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_SPELL_HOUSE)
		{
			// Removing before adding keeps repeated registration from subscribing battleMapLoaded
			// twice.
			SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= battleMapLoaded;
			SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += battleMapLoaded;
		}
	}

	private void battleMapLoaded(GameScene gameScene)
	{
		// Clears every earlier subscription, including this scene-loaded handler, before adding
		// fresh ones.
		onRemoveListenersHandler();

		_bmEntity.getListenersInterface().addSelectedListener(setSelected, 1);
		_bmEntity.getListenersInterface().addStartUpgradeListener(startUpgrade);
		_bmEntity.getListenersInterface().addFinishUpgradeListener(finishUpgrade);

		SingletonMono<EvtaDor.Production.UnitProductionManager>.Instance.OnProductionStart += onOnProductionStart;
		SingletonMono<EvtaDor.Production.UnitProductionManager>.Instance.OnProductionFinish += onProductionFinishHandler;
		SingletonMono<EvtaDor.Production.UnitProductionManager>.Instance.OnProductionPaused += onProductionPaused;

		// Evaluates the marker once as if the building were deselected, so the paused-and-full
		// rule applies at once.
		setSelected(false);
	}

	private void onRemoveListenersHandler()
	{
		SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= battleMapLoaded;

		_bmEntity.getListenersInterface().removeSelectedListener(setSelected);
		_bmEntity.getListenersInterface().removeStartUpgradeListener(startUpgrade);
		_bmEntity.getListenersInterface().removeFinishUpgradeListener(finishUpgrade);

		SingletonMono<EvtaDor.Production.UnitProductionManager>.Instance.OnProductionStart -= onOnProductionStart;
		SingletonMono<EvtaDor.Production.UnitProductionManager>.Instance.OnProductionFinish -= onProductionFinishHandler;
		SingletonMono<EvtaDor.Production.UnitProductionManager>.Instance.OnProductionPaused -= onProductionPaused;
	}

	private void onOnProductionStart(int buildingID, EvtaDor.Production.Production production)
	{
		if (buildingID == _bmEntity.getID())
		{
			setShow(false);
		}
	}

	private void onProductionPaused(int buildingID, EvtaDor.Production.Production production)
	{
		if (buildingID == _bmEntity.getID())
		{
			// A pause re-runs the rule with the current selection; a resume always hides the
			// marker.
			if (production.isPaused())
			{
				setSelected(_bmEntity.getController().isSelected());
			}
			else
			{
				setShow(false);
			}
		}
	}

	private void onProductionFinishHandler(int buildingID, EvtaDor.Production.Production production)
	{
		if (buildingID == _bmEntity.getID())
		{
			setShow(false);
		}
	}

	public void startUpgrade()
	{
		setShow(false);
	}

	public void finishUpgrade(bool ok)
	{}
	
	/// <summary>
	/// Listener callback that always returns true. Selected hides the marker, and deselected while
	/// upgrading leaves it unchanged. Otherwise paused production with mana at max shows it, while
	/// no production or mana below max hides it.
	/// </summary>
	public bool setSelected(bool selected)
	{
		if (selected)
		{
			setShow(false);
		}
		else
		{
            if (_bmEntity.getController().isUpgrading())
            {
				return true;
			}

			bool paused = false;
			// A building without a production counts as not paused.
			EvtaDor.Production.Production prod = SingletonMono<EvtaDor.Production.UnitProductionManager>.Instance.getProduction(_bmEntity.getID());
			if (prod != null)
			{
				paused = prod.isPaused();
			}

			if (paused && Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().isFull(EResource.MANA))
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
		if (showGraphic)
		{
			show();
		}
		else
		{
			hide();
		}
	}
	protected override void OnDestroy()
	{
		if (GameApplication.reLoading || GameApplication.quitting)
			return;

		// Detaches the entity, production and scene-loaded handlers.
		onRemoveListenersHandler();
		
		SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= battleMapLoaded;
	}
}
