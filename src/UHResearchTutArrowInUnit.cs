/*
 * Points the screen-space research arrow at the tracked unit's button in the research dialog's
 * unit list. Like the other dialog arrows, it drops the arrow while the dialog has running actions
 * and restarts it once the dialog is still and not hiding. While the arrow is shown, vertical
 * scrolling of the unit list is turned off, and finish turns it back on.
 */
using Cocos2D;
using UnityEngine;
using UnityEngine.UI;

public class UHResearchTutArrowInUnit : UserHelperState
{
	private GUIArrow _arrow;

	private ScrollRect _scroll;

	private float _offset = 20f;

	private float _movement = 25f;

	private float _time = 0.4f;

	private GUIElement _researchLabDialog;

	private Transform _unitButton;

	public UHResearchTutArrowInUnit(UserHelperStateMachine stateMachine) : base(stateMachine)
	{
	}

	public override void init()
	{
		this._researchLabDialog = SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.ResearchLabDialog).getDialog();
		this._arrow = SingletonMono<BothGUIManager>.Instance.getOtherGUIByName(BothGUIManager.GUIElements.GUIArrowScreenResearch).GetComponent<GUIArrow>();
		// The button is looked up once at init by this fixed path, so the arrow shows only if the
		// button is active at that moment.
		string name = "List/ArcherResearchButton";
		GameObject gameObject = GameObject.Find(name);
		if (gameObject != null)
		{
			this._unitButton = gameObject.transform;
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
		else if (Singleton<CCActionManager>.Instance.NumberOfRunningActionsInTarget(this._researchLabDialog.transform) <= 0 && !this._researchLabDialog.isHiding())
		{
			if (this._unitButton != null)
			{
				// The offset grows with the button's rendered height. A button 100 high at scale 1
				// gives an arrow 60 units above the button's position.
				this._offset = this._unitButton.GetComponent<RectTransform>().sizeDelta.y * this._unitButton.lossyScale.y * 0.6f;
				this._arrow.setInitialPosition(this._unitButton.position + this._offset * Vector3.up);
				this._arrow.setMovement(Vector3.up * this._movement);
				this._arrow.setTime(this._time);
				this._arrow.startAnimation();
			}
			string name = "ResearchLabDialog/Bot/Units/Scroll";
			GameObject gameObject = GameObject.Find(name);
			if (gameObject != null)
			{
				this._scroll = gameObject.GetComponent<ScrollRect>();
				// The list is found again each time the arrow restarts. Locking its scrolling
				// keeps the button under the arrow.
				this._scroll.vertical = false;
			}
		}
	}

	public override void finish()
	{
		this._arrow.finishAnimation();
		if (this._scroll != null)
		{
			this._scroll.vertical = true;
		}
	}
}
