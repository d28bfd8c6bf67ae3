/*
 * Makes an arrow bob back and forth on screen with Cocos2D actions: startAnimation records the
 * current position, then moves by an offset and back forever, and finishAnimation stops the loop,
 * hides the arrow and clears its rotation.
 */
using UnityEngine;
using Cocos2D;

public class GUIArrow : MonoBehaviour {
	
	public float _animationDuration;
	public Vector3 _movementPosition;
	
	private Vector3 _initialPos;
	private bool _isAnimating;
	private Transform _transform;

	void Start (){
		init();
	}

	public virtual void init(){
		// Hides the arrow in Start unless startAnimation ran before it.
		if(!_isAnimating){
			show(false);
		}
		_transform = transform;
	}

	public void  show(bool show){
		if(show){
			startAnimation();
		}else{
			finishAnimation();
		}
	}
	
	public void startAnimation ( ){
        this.gameObject.SetActive(true);
        // Recorded on each start, so the arrow returns to wherever it was when shown, and the
        // absolute moveBack keeps the loop from drifting.
        _initialPos = this.transform.position;
        CCMoveBy move = new CCMoveBy(_animationDuration, _movementPosition);
        CCMoveTo moveBack = new CCMoveTo(_animationDuration, _initialPos);
        CCSequence seq = new CCSequence(move, moveBack);
        CCRepeatForever rep = new CCRepeatForever(seq);
        Singleton<CCActionManager>.Instance.AddAction(rep, this.transform, false);
        _isAnimating = true;
	}
	
	public void finishAnimation (){
        Singleton<CCActionManager>.Instance.RemoveAllActionsFromTarget(_transform);
        this.gameObject.SetActive(false);
        _isAnimating = false;
        // Rotation is reset, so setInitialRotation must be called again before each show.
        transform.rotation = Quaternion.identity;
	}	
	
	public void  setInitialRotation(Vector3 rotation){
		transform.rotation = Quaternion.Euler(rotation);
	}

	public void  setInitialPosition(Vector3 position){
		transform.position = position;
	}

	public void  setMovement(Vector3 movement){
		_movementPosition = movement;
	}
	
	public void  setTime(float time){
		_animationDuration = time;
	}
	
	public bool  isAnimated ( ){
		return _isAnimating;
	}
}
