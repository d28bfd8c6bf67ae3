/*
 * Fires when the dialog registered as AttackStationDialog is not visible. The guide uses it to
 * leave the finish-now and arrowless states for the button arrow. The dialog element is fetched
 * once and cached.
 */
using UnityEngine;

public class UHTResearchTutResearchDialogClose : UserHelperTransition
{
	private GUIElement _spellHouseDialog;

	public UHTResearchTutResearchDialogClose(UserHelperStateMachine stateMachine) : base(stateMachine)
	{
	}

	public override bool checkChangeState()
	{
		if (this._spellHouseDialog == null)
		{
			this._spellHouseDialog = SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.AttackStationDialog).getDialog();
		}
		bool result = !this._spellHouseDialog.isVisible();
		return result;
	}
}
