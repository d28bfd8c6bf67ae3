/*
 * Base of the HUD pieces drawn over a battle map entity (labels, bars, signals, counters, arrows). A piece
 * either sits in the entity's own tree, where init finds the entity among its parents, or is one of the
 * shared pieces the GUIManager keeps, which setBuildingAndRegisterListeners binds to the selected entity.
 * init registers the subclass listeners once the entity is known. show activates the object and fades
 * its CanvasGroup in over getTimeShowAndHide; hide fades it out and deactivates the object when the fade
 * ends (through GlobalTimePlanner); forceHide deactivates it at once. While a fade-out runs the piece
 * counts as not visible, and a show in between cancels the pending deactivation.
 */
using UnityEngine;
using Cocos2D;

public class BHUD : MonoBehaviour
{
	protected BattleMapGameEntity _bmEntity;

	/// <summary>
	/// Height added above the entity's footprint by setPositionInMiddleTop.
	/// </summary>
	public float _offsetYPosition;

	/// <summary>
	/// Length of the fade in and fade out.
	/// </summary>
	public float _timeShowAndHide = 0.2f;

	private bool _initialized;
	private bool _hiding;
	private int _hideId;

	public BHUD()
	{
	}

	//---------------------------------------------------------------
	// INIT

	/// <summary>
	/// Takes the entity from the parents when none was given, then registers the listeners.
	/// </summary>
	public virtual void init()
	{
		if(_bmEntity == null)
		{
			_bmEntity = GetComponentInParent<BattleMapGameEntity>();
		}

		_initialized = true;

		if(_bmEntity != null)
		{
			registerAllListeners();
		}
	}

	/// <summary>
	/// Pieces that live inside an entity's tree start by themselves once the entity exists; pieces created
	/// and started by code (ArmyCamp's counter) or shared ones (no entity among the parents) are skipped.
	/// </summary>
	protected virtual void Start()
	{
		if(_initialized || _bmEntity != null)
		{
			return;
		}

		if(GetComponentInParent<BattleMapGameEntity>() != null)
		{
			init();
		}
	}

	/// <summary>
	/// Binds the piece to another entity: the listeners of the old one are removed first, then init runs
	/// for the new one.
	/// </summary>
	public void setBuildingAndRegisterListeners(BattleMapGameEntity battleMapEntity)
	{
		if(_bmEntity != null)
		{
			unRegisterAllListeners();
		}

		_bmEntity = battleMapEntity;

		if(_bmEntity != null)
		{
			init();
		}
	}

	protected virtual void registerAllListeners()
	{
	}

	public virtual void unRegisterAllListeners()
	{
	}

	public BattleMapGameEntity getBattleMapGameEntity()
	{
		return _bmEntity;
	}

	//---------------------------------------------------------------
	// POSITION

	/// <summary>
	/// Centred above the entity: the blocking centre raised by half the footprint height (in world units)
	/// plus _offsetYPosition.
	/// </summary>
	public virtual void setPositionInMiddleTop()
	{
		if(_bmEntity == null)
		{
			return;
		}

		Point size = _bmEntity.getCommonModel().getTotalSize();
		float height = size.y * 0.5f * Constants.TILE_SIZE_Y * 0.5f + _offsetYPosition;
		Vector3 center = _bmEntity.getBlockingCenter();
		CSTransform.setPosition(transform, center.x, center.y + height);
	}

	//---------------------------------------------------------------
	// SHOW / HIDE

	public virtual void show()
	{
		bool wasHidden = !gameObject.activeSelf || _hiding;

		cancelHide();

		if(!gameObject.activeSelf)
		{
			gameObject.SetActive(true);
		}

		CanvasGroup group = GetComponent<CanvasGroup>();
		if(group != null && wasHidden)
		{
			Singleton<CCActionManager>.Instance.RemoveAllActionsFromTarget(group);
			float from = group.alpha >= 1f ? 0f : group.alpha;
			if(getTimeShowAndHide() > 0f)
			{
				Singleton<CCActionManager>.Instance.AddAction(new CCActionFadeInCanvasGroup(getTimeShowAndHide(), from, 1f), group, false);
			}
			else
			{
				group.alpha = 1f;
			}
		}
	}

	public virtual void hide()
	{
		if(!gameObject.activeSelf || _hiding)
		{
			return;
		}

		CanvasGroup group = GetComponent<CanvasGroup>();
		float time = getTimeShowAndHide();

		if(group == null || time <= 0f || !gameObject.activeInHierarchy || SingletonMono<GlobalTimePlanner>.Instance == null)
		{
			forceHide();
			return;
		}

		_hiding = true;
		Singleton<CCActionManager>.Instance.RemoveAllActionsFromTarget(group);
		Singleton<CCActionManager>.Instance.AddAction(new CCActionFadeOutCanvasGroup(time, group.alpha, 0f), group, false);
		_hideId = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), time,
			new InvokeTimeFinish(new Battle(finishHide)), time, 1f).id;
	}

	/// <summary>
	/// Hides at once, without the fade.
	/// </summary>
	public virtual void forceHide()
	{
		cancelHide();

		CanvasGroup group = GetComponent<CanvasGroup>();
		if(group != null)
		{
			Singleton<CCActionManager>.Instance.RemoveAllActionsFromTarget(group);
			group.alpha = 0f;
		}

		if(gameObject.activeSelf)
		{
			gameObject.SetActive(false);
		}
	}

	public virtual bool isVisible()
	{
		return gameObject.activeSelf && !_hiding;
	}

	public float getTimeShowAndHide()
	{
		return _timeShowAndHide;
	}

	private void finishHide()
	{
		if(!_hiding)
		{
			return;
		}

		_hiding = false;
		_hideId = 0;

		if(this != null && gameObject.activeSelf)
		{
			gameObject.SetActive(false);
		}
	}

	private void cancelHide()
	{
		if(_hideId != 0 && SingletonMono<GlobalTimePlanner>.Instance != null)
		{
			SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(_hideId);
		}

		_hideId = 0;
		_hiding = false;
	}

	//---------------------------------------------------------------
	// ENGINE CALLBACKS

	protected virtual void OnEnable()
	{
	}

	protected virtual void OnDestroy()
	{
		if(GameApplication.reLoading || GameApplication.quitting)
		{
			return;
		}

		cancelHide();

		if(Singleton<CCActionManager>.Instance != null)
		{
			CanvasGroup group = GetComponent<CanvasGroup>();
			if(group != null)
			{
				Singleton<CCActionManager>.Instance.RemoveAllActionsFromTarget(group);
			}
		}
	}
}
