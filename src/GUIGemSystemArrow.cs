using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Cocos2D;

/// <summary>
/// Class that show the aner at the system trying to indicate tutorial position
/// </summary>
public class GUIGemSystemArrow : MonoBehaviour
{
	public GUIGemSystemArrow _twinArrow;
	public float _arrowDuration;
	public Vector2 _arrowMovement;

	private Vector2 _originalPos;
	
	private bool _init;
	private bool _showPending;
	private GUIGenericDialog _dialog;

	/// <summary>
	/// Initializes this instance.
	/// </summary>
	public void init()
	{
		_originalPos = transform.position;
		_init = true;
		_dialog = SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.Shop).getDialog();
	}
	
	/// <summary>
	/// Show this instance.
	/// </summary>
	public void show()
	{
		if(!_init)
		{
			init();
		}
			
		_showPending = true;
		SingletonMono<GUIManager>.Instance.StartCoroutine(showCo());
	}

	/// <summary>
	/// Shows the co.
	/// </summary>
	/// <returns>
	/// The co.
	/// </returns>
	public IEnumerator showCo()
	{
		while(Singleton<CCActionManager>.Instance.NumberOfRunningActionsInTarget(_dialog.transform) > 0)
		{
			yield return new WaitForEndOfFrame();
		}
		
		if(!_showPending)
		{
			yield break;
		}
		
		// Reset positions
		gameObject.SetActive(true);
		_twinArrow.gameObject.SetActive(true);

		transform.position = _originalPos;
		_twinArrow.transform.position = _originalPos;
		
		startAnim();
	}

	/// <summary>
	/// Hide this instance.
	/// </summary>
	public void hide()
	{
		_showPending = false;
		gameObject.SetActive(false);		
		_twinArrow.gameObject.SetActive(false);
		
		finishAnim();
	}

	/// <summary>
	/// Starts the anim.
	/// </summary>
	private void startAnim()
	{
		bool show = Singleton<CCActionManager>.Instance.NumberOfRunningActionsInTarget(transform) <= 0;
		bool show2 = Singleton<CCActionManager>.Instance.NumberOfRunningActionsInTarget(_twinArrow.transform) <= 0;

		if(show && show2)
		{
			CCFiniteTimeAction move1 = new CCMoveTo(_arrowDuration, _originalPos - _arrowMovement * transform.lossyScale.x);
			CCFiniteTimeAction move2 = new CCMoveTo(_arrowDuration, _originalPos - _arrowMovement * transform.lossyScale.x);
			CCFiniteTimeAction move3 = new CCMoveTo(_arrowDuration, _originalPos);
			CCFiniteTimeAction move4 = new CCMoveTo(_arrowDuration, _originalPos);
			CCSequence sequence1 = new CCSequence(move1, move3);
			CCSequence sequence2 = new CCSequence(move2, move4);
			CCRepeatForever repeat1 = new CCRepeatForever(sequence1);
			CCRepeatForever repeat2 = new CCRepeatForever(sequence2);
			Singleton<CCActionManager>.Instance.AddAction(repeat1, transform, false);
			Singleton<CCActionManager>.Instance.AddAction(repeat2, _twinArrow.transform, false);
		}
	}

	/// <summary>
	/// Finishs the anim.
	/// </summary>
	public void finishAnim()
	{
		Singleton<CCActionManager>.Instance.RemoveAllActionsFromTarget(transform);
		Singleton<CCActionManager>.Instance.RemoveAllActionsFromTarget(_twinArrow.transform);
	}

	/// <summary>
	/// Raises the disable event.
	/// </summary>
	public void OnDisable()
	{
		hide();
	}
}
