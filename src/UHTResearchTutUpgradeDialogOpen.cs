/*
 * Fires when the upgrade data dialog's content exists and its object is active. Unity's null test
 * also counts destroyed content as absent.
 */
using UnityEngine;

public class UHTResearchTutUpgradeDialogOpen : UserHelperTransition
{
	public UHTResearchTutUpgradeDialogOpen(UserHelperStateMachine stateMachine) : base(stateMachine)
	{
	}

	public override bool checkChangeState()
	{
		GUIDialogContent guidialogContent = SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.UpgradeDataDialog);
		return !(guidialogContent == null) && guidialogContent.gameObject.activeSelf;
	}
}
