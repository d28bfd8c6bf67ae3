/*
 * Shows a mana bottle icon over a spell house while its production runs and is not paused. init
 * sets the first visibility from the production manager and loads the sprite. registerAllListeners
 * ties subscription to the spell house's own register and unregister events, guarded by
 * _registered. Production start, pause, finish and prototype changes then show or hide the icon. A
 * battle map load re-reads the manager's state and reloads the sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class BHUDManaProductionUnitImage : BHUD
{
	private bool _initialized;
	private bool imageSetted;
	private EvtaDor.Production.UnitProductionManager UPM;
	private TID _currentTID;

	private bool _registered;

	//INIT
	public override void init()
	{
		// Only the first init sets visibility and the sprite; later calls return at once.
		if(_initialized)
		{
			return;
		}
		base.init();

		_initialized = true;

		bool productionStarted = SingletonMono<EvtaDor.Production.UnitProductionManager>.Instance.isProductionOn(_bmEntity.getID());
		if(productionStarted)
		{
			show();
		}
		else
		{
			hide();
		}

		setPositionInMiddleTop();
		setImage();
	}

	protected override void registerAllListeners()
	{
		if(_bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_SPELL_HOUSE)
		{
			SpellHouse spellHouse = (SpellHouse)_bmEntity;
			spellHouse.OnRegisterListenersHandler += onRegisterListenersHandler;
			spellHouse.OnUnRegisterListenersHandler += onRemoveListenersHandler;

			onRegisterListenersHandler();
		}
	}

	//LISTENERS
	private void onRegisterListenersHandler()
	{
		// The flag stops a second subscription when the spell house raises its register event
		// after the direct call in registerAllListeners.
		if(_registered == false)
		{
			_registered = true;

			EvtaDor.Production.UnitProductionManager unitProductionManager = SingletonMono<EvtaDor.Production.UnitProductionManager>.Instance;
			unitProductionManager.OnProductionStart += onProductionStart;
			unitProductionManager.OnProductionFinish += onProductionFinishHandler;
			unitProductionManager.OnProductionPaused += onProductionPauseHandler;
			unitProductionManager.OnUnitPrototypeInProgressChanged += onUnitPrototypeInProgressChanged;

			SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattaleMapLoaded;
		}
	}

	private void onRemoveListenersHandler()
	{
		if(_registered == true)
		{
			_registered = false;

			EvtaDor.Production.UnitProductionManager unitProductionManager = SingletonMono<EvtaDor.Production.UnitProductionManager>.Instance;
			unitProductionManager.OnProductionStart -= onProductionStart;
			unitProductionManager.OnProductionFinish -= onProductionFinishHandler;
			unitProductionManager.OnProductionPaused -= onProductionPauseHandler;
			unitProductionManager.OnUnitPrototypeInProgressChanged -= onUnitPrototypeInProgressChanged;

			SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattaleMapLoaded;
		}
	}
		
	private void onBattaleMapLoaded(GameScene gameScene)
	{
		EvtaDor.Production.UnitProductionManager unitProductionManager = SingletonMono<EvtaDor.Production.UnitProductionManager>.Instance;
		// With no manager instance, the icon keeps its current visibility.
		if(unitProductionManager != null)
		{
			bool productionOn = unitProductionManager.isProductionOn(_bmEntity.getID());
			if(productionOn)
			{
				EvtaDor.Production.Production production = unitProductionManager.getProduction(_bmEntity.getID());
				bool productionPaused = production.isPaused();
				// A paused production hides the icon, just as an idle building does.
				if(productionPaused == false)
				{
					show();
					setImage();
				}
				else
				{
					hide();
				}
			}
			else
			{
				hide();
			}
		}
	}

	private void onProductionStart(int buildingID, EvtaDor.Production.Production production)
	{
		// imageSetted lets only the first start show the icon; later starts are ignored until a
		// finish clears the flag.
		if(buildingID == _bmEntity.getID() && imageSetted == false)
		{
			imageSetted = true;
			show();
		}
	}

	private void onProductionPauseHandler(int buildingID, EvtaDor.Production.Production production)
	{
		if(buildingID == _bmEntity.getID())
		{
			if(production.isPaused())
			{
				hide();
			}
			else
			{
				show();
			}
		}
	}
		
	private void onProductionFinishHandler(int buildingID, EvtaDor.Production.Production production)
	{
		if(buildingID == _bmEntity.getID())
		{
			hide();
			// Clearing the flag lets the next production start show the icon again.
			imageSetted = false;
		}
	}

	private void onUnitPrototypeInProgressChanged(int buildingID, EvtaDor.Production.Production production)
	{
		if(buildingID == _bmEntity.getID())
		{
			// A null or completed production leaves the icon as it is; this handler never hides
			// it.
			if(production != null)
			{
				if(production.isCompleted() == false && production.isPaused() == false)
				{
					show();
				}
			}
		}
	}
		
	public override void setPositionInMiddleTop()
	{
		base.setPositionInMiddleTop();

		// After the base placement, the icon is moved one world unit to the left.
		transform.position += (Vector3.right * -1f);
	}

	public override void hide()
	{
		base.hide();
	}

	private void setImage()
	{
		// The sprite is looked up by name in the GUI sprite cache and placed on the child named
		// UnitImage.
		Sprite sprite = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite("gui_mana_bottle_icon");
		transform.Find("UnitImage").GetComponent<Image>().sprite = sprite;
	}
		
	protected override void OnDestroy()
	{
		// Listeners stay subscribed when the app is reloading or quitting; otherwise they are
		// removed before the base cleanup.
		if(GameApplication.reLoading || GameApplication.quitting)
		{
			return;
		}
		
		SpellHouse spellHouse = _bmEntity as SpellHouse;
		if(spellHouse != null)
		{
			spellHouse.OnRegisterListenersHandler -= onRegisterListenersHandler;
			spellHouse.OnUnRegisterListenersHandler -= onRemoveListenersHandler;
		}
		onRemoveListenersHandler();

		base.OnDestroy();
	}
}
