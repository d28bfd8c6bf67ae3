using UnityEngine;
using UnityEngine.UI;
using Cocos2D;

public class TutorialGUIBackground : TutorialGUI
{
	private Vector3 _originalPosition;

	/// <summary>
	/// Shows the GUI.
	/// </summary>
	/// <param name="show">If set to <c>true</c> show.</param>
	public override bool show(bool show, float delay, bool force = false)
	{
		if(show)
		{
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
				// no respetar delay nulo o pequeño con show a falso y el intro de animación en curso
				// hay que esperar a que acabe siempre la animación de salida
				TimePlanner planner = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), delay - _animationDuration, delegate {
					finishAnimation();
				}, delay - _animationDuration, 1f);
				_invokeId = planner.id;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Starts the intro animation.
	/// </summary>
	public override void startAnimation()
	{
		Singleton<CCActionManager>.Instance.AddAction (new CCActionFadeInImage(_animationDuration, 0, 0.5f), GetComponent<Image>());
	}
	
	/// <summary>
	/// Ends the intro animation.
	/// </summary>
	public override void finishAnimation()
	{
		if(!enabled)
		{
			return;
		}
		Singleton<CCActionManager>.Instance.AddAction (new CCActionFadeOutImage(_animationDuration, 0.5f, 0), GetComponent<Image>());
	}
}
