using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class TouchDelegate : MonoBehaviour
{
	public TouchController.Priority _priority;
	public bool                 _always = false;
	public List<EScene> _whenBattleField;


	/// <summary>
	/// Return if handledTouch or not (to block other listeners)
	/// </summary>
	public abstract bool onTouchBegan(TouchData[] touch, TouchController.TouchState state, int numberTouches);
	/// <summary>
	/// Return if handledTouch or not (to block other listeners)
	/// </summary>
	public abstract bool onTouchMoved(TouchData[] touch, TouchController.TouchState state, int numberTouches);
	/// <summary>
	/// Return if handledTouch or not (to block other listeners)
	/// </summary>
	public abstract bool onTouchReleased(TouchData[] touch, TouchController.TouchState state, int numberTouches);

	public virtual void init() {
		if (_always || _whenBattleField.Contains(SingletonMono<SceneManager>.Instance.getCurScene().sceneType))
		{
			SingletonMono<TouchController>.Instance.addListener(this);
			gameObject.SetActive(true);
		}
		else
		{
			gameObject.SetActive(false);
		}
	}

	// GETTERS AND SETTERS
	public TouchController.Priority getPriority() { return _priority; }
}
