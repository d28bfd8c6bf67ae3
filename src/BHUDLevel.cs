/*
 * Keeps a building's level label above the building's footprint and lifts it by _movingOffsetY
 * while the building is being created, upgraded, removed or repaired, or while a lab is
 * researching. Entity listeners and lab research events call moveUp to raise the label at once and
 * moveDown to lower it later through GlobalTimePlanner. _invokeIdLevel holds the pending lowering,
 * so any new raise cancels it. _position is the resting spot that both directions start from, and
 * _setted records whether the label is currently raised.
 */
using UnityEngine;
using TMPro;

public class BHUDLevel : BHUD 
{
	/// <summary>
	/// Text color applied once in init; later level updates keep it.
	/// </summary>
	public Color _defaultColor = Color.white;

	/// <summary>
	/// World-unit lift added to _position while the building is busy.
	/// </summary>
	public float _movingOffsetY = 0.2f;

	/// <summary>
	/// Resting world position stored by setPositionInMiddleTop; setUp and setDown both work from
	/// it, so it must be refreshed whenever the building moves.
	/// </summary>
	private Vector3 _position;
	/// <summary>
	/// Set by setUp and cleared by setDown; onResearchStart skips raising while it is set.
	/// </summary>
	private bool _setted;
	/// <summary>
	/// Id of the pending planner that will call setDown; it is unregistered before each raise or
	/// new lowering, so at most one lowering is pending.
	/// </summary>
	private int _invokeIdLevel;

	public override void init()
	{
		base.init();

		TextMeshProUGUI text = GetComponent<TextMeshProUGUI>();
		text.color = _defaultColor;
		// The name text written here is replaced right after by setLevel.
		text.text = TextModel.findByNameAndReplaceLbs(_bmEntity.getCommonModel().getNameTID());

		setLevel();
		// Position is computed before show, so checkRequiredMoveAndMove raises from the correct
		// resting spot.
		setPositionInMiddleTop();

		_position = transform.position;

		show();
	}

	public override void setPositionInMiddleTop()
	{
		Point size = _bmEntity.getCommonModel().getTotalSize();
		// Height grows with the footprint's y size: size.y 4 gives 4*0.5*0.16375*0.5 = 0.16375,
		// plus _offsetYPosition; only the y of this position is used next.
		transform.position = size.y*0.5f*Vector3.up*Constants.TILE_SIZE_Y*0.5f + Vector3.up*_offsetYPosition; 
		float x = _bmEntity.getBlockingCenter().x;
		float y = _bmEntity.getBlockingCenter().y;
		// Final x is the blocking center's x; y is its y plus that height, e.g. center y 2 and
		// height 0.36375 gives 2.36375.
		CSTransform.setPosition(transform, x, y + transform.position.y);
		_position = transform.position;
	}

	protected override void registerAllListeners()
	{
		IListener listenersInterface = _bmEntity.getListenersInterface();
        // Each can-build callback recomputes the position and raises the label again if the
        // building is still busy.
        listenersInterface.addCanBuildListener(moveBuilding, 1);
        listenersInterface.addStartUpgradeListener(moveUp);
        listenersInterface.addStartRemoveListener(moveUp);
        // Upgrade finish both lowers the label and refreshes the level text.
        listenersInterface.addFinishUpgradeListener(moveDown);
        listenersInterface.addFinishUpgradeListener(upgradeLevel);
        // Remove and repair finish events pass no argument, so moveDownSingle adapts them to
        // moveDown.
        listenersInterface.addFinishRemoveListener(moveDownSingle);
        listenersInterface.addStartRepairListener(moveUp);
        listenersInterface.addFinishRepairListener(moveDownSingle);

        // Army camps and labs expose register/unregister events so the entity can re-run the inner
        // subscriptions later; the call below applies them once now.
        if (_bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_ARMY_CAMP)
        {
            DefenseArmy defenseArmy = _bmEntity as DefenseArmy;
            defenseArmy.OnRegisterListenersHandler += onRegisterListenersHandler;
            defenseArmy.OnUnRegisterListenersHandler += onRemoveListenersHandler;

            onRegisterListenersHandler();
        }
        else if (_bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_RESEARCH_LAB ||
            _bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_SPECIAL_RESEARCH_LAB)
        {
            ResearchLab researchLab = _bmEntity as ResearchLab;
            researchLab.OnRegisterListenersHandler += onRegisterListenersHandler;
            researchLab.OnUnRegisterListenersHandler += onRemoveListenersHandler;
            
            onRegisterListenersHandler();
        }
	}


    public override void unRegisterAllListeners()
    {
        base.unRegisterAllListeners();

        // Nothing is detached when no entity is bound.
        if (_bmEntity != null)
        {
            IListener listenersInterface = _bmEntity.getListenersInterface();
            listenersInterface.removeCanBuildListener(moveBuilding);
            listenersInterface.removeStartUpgradeListener(moveUp);
            listenersInterface.removeStartRemoveListener(moveUp);
            listenersInterface.removeFinishUpgradeListener(moveDown);
            listenersInterface.removeFinishUpgradeListener(upgradeLevel);
            listenersInterface.removeFinishRemoveListener(moveDownSingle);
            listenersInterface.removeStartRepairListener(moveUp);
            listenersInterface.removeFinishRepairListener(moveDownSingle);
            
            if (_bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_ARMY_CAMP)
            {
                DefenseArmy defenseArmy = _bmEntity as DefenseArmy;
                defenseArmy.OnRegisterListenersHandler -= onRegisterListenersHandler;
                defenseArmy.OnUnRegisterListenersHandler -= onRemoveListenersHandler;
            }
            else if (_bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_RESEARCH_LAB ||
                _bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_SPECIAL_RESEARCH_LAB)
            {
                ResearchLab researchLab = _bmEntity as ResearchLab;
                researchLab.OnRegisterListenersHandler -= onRegisterListenersHandler;
                researchLab.OnUnRegisterListenersHandler -= onRemoveListenersHandler;
            }

            // Drops lab research subscriptions last; for other building types this call does
            // nothing.
            onRemoveListenersHandler();
        }
    }

    /// <summary>
    /// Only labs subscribe here. After subscribing, it syncs to the current state: it raises the
    /// label if research is running and otherwise lowers it through onResearchFinish.
    /// </summary>
    private void onRegisterListenersHandler()
    {
        if (_bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_RESEARCH_LAB ||
            _bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_SPECIAL_RESEARCH_LAB)
        {
            ResearchLab researchLab = _bmEntity as ResearchLab;
            researchLab.OnResearchStart += onResearchStart;
            researchLab.OnResearchPause += onResearchPause;
            researchLab.OnResearchFinish += onResearchFinish;

            // onResearchStart ignores both arguments passed here.
            if (researchLab.isResearchingOn())
                onResearchStart(TID.TID_BUILDING_RESEARCH_LAB, null);
            else
                onResearchFinish();
        }
    }

    private void onRemoveListenersHandler()
    {
        if (_bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_RESEARCH_LAB ||
            _bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_SPECIAL_RESEARCH_LAB)
        {
            ResearchLab researchLab = _bmEntity as ResearchLab;
            researchLab.OnResearchStart -= onResearchStart;
            researchLab.OnResearchPause -= onResearchPause;
            researchLab.OnResearchFinish -= onResearchFinish;
        }
    }

	private void onManaChange(int currentValue, int maxValue)
	{
        checkRequiredMoveAndMove();
	}

	private void onProductionStart(TID typeProduction, EvtaDor.Production.Production production)
	{
        if ((_bmEntity as AttackStation).isDoingSomething())
        {
            moveDown();
        }
	}

	private void onProductionFinishHandler(TID typeProduction, EvtaDor.Production.Production production)
	{
        if (!_setted && !_bmEntity.getController().isUpgrading())
        {
            moveDown();
        }
	}

    /// <summary>
    /// Skips the raise when the label is already marked raised.
    /// </summary>
    private void onResearchStart(TID tid, TimePlanner plan)
    {
        if (!_setted)
            moveUp();
        else
            SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeIdLevel);
    }

    /// <summary>
    /// The paused flag is ignored; whether the lab is still researching alone decides the
    /// direction.
    /// </summary>
    private void onResearchPause(bool paused)
    {
        if (!(_bmEntity as ResearchLab).isResearchingOn())
        {
            moveDown();
        }
        else
        {
            moveUp();
        }
    }

    /// <summary>
    /// Lowers the label only once no research is running.
    /// </summary>
    private void onResearchFinish()
    {
        if (!(_bmEntity as ResearchLab).isResearchingOn())
        {
            moveDown();
        }
    }

	/// <summary>
	/// Listener callback that always returns true; the resting spot is recomputed first because the
	/// building may have moved.
	/// </summary>
	private bool moveBuilding(bool selected)
	{
		setPositionInMiddleTop();
		checkRequiredMoveAndMove();
		return true;
	}

	/// <summary>
	/// Only ever raises the label; lowering is left to the finish handlers and their timed setDown.
	/// </summary>
	public void checkRequiredMoveAndMove()
	{
        if (_bmEntity.getController().isCreating() || _bmEntity.getController().isUpgrading() ||
            _bmEntity.getController().isRemoving() || _bmEntity.getController().isRepairing())
        {
            moveUp();
        }
        else if (_bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_RESEARCH_LAB ||
            _bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_SPECIAL_RESEARCH_LAB)
        {
            if ((_bmEntity as ResearchLab).isResearchingOn())
            {
                moveUp();
            }
        }
	}

	/// <summary>
	/// The text is refreshed only when ok is true.
	/// </summary>
	private void upgradeLevel(bool ok)
	{
		if (ok)
		{
			setLevel();
		}
	}

	/// <summary>
	/// Shows "Level N" with N from the common model, e.g. level 3 gives "Level 3".
	/// </summary>
	private void setLevel()
	{
		int level = _bmEntity.getCommonModel().getLevel();

		TextMeshProUGUI text = GetComponent<TextMeshProUGUI>();
		text.text = "Level " + level;
	}
	
	private void moveUp()
	{
		// Cancelling the pending lowering first keeps a delayed setDown from dropping the label
		// while the building is busy again.
		SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeIdLevel);
		setUp();
	}
	
	private void setUp()
	{
        // In the level editor the label never moves and _setted stays unchanged.
        if (LevelEditorManager.isInEditMode())
        {
			return;
		}
		// Walls keep their label in place but are still marked as raised.
		if (_bmEntity.getCommonModel().getTID() != TID.TID_BUILDING_WALL && 
		    _bmEntity.getCommonModel().getTID() != TID.TID_BUILDING_STONE_WALL)
        {
			transform.position = _position + (Vector3.up * _movingOffsetY);
		}

		_setted = true;
	}
	
	
	private void moveDownSingle()
	{
		// moveDown does not use its ok argument; this wrapper only matches parameterless events.
		moveDown(false);
	}
	
	private void moveDown(bool ok = true)
	{
        // A lab that is still researching keeps its label raised, so finishing an upgrade or a
        // removal does not lower it.
        if (_bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_RESEARCH_LAB ||
            _bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_SPECIAL_RESEARCH_LAB)
        {
            if ((_bmEntity as ResearchLab).isResearchingOn())
            {
                return;
            }
        }

        // Replaces any pending lowering with a new planner that calls setDown, timed by
        // getTimeShowAndHide; the id is kept so moveUp or another moveDown can cancel it.
        SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeIdLevel);
        _invokeIdLevel = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), getTimeShowAndHide(),
            new InvokeTimeFinish(setDown), getTimeShowAndHide(), 1f).id;
    }
	
	private void setDown()
	{
		transform.position = _position;
		_setted = false;
	}

	public override void show()
	{
		// During pre-creation nothing is shown; otherwise the raise state is applied before the
		// label becomes visible.
		if (!_bmEntity.getController().isPreCreating())
		{
			checkRequiredMoveAndMove();
			base.show();
		}
	}

	protected override void OnDestroy()
    {
		// During a reload or quit, detaching is skipped entirely.
		if (GameApplication.reLoading || GameApplication.quitting)
			return;

		base.OnDestroy();
		SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeIdLevel);
		// Detaches the entity, army camp and lab listeners added in registerAllListeners.
		IListener listenersInterface = _bmEntity.getListenersInterface();
        listenersInterface.removeCanBuildListener(moveBuilding);
        listenersInterface.removeStartUpgradeListener(moveUp);
        listenersInterface.removeStartRemoveListener(moveUp);
        listenersInterface.removeFinishUpgradeListener(moveDown);
        listenersInterface.removeFinishUpgradeListener(upgradeLevel);
        listenersInterface.removeFinishRemoveListener(moveDownSingle);
        listenersInterface.removeStartRepairListener(moveUp);
        listenersInterface.removeFinishRepairListener(moveDownSingle);

        if (_bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_ARMY_CAMP)
        {
            DefenseArmy defenseArmy = _bmEntity as DefenseArmy;
            defenseArmy.OnRegisterListenersHandler -= onRegisterListenersHandler;
            defenseArmy.OnUnRegisterListenersHandler -= onRemoveListenersHandler;
        }
        else if (_bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_RESEARCH_LAB ||
            _bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_SPECIAL_RESEARCH_LAB)
        {
            ResearchLab researchLab = _bmEntity as ResearchLab;
            researchLab.OnRegisterListenersHandler -= onRegisterListenersHandler;
            researchLab.OnUnRegisterListenersHandler -= onRemoveListenersHandler;
        }
	}
}
