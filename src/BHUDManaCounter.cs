/*
 * Shows the main player's mana as "current/max" above a building while it is selected. It also
 * lifts the text by _movingOffsetY during creation, upgrade or removal. The text is refreshed from
 * the player's resource manager on registration and after an upgrade, and from the support
 * system's OnUnitChange event. Lowering is delayed through GlobalTimePlanner, with _invokeIdName
 * as the pending id, and setDown then re-applies the current selection state. Unlike the level
 * label, _position is kept in local coordinates.
 */
using UnityEngine;
using TMPro;

public class BHUDManaCounter : BHUD
{
	public Color _defaultColor;
	public float _movingOffsetY = 0.2f;
	
	private Vector3 _position;
	private int _invokeIdName;
	private TextMeshProUGUI _text;
	
	public override void init()
	{
		base.init();

		_text = GetComponent<TextMeshProUGUI>();
		// This fixed color is set here; _defaultColor is not applied.
		_text.color = new Color(0.8f, 0.588f, 1f);

		setPositionInMiddleTop();
		_position = transform.localPosition;

		// Starts hidden; selectBuilding shows it later.
		hide();
	}
	
	public override void setPositionInMiddleTop()
	{
		Point size = _bmEntity.getCommonModel().getTotalSize();
		// Uses the same height formula as the level label: size.y 2 gives 0.081875 plus
		// _offsetYPosition.
		transform.position = size.y*0.5f*Vector3.up*Constants.TILE_SIZE_Y*0.5f + Vector3.up*_offsetYPosition; 
		float x = _bmEntity.getBlockingCenter().x;
		float y = _bmEntity.getBlockingCenter().y;
		CSTransform.setPosition(transform, x, y + transform.position.y);
		// Stored as a local position because setUp and setDown move transform.localPosition.
		_position = transform.localPosition;
	}
	
	protected override void registerAllListeners()
	{
        _bmEntity.getListenersInterface().addSelectedListener(selectBuilding, 1);
        _bmEntity.getListenersInterface().addStartUpgradeListener(moveUp);
        _bmEntity.getListenersInterface().addStartRemoveListener(moveUp);
        _bmEntity.getListenersInterface().addFinishUpgradeListener(moveDownAndCheck);
        _bmEntity.getListenersInterface().addFinishRemoveListener(moveDownSingle);

        // Expects the entity to be a SpellHouse, whose register/unregister events re-run the mana
        // refresh.
        SpellHouse spellHouse = _bmEntity as SpellHouse;
        spellHouse.OnRegisterListenersHandler += onRegisterListenersHandler;
        spellHouse.OnUnRegisterListenersHandler += onRemoveListenersHandler;

        // OnUnitChange is hooked only when a main player exists, and its two values go straight to
        // onManaChange.
        if (Singleton<DataPersistent>.Instance.getMainPlayer() != null)
        {
            Singleton<DataPersistent>.Instance.getMainPlayer().getSupportSys().OnUnitChange += onManaChange;
        }

        onRegisterListenersHandler();

        // A building that is already busy when bound starts raised.
        if (_bmEntity.getController().isUpgrading() || _bmEntity.getController().isCreating())
        {
            moveUp();
        }
	}
	
	
    public override void unRegisterAllListeners()
    {
        base.unRegisterAllListeners();

        if (_bmEntity != null)
        {
            _bmEntity.getListenersInterface().removeSelectedListener(selectBuilding);
            _bmEntity.getListenersInterface().removeStartUpgradeListener(moveUp);
            _bmEntity.getListenersInterface().removeStartRemoveListener(moveUp);
            _bmEntity.getListenersInterface().removeFinishUpgradeListener(moveDownAndCheck);
            _bmEntity.getListenersInterface().removeFinishRemoveListener(moveDownSingle);

            SpellHouse spellHouse = _bmEntity as SpellHouse;
            spellHouse.OnRegisterListenersHandler -= onRegisterListenersHandler;
            spellHouse.OnUnRegisterListenersHandler -= onRemoveListenersHandler;

            onRegisterListenersHandler();
            onRemoveListenersHandler();
        }
        if (Singleton<DataPersistent>.Instance.getMainPlayer() != null)
        {
            Singleton<DataPersistent>.Instance.getMainPlayer().getSupportSys().OnUnitChange -= onManaChange;
        }
    }

    /// <summary>
    /// Reads the mana values directly, so the text is correct before any change event arrives; does
    /// nothing without a main player.
    /// </summary>
    private void onRegisterListenersHandler()
    {
        if (Singleton<DataPersistent>.Instance.getMainPlayer() == null)
            return;

        int currentValue = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().getCurrentValue(EResource.MANA);
        int maxValue = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().getMaxValue(EResource.MANA);
        onManaChange(currentValue, maxValue);
    }

    private void onRemoveListenersHandler()
    {

    }
	
	private void onManaChange(int current, int max)
	{
		// Events can arrive before init has cached the text component; those updates are dropped.
		if (_text == null)
            return;

		_text.text = current + "/" + max;
	}

	/// <summary>
	/// Listener callback that always returns true. The counter shows only for a selected building
	/// that is neither being created nor pre-created, and deselecting always hides it.
	/// </summary>
	private bool selectBuilding(bool selected)
	{
		if (selected)
		{
			if (!_bmEntity.getController().isCreating() && 
			    !_bmEntity.getController().isPreCreating())
			{
				show();
			}
		}
		else
		{
			hide();
		}

		return true;
	}
	
	private void moveUp()
	{
		// Cancelling the pending lowering keeps a delayed setDown from undoing this raise.
		SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeIdName);
		setUp();
	}
	
	private void setUp()
	{
		transform.localPosition = _position + (Vector3.up * _movingOffsetY);
	}
	
	
	private void moveDownSingle()
	{
		moveDown(false);
	}
	
	/// <summary>
	/// After an upgrade the footprint may change, so the resting spot is recomputed and mana is
	/// re-read before lowering is scheduled.
	/// </summary>
	private void moveDownAndCheck(bool ok = true)
	{
		setPositionInMiddleTop();
		_position = transform.localPosition;
		
		int currentValue = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().getCurrentValue(EResource.MANA);
		int maxValue = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().getMaxValue(EResource.MANA);
		onManaChange(currentValue, maxValue);
		
		moveDown();
	}
	
	private void moveDown(bool ok = true)
	{
		SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeIdName);
        // Schedules setDown through a new planner timed by getTimeShowAndHide, replacing any
        // pending one.
        _invokeIdName = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), getTimeShowAndHide(),
            new InvokeTimeFinish(setDown), getTimeShowAndHide(), 1f).id;
	}
	
	private void setDown()
	{
		transform.localPosition = _position;
		// Re-applies visibility from the current selection, so a building deselected while raised
		// ends up hidden.
		selectBuilding(_bmEntity.getController().isSelected());
	}
	
	protected override void OnDestroy()
	{
		if (GameApplication.reLoading || GameApplication.quitting)
			return;

		base.OnDestroy();
		SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeIdName);
		_bmEntity.getListenersInterface().removeSelectedListener(selectBuilding);
        _bmEntity.getListenersInterface().removeStartUpgradeListener(moveUp);
        _bmEntity.getListenersInterface().removeStartRemoveListener(moveUp);
        _bmEntity.getListenersInterface().removeFinishUpgradeListener(moveDownAndCheck);
        _bmEntity.getListenersInterface().removeFinishRemoveListener(moveDownSingle);

        if (Singleton<DataPersistent>.Instance.getMainPlayer() != null)
        {
            Singleton<DataPersistent>.Instance.getMainPlayer().getSupportSys().OnUnitChange -= onManaChange;
        }
	}
}
