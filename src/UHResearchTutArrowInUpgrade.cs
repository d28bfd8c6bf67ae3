/*
 * Points the screen-space research arrow at the footer button of the upgrade dialog. It drops the
 * arrow while the dialog has running actions. It restarts the arrow only when the dialog is still
 * and not hiding, the button was found at init, and the dialog's current model is the tracked
 * unit, so upgrade dialogs for other units get no arrow.
 */
using Cocos2D;
using UnityEngine;

public class UHResearchTutArrowInUpgrade : UserHelperState
{
	private GUIArrow _arrow;

	private float _offset = 20f;

	private float _movement = 25f;

	private float _time = 0.4f;

	private GUIElement _upgradeDialog;

	private Transform _upgradeButton;

	public UHResearchTutArrowInUpgrade(UserHelperStateMachine stateMachine) : base(stateMachine)
	{
	}

	public override void init()
	{
		this._upgradeDialog = SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.UpgradeDataDialog).getDialog();
		this._arrow = SingletonMono<BothGUIManager>.Instance.getOtherGUIByName(BothGUIManager.GUIElements.GUIArrowScreenResearch).GetComponent<GUIArrow>();
		string name = "UpgradeDataDialog/Footer/Button";
		GameObject gameObject = GameObject.Find(name);
		if (gameObject != null)
		{
			this._upgradeButton = gameObject.transform;
		}
	}

	public override void update(float time)
	{
		base.update(time);
		if (this._arrow.isAnimated())
		{
			if (Singleton<CCActionManager>.Instance.NumberOfRunningActionsInTarget(this._upgradeDialog.transform) > 0)
			{
				this._arrow.finishAnimation();
			}
		}
		else if (Singleton<CCActionManager>.Instance.NumberOfRunningActionsInTarget(this._upgradeDialog.transform) <= 0 && !this._upgradeDialog.isHiding() && this._upgradeButton != null && SingletonMono<GUIManager>.Instance.getCurrentModel() != null && SingletonMono<GUIManager>.Instance.getCurrentModel().getTID() == SingletonMono<UserHelperManager>.Instance._tidToCheck)
		{
			// A factor of 1 places the arrow a full button height up. An 80-high button at scale 1
			// gives 80 units.
			this._offset = this._upgradeButton.GetComponent<RectTransform>().sizeDelta.y * this._upgradeButton.lossyScale.y * 1f;
			this._arrow.setInitialPosition(this._upgradeButton.position + this._offset * Vector3.up);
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
