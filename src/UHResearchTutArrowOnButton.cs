/*
 * Puts the world-space research arrow 1.1 units above the research lab's ResearchButton. The
 * button may not exist when the state starts, so init is retried each tick until it is found. The
 * arrow is hidden whenever the button is inactive or disabled, and restarted once the button has
 * no running actions.
 */
using Cocos2D;
using UnityEngine;

public class UHResearchTutArrowOnButton : UserHelperState
{
	private GUIArrow _arrow;

	private float _offset = 1.1f;

	private float _movement = 0.25f;

	private float _time = 0.4f;

	private GUIBuildingButton _researchButton;

	private bool _initialized;

	public UHResearchTutArrowOnButton(UserHelperStateMachine stateMachine) : base(stateMachine)
	{
	}

	public override void init()
	{
		this._arrow = SingletonMono<BothGUIManager>.Instance.getOtherGUIByName(BothGUIManager.GUIElements.GUIArrowWorldResearch).GetComponent<GUIArrow>();
		GameObject gameObject = GameObject.Find("ResearchButton");
		if (gameObject != null)
		{
			this._researchButton = gameObject.GetComponent<GUIBuildingButton>();
			if (this._researchButton != null)
			{
				this._initialized = true;
			}
		}
	}

	public override void update(float time)
	{
		base.update(time);
		if (!this._initialized)
		{
			this.init();
		}
		// Handles the button being destroyed after init, since Unity's null test treats a
		// destroyed component as null.
		if (this._researchButton == null)
		{
			GameObject gameObject = GameObject.Find("ResearchButton");
			if (gameObject == null)
			{
				return;
			}
			this._researchButton = gameObject.GetComponent<GUIBuildingButton>();
			if (this._researchButton == null)
			{
				return;
			}
		}
		if (!this._researchButton.isActiveAndEnabled)
		{
			if (this._arrow.isAnimated())
			{
				this._arrow.finishAnimation();
			}
		}
		else if (!this._arrow.isAnimated() && Singleton<CCActionManager>.Instance.NumberOfRunningActionsInTarget(this._researchButton.transform) <= 0 && this._researchButton.gameObject.activeSelf)
		{
			// Waiting for the button's own actions to end means the arrow is placed from a settled
			// button position.
			this._arrow.setInitialPosition(this._researchButton.transform.position + this._offset * Vector3.up);
			this._arrow.setMovement(Vector3.up * this._movement);
			this._arrow.setTime(this._time);
			this._arrow.startAnimation();
		}
	}

	public override void finish()
	{
		this._arrow.finishAnimation();
	}
}
