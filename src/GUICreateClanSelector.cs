/*
 * Carousel for picking one of _totalElements options with left and right arrows. Each click moves
 * the child list under Mask/Objects one step with a CCMoveBy animation. A timer then calls
 * finishMove, which snaps the list back and moves one child to the other end, so the container
 * keeps its place while the contents shift. Subclasses set _totalElements and recolour the child
 * that wraps around in newIndex, and OnNewIndex then reports the new index.
 */
using UnityEngine;
using Cocos2D;

public class GUICreateClanSelector : MonoBehaviour 
{
	public delegate void NewIndex(int newIndex, int totalIndex);
	public NewIndex OnNewIndex;

	protected RectTransform _listObjects;
	private bool _moving;
	private bool _toLeft;
	public float _distanceX = 140;
	public float _animDuration = 0.2f;
	
	/// <summary>
	/// 1-based index ranging over 1.._totalElements. A subclass must set _totalElements to a
	/// positive count before the arrows are used.
	/// </summary>
	protected int _currentIndex = 1;
	private int _invokeId;
	private Vector3 _startPosition;

	protected int _totalElements;

	public virtual void initElements(int initialIndex = 1, bool disableButtons = false)
	{
		_listObjects = transform.Find("Mask/Objects").GetComponent<RectTransform>();
		_currentIndex = initialIndex;

		disableArrows(disableButtons);
	}

	public virtual void newIndex(bool left)
	{
		if (OnNewIndex != null)
			OnNewIndex(_currentIndex, _totalElements);
	}

	public void clickInRightButton()
	{
		// Clicks during an animation are ignored until finishMove clears _moving.
		if (_moving)
		{
			return;
		}
		
		_startPosition = _listObjects.position;
		Singleton<CCActionManager>.Instance.AddAction(new CCMoveBy(_animDuration, Vector2.right * _distanceX * transform.lossyScale.x), _listObjects, false);
		_moving = true;
		_toLeft = false;
		
		// The timer's id is kept so hide can cancel it.
		TimePlanner timePlanner = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _animDuration,
		                                                                                                   new InvokeTimeFinish(finishMove), _animDuration, 1);
		_invokeId = timePlanner.id;
		_currentIndex -= 2;
		// Steps back one with wrap: with 5 options, index 1 becomes -1 and then 1 + 4 % 5 = 5,
		// while index 3 becomes 2.
		_currentIndex = 1 + (_totalElements + _currentIndex)%_totalElements;

		newIndex(true);
	}
	
	public void clickInLeftButton()
	{
		if (_moving)
		{
			return;
		}
		
		_startPosition = _listObjects.position;
		Singleton<CCActionManager>.Instance.AddAction(new CCMoveBy(_animDuration, Vector2.right * -_distanceX * transform.lossyScale.x), _listObjects, false);
		_moving = true;
		_toLeft = true;
		
		TimePlanner timePlanner = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _animDuration,
		                                                                                                   new InvokeTimeFinish(finishMove), _animDuration, 1);
		_invokeId = timePlanner.id;
		// Steps forward one with wrap: with 5 options, index 5 gives 1 + 0 = 1.
		_currentIndex = 1 + _currentIndex % _totalElements;

		newIndex(false);
	}
	
	/// <summary>
	/// Undoes the move offset and rotates the children: after a left move the first child goes
	/// last, and after a right move the last child goes first.
	/// </summary>
	private void finishMove()
	{
		_moving = false;

		if(_toLeft)
		{
			_listObjects.position = _listObjects.position + Vector3.right * _distanceX * transform.lossyScale.x;
			_listObjects.GetChild(0).SetAsLastSibling();
		}
		else
		{
			_listObjects.position = _listObjects.position + Vector3.right * -_distanceX * transform.lossyScale.x;
			_listObjects.GetChild(_listObjects.childCount - 1).SetAsFirstSibling();
		}
	}

	// disableButtons disables all buttons in the children.
	private void disableArrows(bool disableButtons)
	{
		for(int j = 0; j < this.GetComponentsInChildren<UIButton>().Length; j++)
			this.GetComponentsInChildren<UIButton>()[j].interactable = !disableButtons;
	}
	
	/// <summary>
	/// Cancels the timer and the animation. If a move is in progress, it places the list at the
	/// move's end point, so finishMove leaves the same state as a completed move.
	/// </summary>
	public void hide()
	{
		SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeId);
		Singleton<CCActionManager>.Instance.RemoveAllActionsFromTarget(_listObjects);
		if (_moving)
		{
			_listObjects.position = _startPosition + Vector3.right * (_toLeft ? -_distanceX : _distanceX) * transform.lossyScale.x;
			finishMove();
		}
	}
}
