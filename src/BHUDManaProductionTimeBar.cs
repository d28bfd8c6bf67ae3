/*
 * Shows a fill bar and a countdown label for a spell house's running mana production. init reads
 * the child text and bar and sets the first visibility. registerAllListeners ties subscription to
 * the spell house's own register and unregister events, which add or remove the production manager
 * and app pause handlers. A production running at init or a production start stores the production
 * and enables the component so Update redraws the bar every frame. Pause, finish and resume toggle
 * enabled and visibility together.
 */
using UnityEngine;
using UnityEngine.UI;

public class BHUDManaProductionTimeBar : BHUD
{
	private TMPro.TextMeshProUGUI _text;
	private Image _bar;
	private bool _initialized;
	private EvtaDor.Production.ResourceProduction _manaProduction;
	private bool _registered;

	//INIT
	public override void init()
	{
		// init may run more than once; only the first call sets up fields, so repeat calls leave
		// the label and visibility alone.
		if (_initialized)
		{
			return;
		}
		base.init();

		_initialized = true;

		_text = GetComponentInChildren<TMPro.TextMeshProUGUI>();
		_text.color = Color.white;
		// The label shows the building's name until Update first overwrites it with the remaining
		// time.
		_text.text = TextModel.findByNameAndReplaceLbs(_bmEntity.getCommonModel().getNameTID());

		_bar = transform.Find("ProductionBarSprite").GetComponent<Image>();

		if(_bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_SPELL_HOUSE)
		{
			bool productionStarted = SingletonMono<EvtaDor.Production.UnitProductionManager>.Instance.isProductionOn(_bmEntity.getID());
			if(productionStarted)
			{
				_manaProduction = (EvtaDor.Production.ResourceProduction)SingletonMono<EvtaDor.Production.UnitProductionManager>.Instance.getProduction(_bmEntity.getID());
				show();
			}
			else
			{
				hide();
			}
		}

		// Update stays off until a production is known, because it reads _manaProduction, which is
		// set from a running production here or from a production start.
		enabled = _manaProduction != null;
	}
		
	protected override void registerAllListeners()
	{
		setPositionInMiddleTop();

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
		// The flag stops the handlers from being added twice when the spell house raises its
		// register event after the direct call in registerAllListeners.
		if(_registered == false)
		{
			_registered = true;

			EvtaDor.Production.UnitProductionManager unitProductionManager = SingletonMono<EvtaDor.Production.UnitProductionManager>.Instance;
			unitProductionManager.OnProductionStart += onOnProductionStart;
			unitProductionManager.OnProductionFinish += onProductionFinishHandler;
			unitProductionManager.OnProductionPaused += onProductionPaused;

			SingletonMono<GameApplication>.Instance.OnAppPauseEvent += handleOnAppPauseEvent;
		}
	}

	private void onRemoveListenersHandler()
	{
		if(_registered == true)
		{
			_registered = false;

			EvtaDor.Production.UnitProductionManager unitProductionManager = SingletonMono<EvtaDor.Production.UnitProductionManager>.Instance;
			unitProductionManager.OnProductionStart -= onOnProductionStart;
			unitProductionManager.OnProductionFinish -= onProductionFinishHandler;
			unitProductionManager.OnProductionPaused -= onProductionPaused;

			SingletonMono<GameApplication>.Instance.OnAppPauseEvent -= handleOnAppPauseEvent;
		}
	}
		
	private void onOnProductionStart(int buildingID, EvtaDor.Production.Production production)
	{
		if(buildingID == _bmEntity.getID())
		{
			// The cast throws if the manager sends a production that is not a ResourceProduction.
			_manaProduction = (EvtaDor.Production.ResourceProduction)production;
			enabled = true;
			show();
		}
	}
		
	private void onProductionPaused(int buildingID, EvtaDor.Production.Production production)
	{
		if(buildingID == _bmEntity.getID())
		{
			if(production.isPaused())
			{
				enabled = false;
				hide();
			}
			else
			{
				enabled = _manaProduction != null;
				show();
			}
		}
	}

	private void onProductionFinishHandler(int buildingID, EvtaDor.Production.Production production)
	{
		if(buildingID == _bmEntity.getID())
		{
			enabled = false;
			hide();
		}
	}
		
	private void Update()
	{
		if(_manaProduction.isCompleted() == false)
		{
			float remainingSec = (float)_manaProduction.remainingSecPerUnit;
			int totalSec = (int)_manaProduction.secPerUnit;
			onRemainingSecChanged(remainingSec, totalSec);
		}
	}

	public override void setPositionInMiddleTop()
	{
		base.setPositionInMiddleTop();
	}
		
	private void onRemainingSecChanged(float remainingSec, float totalSec)
	{
		if(_bar != null && _text != null)
		{
			// Fill grows as time runs out: with 30 of 120 seconds left it is 1 - 30/120 = 0.75.
			float fillAmount = 1.0f - remainingSec/totalSec;
			_bar.fillAmount = fillAmount;
			string timeLabel = TimeUtils.getTimeString(remainingSec, false, 2);
			_text.text = timeLabel;
		}
	}

	private void OnDestroy()
	{
		// During reload or quit the handlers are left subscribed; only a normal destroy removes
		// them.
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
	}
		
	private void handleOnAppPauseEvent(object sender, GameApplication.GameAppEventArgs e)
	{
		// On resume the bar is redrawn at once through a direct Update call, even while the
		// component is disabled.
		if(e.pause == false)
		{
			if(_manaProduction != null)
			{
				Update();
			}
		}
	}
}
