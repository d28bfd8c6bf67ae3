using UnityEngine;
using UnityEngine.UI;
using Cocos2D;

public class TutorialGUI : MonoBehaviour
{
	public float _animationDuration;
	protected bool _showDelayed; // almacen temporal del estado final de visibilidad
	protected bool _hiding;
	protected int _invokeId;

	/// <summary>
	/// Inits the GUI.
	/// </summary>
	public virtual void init()
	{
		show (false, 0, true);
	}

	/// <summary>
	/// Shows the GUI.
	/// </summary>
	/// <param name="show">If set to <c>true</c> show.</param>
	public virtual bool show(bool show, float delay = 0, bool force = false)
	{
		try
		{
			if(gameObject == null)
			{
				return false;
			}

			if(!force && delay != 0)
			{
				_showDelayed = show;
				TimePlanner planner = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), delay, delegate {
					showDelayed();
				}, delay, 1f);
				_invokeId = planner.id;
				_hiding = !show;
				return false;
			}

			SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeId);
			gameObject.SetActive(show);
			_hiding = false;
		}
		catch
		{
			Debug.LogError("FIXME!");
		}
		return true;
	}

	/// <summary>
	/// Sets the text.
	/// </summary>
	/// <param name="text">Text.</param>
	public virtual void setText(string text)
	{
	}

	/// <summary>
	/// Starts the intro animation.
	/// </summary>
	public virtual void startAnimation()
	{
	}

	/// <summary>
	/// Ends the intro animation.
	/// </summary>
	public virtual void finishAnimation()
	{
	}

	/// <summary>
	/// Sets the position.
	/// </summary>
	/// <param name="position">Position.</param>
	public virtual void setPosition(Vector3 position)
	{
		transform.position = position;
	}

	/// <summary>
	/// Flip this instance.
	/// </summary>
	public virtual void flip(bool original = false)
	{
		if(original)
		{
			transform.localScale = Vector3.one;
		}
		else
		{
			transform.localScale = new Vector3(transform.localScale.x * -1, transform.localScale.y, transform.localScale.z);
		}
	}

	/// <summary>
	/// Sees if its visible or not
	/// </summary>
	/// <returns><c>true</c>, if visible was ised, <c>false</c> otherwise.</returns>
	public bool isVisible()
	{
		return gameObject.activeSelf;
	}

	public bool isHiding()
	{
		return _hiding;
	}

	/// <summary>
	/// Shows the delayed.
	/// </summary>
	public virtual void showDelayed()
	{
		this.show (_showDelayed, 0, true);
	}

	/// <summary>
	/// Gets the animation time.
	/// </summary>
	/// <returns>The animation time.</returns>
	public float getAnimationTime()
	{
		return _animationDuration;
	}

	/// <summary>
	/// Sets the animation time.
	/// </summary>
	/// <param name="animationTime">Animation time.</param>
	public void setAnimationTime(float animationTime)
	{
		_animationDuration = animationTime;
	}

	void OnDisable()
	{
		if(_invokeId != 0 && SingletonMono<GlobalTimePlanner>.Instance != null)
		{
			SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeId);
		}
	}

	void OnDestroy()
	{
		if(GameApplication.reLoading || GameApplication.quitting)
		{
			return;
		}

		if(_invokeId != 0 && SingletonMono<GlobalTimePlanner>.Instance != null)
		{
			SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeId);
		}

	}
}
