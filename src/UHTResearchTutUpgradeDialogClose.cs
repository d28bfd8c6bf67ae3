/*
 * Fires when the research lab dialog is not visible. The dialog element is fetched once and
 * cached.
 */
using UnityEngine;

public class UHTResearchTutUpgradeDialogClose : UserHelperTransition
{
	private GUIElement _researchLabDialog;

	public UHTResearchTutUpgradeDialogClose(UserHelperStateMachine stateMachine) : base(stateMachine)
	{
	}

	public override bool checkChangeState()
	{
		if (this._researchLabDialog == null)
		{
			this._researchLabDialog = SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.ResearchLabDialog).getDialog();
		}
		bool result = !this._researchLabDialog.isVisible();
		return result;
	}
}
