using UnityEngine;
using UnityEngine.UI;
using Cocos2D;

public class TutorialGUIArrowScreen : TutorialGUI
{
	public Vector2 _movementPosition; // cuanto se mueve en la direccion a la que apunta
	private Vector2 _originalMovement;

	private Transform _objetive;
	private Vector3 _offset;
	private bool _following;
	private Vector3 _lastPos;
	private Vector3 _originalPos;
	private Vector3 _moveTo;
	private int _hideInvokeId; // the delayed hide that a show cancels

	/// <summary>
	/// Inits the GUI.
	/// </summary>
	public override void init()
	{
		_originalMovement = _movementPosition;
		base.init ();
	}

	/// <summary>
	/// Shows the GUI.
	/// </summary>
	/// <param name="show">If set to <c>true</c> show.</param>
	public override bool show(bool show, float delay, bool force = false)
	{
		if(show)
		{
			SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(_hideInvokeId);
			if(base.show (show, delay, force))
			{
				startAnimation();
				return true;
			}
		}
		else
		{
			delay = delay + _animationDuration;
			base.show(show, delay, force);
			if(!force)
			{
				_hideInvokeId = _invokeId;
				// no respetar delay nulo o pequeño con show a falso y el intro de animación en curso
				// hay que esperar a que acabe siempre la animación de salida
				TimePlanner planner = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), delay - _animationDuration, delegate {
					finishAnimation();
				}, delay - _animationDuration, 1f);
				_invokeId = planner.id;
			}
			else
			{
				Singleton<CCActionManager>.Instance.RemoveAllActionsFromTarget(transform);
				SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeId);
				_following = false;
				_movementPosition = _originalMovement;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Starts the intro animation.
	/// </summary>
	public new void startAnimation()
	{
		SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeId);

		Singleton<CCActionManager>.Instance.AddAction (new CCMoveTo (_animationDuration, _moveTo), transform);

		// crear invoke para el del retorno (para ida y vuelta y play interminable)
		TimePlanner planner = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _animationDuration, delegate {
			revertAnimation();
		}, _animationDuration, 1f);

		_invokeId = planner.id;
	}

	/// <summary>
	/// Revert the intro animation.
	/// </summary>
	public void revertAnimation()
	{
		SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeId);

		Singleton<CCActionManager>.Instance.AddAction (new CCMoveTo (_animationDuration, _originalPos), transform);

		// crear invoke para el play (para ida y vuelta y play interminable)
		TimePlanner planner = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _animationDuration, delegate {
			startAnimation();
		}, _animationDuration, 1f);
		_invokeId = planner.id;
	}

	/// <summary>
	/// Ends the intro animation.
	/// </summary>
	public override void finishAnimation()
	{
		Singleton<CCActionManager>.Instance.RemoveAllActionsFromTarget(transform);
		
		SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeId);
		
		_following = false;
		
		_movementPosition = _originalMovement;
	}

	/// <summary>
	/// Sets the position and movement automatically.
	/// </summary>
	/// <param name="position">Position.</param>
	public override void setPosition(Vector3 position)
	{
		Singleton<CCActionManager>.Instance.RemoveAllActionsFromTarget(transform);
		base.setPosition (position);
		_originalPos = position;
		setMovement(_movementPosition);
	}

	/// <summary>
	/// Sets the movement. Must set position first.
	/// </summary>
	/// <param name="newMovement">New movement.</param>
	public void setMovement(Vector2 newMovement)
	{
		if(newMovement.x == 0 && newMovement.y == 0)
		{
			newMovement = _originalMovement;
		}
		
		_movementPosition = newMovement;
		_moveTo = _originalPos + (Vector3)newMovement;
	}

	/// <summary>
	/// Sets the rotation.
	/// </summary>
	/// <param name="rotation">Rotation.</param>
	public void setRotation(Vector3 rotation)
	{
		transform.eulerAngles = rotation;
	}

	/// <summary>
	/// Stops the follow.
	/// </summary>
	public void stopFollow()
	{
		_following = false;
		this.CancelInvoke ("checkIfMoveObjetive");
	}

	/// <summary>
	/// Followobjetive.
	/// </summary>
	/// <param name="objetiveName">Objetive name.</param>
	/// <param name="offset">Offset.</param>
	public void followObjetive(string objetiveName, Vector3 offset)
	{
		GameObject objetive = GameObject.Find (objetiveName);
		
		if(objetive == null)
			return;
		
		followObjetive (objetive.transform, offset);
	}
	
	/// <summary>
	/// Followobjetive.
	/// </summary>
	/// <param name="objetive">Objetive.</param>
	/// <param name="offset">Offset.</param>
	public void followObjetive(Transform objetive, Vector3 offset)
	{
		_objetive = objetive;

		RectTransform rectTrans = _objetive.GetComponent<RectTransform> ();
		Vector2 size = Vector2.zero;
		if(rectTrans != null)
		{
			size = new Vector2 (rectTrans.sizeDelta.x, rectTrans.sizeDelta.y);
		}
		else
		{
			size = _objetive.GetComponentInChildren<SpriteRenderer>().bounds.size;
		}

		_offset = new Vector3 (size.x * offset.x * _objetive.lossyScale.x, size.y * offset.y * _objetive.lossyScale.y, 0);
		_following = true;

		Vector3 position = Vector3.zero;
		BattleMapGameEntity battleEntity = _objetive.GetComponent<BattleMapGameEntity>();
		if(battleEntity != null)
		{
			position = battleEntity.getBlockingCenter();
		}
		else
		{
			position = _objetive.position;
		}
		
		setPosition (position + _offset);
		_lastPos = objetive.position;
		
		InvokeRepeating ("checkIfMoveObjetive", 0.001f, 0.001f);
	}
	
	/// <summary>
	/// Checks if move objetive.
	/// </summary>
	public void checkIfMoveObjetive ()
	{
		if(!_following)
		{
			stopFollow();
			return;
		}

		if(_objetive == null)
		{
			return;
		}

		if(_objetive.position.x != _lastPos.x || _objetive.position.y != _lastPos.y)
		{
			Vector3 position = Vector3.zero;
			Building buildingObjetive = _objetive.GetComponent<Building>();
			if(buildingObjetive != null)
			{
				position = buildingObjetive.getBlockingCenter();
			}
			else
			{
				position = _objetive.position;
			}
			
			setPosition (position + _offset);
			_lastPos = _objetive.position;

			Singleton<CCActionManager>.Instance.RemoveAllActionsFromTarget(transform);
			SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeId);
			_following = true;

			startAnimation();
		}
	}

	/// <summary>
	/// On disable.
	/// </summary>
	void OnDisable()
	{
		// resetear rotacion
		setRotation (Vector3.zero);
	}

	/// <summary>
	/// Gets the movement.
	/// </summary>
	/// <returns>The movement.</returns>
	public Vector2 getMovement()
	{
		return _movementPosition;
	}

	void OnDestroy()
	{
		if(Singleton<CCActionManager>.Instance != null)
		{
			Singleton<CCActionManager>.Instance.RemoveAllActionsFromTarget(transform);
		}
		if(!GameApplication.reLoading && !GameApplication.quitting && SingletonMono<GlobalTimePlanner>.Instance != null)
		{
			SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeId);
		}
		CancelInvoke ("checkIfMoveObjetive");
	}
}
