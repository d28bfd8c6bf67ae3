/*
 * Keeps a building, trap or environment name label centred above the entity. It raises the label
 * by _movingOffsetY while the building is being created, upgraded, removed or repaired, or while a
 * research lab researches. Going up happens at once through moveUp. Going down is delayed through
 * a GlobalTimePlanner entry whose id is kept in _invokeIdName, so a new moveUp or moveDown cancels
 * the pending one. _position holds the resting spot that both directions use, and _setted records
 * whether the label is raised.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BHUDName : BHUD
{
	public float _movingOffsetY = 0.2f;
	public Color _defaultColor;
		
	private Vector3 _position;
	private bool _setted;
	private int _invokeIdName;

	private TextMeshProUGUI _text;

	//INIT
	public override void init()
	{
		base.init();
		_text = GetComponent<TextMeshProUGUI>();
		_text.color = new Color(1f, 1f, 0.78f);

		// Entities of other types keep a null name, which is passed as is to the text lookup.
		string name = null;
		if(_bmEntity is Building)
		{
			Building building = (Building)_bmEntity;
			name = building.buildingModel.BuildingNameTID;
		}
		else if(_bmEntity is Trap)
		{
			Trap trap = (Trap)_bmEntity;
			name = trap.trapModel.TrapNameTID;
		}
		else if (_bmEntity is EnvironmentEntity)
		{
			EnvironmentEntity envoEntity = (EnvironmentEntity)_bmEntity;
			name = envoEntity.envModel.EnvironmentNameTID;
		}

		_text.text = TextModel.findByNameAndReplaceLbs(name);

		setPositionInMiddleTop();
		_position = transform.position;

		show();
	}

	public override void setPositionInMiddleTop()
	{
		Point totalSize = _bmEntity.getCommonModel().getTotalSize();
		// For a total size of 4 in y, the first term is 4 * 0.5 * 0.16375 * 0.5 = 0.16375, plus
		// _offsetYPosition; only this y is used further down.
		transform.position = (totalSize.y * 0.5f * Vector3.up * Constants.TILE_SIZE_Y * 0.5f) + (Vector3.up * _offsetYPosition);
		float xCenter = _bmEntity.getBlockingCenter().x;
		float yCenter = _bmEntity.getBlockingCenter().y;
		// X comes from the blocking centre and y from the centre plus that height; the result is
		// then stored as the resting spot.
		CSTransform.setPosition(transform, xCenter, yCenter + transform.position.y);
		_position = transform.position;
	}
		
	protected override void registerAllListeners()
	{
		IListener building = _bmEntity.getListenersInterface();
		// Start events raise the label at once, and finish events lower it after a delay;
		// moveDownSingle adapts the parameterless finish callbacks to moveDown.
		building.addCanBuildListener(moveBuilding, 1);
		building.addStartUpgradeListener(moveUp);
		building.addStartRemoveListener(moveUp);
		building.addFinishUpgradeListener(moveDown);
		building.addFinishRemoveListener(moveDownSingle);
		building.addStartRepairListener(moveUp);
		building.addFinishRepairListener(moveDownSingle);

		TID tid = _bmEntity.getCommonModel().getTID();
		// Research labs also drive the label through their own register and unregister events,
		// which add or remove the research handlers.
		if(tid == TID.TID_BUILDING_RESEARCH_LAB || tid == TID.TID_BUILDING_SPECIAL_RESEARCH_LAB)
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

		if(_bmEntity != null)
		{
			IListener building = _bmEntity.getListenersInterface();
			building.removeCanBuildListener(moveBuilding);
			building.removeStartUpgradeListener(moveUp);
			building.removeStartRemoveListener(moveUp);
			building.removeFinishUpgradeListener(moveDown);
			building.removeFinishRemoveListener(moveDownSingle);
			building.removeStartRepairListener(moveUp);
			building.removeFinishRepairListener(moveDownSingle);

			TID tid = _bmEntity.getCommonModel().getTID();
			if(tid == TID.TID_BUILDING_RESEARCH_LAB || tid == TID.TID_BUILDING_SPECIAL_RESEARCH_LAB)
			{
				ResearchLab researchLab = _bmEntity as ResearchLab;
				researchLab.OnRegisterListenersHandler -= onRegisterListenersHandler;
				researchLab.OnUnRegisterListenersHandler -= onRemoveListenersHandler;
			}

			// Detaching the research handlers here means none stay attached to the label once the
			// lab's own events are removed.
			onRemoveListenersHandler();
		}
	}

	//LISTENERS
	private void onRegisterListenersHandler()
	{
		if(_bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_RESEARCH_LAB || _bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_SPECIAL_RESEARCH_LAB)
		{
			ResearchLab researchLab = _bmEntity as ResearchLab;
			researchLab.OnResearchStart += onResearchStart;
			researchLab.OnResearchPause += onResearchPause;
			researchLab.OnResearchFinish += onResearchFinish;

			if(researchLab.isResearchingOn())
			{
				// onResearchStart only checks _setted, so the tid and plan passed here are not
				// read.
				onResearchStart(TID.TID_BUILDING_ATTACK_STATION, null);
			}
			else
			{
				// An idle lab starts the delayed move down right away.
				onResearchFinish();
			}
		}
	}
		
	private void onRemoveListenersHandler()
	{
		if(_bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_RESEARCH_LAB || _bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_SPECIAL_RESEARCH_LAB)
		{
			ResearchLab researchLab = _bmEntity as ResearchLab;
			researchLab.OnResearchStart -= onResearchStart;
			researchLab.OnResearchPause -= onResearchPause;
			researchLab.OnResearchFinish -= onResearchFinish;
		}
	}

	private void onProductionStart(TID typeProduction, EvtaDor.Production.Production production)
	{
		if(_setted == false)
		{
			if(_bmEntity.getController().isUpgrading() == false)
			{
				moveUp();
			}
		}
	}
		
	private void onProductionFinishHandler(TID typeProduction, EvtaDor.Production.Production production)
	{
		if(_bmEntity.getController().isUpgrading() == false)
		{
			moveDown(true);
		}
	}

	private void onManaChange(int currentValue, int maxValue)
	{
		checkRequiredMoveAndMove();
	}

	private void onResearchStart(TID tid, TimePlanner plan)
	{
		SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeIdName);
		if(_setted == false)
		{
			moveUp();
		}
	}

	private void onResearchPause(bool paused)
	{
		// Pausing lowers the label only when the lab reports no research; otherwise the label is
		// raised again.
		if((_bmEntity as ResearchLab).isResearchingOn() == false)
		{
			moveDown(true);
		}
		else
		{
			moveUp();
		}
	}

	private void onResearchFinish()
	{
		if((_bmEntity as ResearchLab).isResearchingOn() == false)
		{
			moveDown(true);
		}
	}
		
	private bool moveBuilding(bool selected)
	{
		// Moving resets the label to the new resting spot, then the busy check raises it again if
		// needed.
		setPositionInMiddleTop();
		checkRequiredMoveAndMove();
		return true;
	}

	public void checkRequiredMoveAndMove()
	{
		// A busy building always raises the label; otherwise only research labs are checked, and
		// other idle entities keep their current height.
		if(_bmEntity.getController().isCreating() || _bmEntity.getController().isUpgrading() || _bmEntity.getController().isRemoving() || _bmEntity.getController().isRepairing())
		{
			moveUp();
		}
		else if(_bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_RESEARCH_LAB || _bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_SPECIAL_RESEARCH_LAB)
		{
			if((_bmEntity as ResearchLab).isResearchingOn())
			{
				moveUp();
			}
			else
			{
				moveDown(true);
			}
		}
	}
		
	private void moveUp()
	{
		// Cancelling the pending move down keeps an earlier timer from lowering the label after it
		// has been raised.
		SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeIdName);
		setUp();
	}
		
	private void setUp()
	{
		// In edit mode nothing moves and _setted stays unchanged.
		if(LevelEditorManager.isInEditMode())
		{
			return;
		}

		// Walls never shift, but they are still marked as raised.
		if(_bmEntity.getCommonModel().getTID() != TID.TID_BUILDING_WALL && _bmEntity.getCommonModel().getTID() != TID.TID_BUILDING_STONE_WALL)
		{
			transform.position = _position + (Vector3.up*_movingOffsetY);
		}
		_setted = true;
	}

	private void moveDownSingle()
	{
		moveDown(false);
	}

	private void moveDown(bool ok = true)
	{
		if(_bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_RESEARCH_LAB || _bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_SPECIAL_RESEARCH_LAB)
		{
			// A researching lab stays raised, whatever other finish event arrives.
			if((_bmEntity as ResearchLab).isResearchingOn())
			{
				return;
			}
		}

		SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeIdName);
		// The planner runs setDown after getTimeShowAndHide(); the returned id replaces the old
		// one so the next call can cancel it.
		_invokeIdName = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), getTimeShowAndHide(), new InvokeTimeFinish(new Battle(setDown)), getTimeShowAndHide(), 1f).id;
	}

	private void setDown()
	{
		transform.position = _position;
		_setted = false;
	}
		
	public override void show()
	{
		// Nothing is shown while the building is pre-creating; otherwise the height is settled
		// before the label appears.
		if(_bmEntity.getController().isPreCreating() == false)
		{
			checkRequiredMoveAndMove();
			base.show();
		}
	}
		
	public override void hide()
	{
		base.hide();
	}
		
	protected override void OnDestroy()
	{
		// During reload or quit the entity listeners are left in place; otherwise they are removed
		// here, as in unRegisterAllListeners.
		if(GameApplication.reLoading || GameApplication.quitting)
		{
			return;
		}

		SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeIdName);
		base.OnDestroy();
		IListener building = _bmEntity.getListenersInterface();
		building.removeCanBuildListener(moveBuilding);
		building.removeStartUpgradeListener(moveUp);
		building.removeStartRemoveListener(moveUp);
		building.removeFinishUpgradeListener(moveDown);
		building.removeFinishRemoveListener(moveDownSingle);
		building.removeStartRepairListener(moveUp);
		building.removeFinishRepairListener(moveDownSingle);

		TID tid = _bmEntity.getCommonModel().getTID();
		if(tid == TID.TID_BUILDING_RESEARCH_LAB || tid == TID.TID_BUILDING_SPECIAL_RESEARCH_LAB)
		{
			ResearchLab researchLab = _bmEntity as ResearchLab;
			researchLab.OnRegisterListenersHandler -= onRegisterListenersHandler;
			researchLab.OnUnRegisterListenersHandler -= onRemoveListenersHandler;
		}
		else if(tid == TID.TID_BUILDING_ARMY_CAMP)
		{
			Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().removeListener(EResource.POBLATION, onChangeInPopulation);
		}
	}
		
	public void setText(string text)
	{
		_text.text = text;
	}
		
	public string getText()
	{
		return _text.text;
	}
		
	private void onChangeInPopulation(int current, int max)
	{
		string text = TextModel.findByNameAndReplaceLbs(_bmEntity.getCommonModel().getNameTID());
		// With 20 of 40, the label reads the building name followed by " (20/40)".
		text += " (" + current + "/" + max + ")";
		setText(text);
	}
}
