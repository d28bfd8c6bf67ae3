/*
 * Spawns a floating mana bottle image above a spell house each time UnitProductionManager reports
 * a unit produced by that building. _showingSignal throttles the effect: after one image, further
 * units are ignored until a GlobalTimePlanner callback clears the flag. _invokeIdProducotion keeps
 * that planner's id so OnDestroy can cancel it.
 */
using UnityEngine;

public class BHUDManaProductionProduce : BHUD 
{
	private bool _initialized;
	private bool _showingSignal;
	private int _invokeIdProducotion;
	
	public override void init()
	{
		if (_initialized)
			return;

		base.init();

		setPositionInMiddleTop();
	}
	
	protected override void registerAllListeners()
	{
		// Only spell houses subscribe; the entity's register/unregister events let them
		// re-subscribe later.
		if (_bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_SPELL_HOUSE)
		{
            SpellHouse spellHouse = (SpellHouse)_bmEntity;
            spellHouse.OnRegisterListenersHandler += onRegisterListenersHandler;
            spellHouse.OnUnRegisterListenersHandler += onRemoveListenersHandler;

            onRegisterListenersHandler();
		}
	}

    private void onRegisterListenersHandler()
    {
        if (SingletonMono<EvtaDor.Production.UnitProductionManager>.Instance != null)
        {
            // Removing before adding keeps repeated registration from doubling the handler.
            SingletonMono<EvtaDor.Production.UnitProductionManager>.Instance.OnProduceAUnit -= onProduceMana;
            SingletonMono<EvtaDor.Production.UnitProductionManager>.Instance.OnProduceAUnit += onProduceMana;
        }
    }

    private void onRemoveListenersHandler()
    {
        SingletonMono<EvtaDor.Production.UnitProductionManager>.Instance.OnProduceAUnit -= onProduceMana;
    }

    private void onProduceMana(int buildingID, TID tid, int level, int unitID)
	{
		// Events for other buildings, or events that arrive while the flag is set, are ignored.
		if (buildingID == _bmEntity.getID() && !_showingSignal)
        {
            FloatingElementInfo elementInfo = new FloatingElementInfo();
			elementInfo.type = FloatingElementType.IMAGE;
			Sprite sprite = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite("gui_mana_bottle_icon");
			elementInfo.sprite = sprite;
			elementInfo.lifeTime = 1f;
			elementInfo.posX = transform.position.x;
			// The image appears 0.65 world units above this HUD and lives for 1 second.
			elementInfo.posY = transform.position.y + 0.65f;
			SingletonMono<BattleMap>.Instance.addFloatingElement(elementInfo);
			_showingSignal = true;


            // This planner clears the throttle flag through disableShowingSignal.
            _invokeIdProducotion = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), 0.10000000149011612, 
                new InvokeTimeFinish(disableShowingSignal), 1f, 1f).id;
		}
	}

    private void disableShowingSignal()
    {
        _showingSignal = false;
    }

	private void OnDestroy()
	{
		if (GameApplication.reLoading || GameApplication.quitting)
			return;

        SpellHouse spellHouse = _bmEntity as SpellHouse;
        if (spellHouse != null)
        {
            spellHouse.OnRegisterListenersHandler -= onRegisterListenersHandler;
            spellHouse.OnUnRegisterListenersHandler -= onRemoveListenersHandler;
        }
        onRemoveListenersHandler();
        // Cancels a pending flag reset so it cannot fire after this object is gone.
        SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeIdProducotion);
	}
}
