/*
 * Shows the screen-space arrow above the research dialog's finish-now button while the tracked
 * unit is being researched. Each tick it hides the arrow while the dialog has running actions, and
 * restarts it once the dialog is still and not hiding.
 */
using Cocos2D;
using UnityEngine;

public class UHResearchTutArrowInFinishNow : UserHelperState
{
	private GUIArrow _arrow;

	private float _offset = 20f;

	private float _movement = 25f;

	private float _time = 0.4f;

	private GUIElement _researchLabDialog;

	private Transform _tabSpell;

	public UHResearchTutArrowInFinishNow(UserHelperStateMachine stateMachine) : base(stateMachine)
	{
	}

	public override void init()
	{
		this._researchLabDialog = SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.ResearchLabDialog).getDialog();
		this._arrow = SingletonMono<BothGUIManager>.Instance.getOtherGUIByName(BothGUIManager.GUIElements.GUIArrowScreenSpellHouse).GetComponent<GUIArrow>();
		string name = "ResearchLabDialog/Top/Production/FinishNowButton";
		GameObject gameObject = GameObject.Find(name);
		// GameObject.Find only finds active objects. If the button isn't active at init, the arrow
		// never appears during this visit to the state.
		if (gameObject != null)
		{
			this._tabSpell = gameObject.transform;
		}
	}

	public override void update(float time)
	{
		base.update(time);
		if (this._arrow.isAnimated())
		{
			if (Singleton<CCActionManager>.Instance.NumberOfRunningActionsInTarget(this._researchLabDialog.transform) > 0)
			{
				this._arrow.finishAnimation();
			}
		}
		else if (Singleton<CCActionManager>.Instance.NumberOfRunningActionsInTarget(this._researchLabDialog.transform) <= 0 && !this._researchLabDialog.isHiding() && this._tabSpell != null)
		{
			// The arrow is placed 20 units above the button, with a movement of 25 units upward
			// and a time of 0.4.
			this._arrow.setInitialPosition(this._tabSpell.position + this._offset * Vector3.up);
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
