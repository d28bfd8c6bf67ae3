/*
 * Fires when the research lab dialog's object is active and the unit being researched is not the
 * tracked one. It gives false when the dialog content is null or inactive. The researching check
 * runs only once the dialog is known to be active.
 */
using UnityEngine;

public class UHTResearchTutResearchDialogOpenNoResearching : UserHelperTransition
{
	public UHTResearchTutResearchDialogOpenNoResearching(UserHelperStateMachine stateMachine) : base(stateMachine)
	{
	}

	public override bool checkChangeState()
	{
		GUIDialogContent guidialogContent = SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.ResearchLabDialog);
		if (guidialogContent != null)
		{
			bool activeSelf = guidialogContent.gameObject.activeSelf;
			if (activeSelf)
			{
				activeSelf &= (Singleton<DataPersistent>.Instance.getMainPlayer().getResearchInfo().getResearchingTID() != SingletonMono<UserHelperManager>.Instance._tidToCheck);
			}
			return activeSelf;
		}
		return false;
	}
}
