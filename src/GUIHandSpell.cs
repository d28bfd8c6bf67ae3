/*
 * Loops a hand image that fades in at _firstPos, slides to _lastPos plus an offset, fades out and
 * starts again. Each stage schedules the next through GlobalTimePlanner: startAnimation waits
 * _delayStarFade before fadeIn, fadeIn then moving, moving repeats every _steps, and fadeOut waits
 * the fade plus _delayRepetat before fadeIn. _invokeId always holds the latest scheduled entry, so
 * finishAnimation can cancel the loop.
 */
using UnityEngine;
using Cocos2D;
using UnityEngine.UI;

public class GUIHandSpell : MonoBehaviour {

	public float _delayStarFade;
	public float _timeFadding;
	public float _timeMoving;
	public float _delayRepetat;
	public Image _hand;
	public Vector3 _firstPos;
	public Vector3 _lastPos;
	public Vector3 _offsetLastPos;
	public float 	_steps;

	private Vector3 _aux;
	private float _timeAux;
	private float _timeMovement;
	private int _invokeId;
	private bool _isAnimating;
	private bool _spriteSet;
	
	public void  Start (){
		init();	
	}

	public void  init (){
		// Converts the offset to match this object's world x scale.
		_offsetLastPos*=transform.lossyScale.x;
	}

	/// <summary>
	/// _spriteSet pairs each Resources load with one unload in finishAnimation.
	/// </summary>
	public void setSprite(bool set) {
		if (set){
			_hand.sprite = Resources.Load<Sprite>("tutorial/drag_spell_pink_hand");
			_spriteSet = true;
		}
		else{
			Resources.UnloadAsset(_hand.sprite);
			_spriteSet = false;
		}
	}
	
	public void startAnimation(){
		if (!_spriteSet) {
			setSprite(true);
		}

		_isAnimating = true;
		
		gameObject.SetActive(true);
		_hand.gameObject.SetActive(true);
		transform.position = _firstPos;
		
		//First of all, hide the image
		Color color = _hand.color;
		// Fully transparent white, so the first fade starts invisible.
		color =  new Color(1,1,1,0);
		_hand.color = color;

		_invokeId = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow (AdminID.getNextValidID(),
			_delayStarFade,
			new InvokeTimeFinish (new Battle (fadeIn)),
			_delayStarFade,
			1
		).id;
	}

	public void fadeIn (){
		transform.position = _firstPos;

		//First of all, hide the image
		Color color = _hand.color;
		color =  new Color(1,1,1,0);
		_hand.color = color;

		_hand.gameObject.SetActive(true);
		// The fade-in is a Cocos2D action on the hand, and moving is scheduled after the same
		// duration, so the slide starts once the hand is visible.
		Singleton<CCActionManager>.Instance.AddAction(new CCFadeIn(_timeFadding), _hand, false);

		//Save the actual position and also, reset the time of the moving
		_aux = _firstPos;
		_timeAux = 0;

		_invokeId = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow (AdminID.getNextValidID(), 
			_timeFadding,
			new InvokeTimeFinish (new Battle (moving)),
			_timeFadding,
			1
		).id;
	}

	public void moving(){
		_timeAux += _steps;
		// Progress is accumulated _steps over _timeMoving; example: _steps 0.25 and _timeMoving 1
		// give 0.25, 0.5, 0.75, 1, so the fourth tick triggers fadeOut.
		_timeMovement = _timeAux/_timeMoving;

		_aux = Vector3.Lerp(_firstPos,_lastPos+_offsetLastPos,_timeMovement);
		
		transform.position = _aux;
		
		//Check if it has already arrived
		if (_timeMovement >= 0.98f) {
			fadeOut();
		}else{
			_invokeId = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow (AdminID.getNextValidID(), 
				_steps,
				new InvokeTimeFinish (new Battle (moving)),
				_steps,
				1
			).id;	
		}
	}

	public void fadeOut(){
		// Snaps to the exact end point, since the last step may stop short of it, for example at
		// 0.98.
		transform.position = _lastPos+_offsetLastPos;
		CancelInvoke("moving");
		Singleton<CCActionManager>.Instance.AddAction(new CCFadeOut(_timeFadding), _hand, false);

		_invokeId = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow (AdminID.getNextValidID(), 
			_timeFadding + _delayRepetat,
			new InvokeTimeFinish (new Battle (fadeIn)),
			_timeFadding + _delayRepetat,
			1
		).id;
	}

	public void finishAnimation(){
		SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeId);
		gameObject.SetActive(false);
		_hand.gameObject.SetActive(false);
		_isAnimating = false;
		if (_spriteSet) {
			setSprite(false);
		}
	}

	public void  setFirstPos(Vector3 pos){
		_firstPos = pos;
	}

	public void  setLastPos(Vector3 pos){
		_lastPos = pos;
	}
	public bool isAnimating(){
		return _isAnimating;
	}
}
