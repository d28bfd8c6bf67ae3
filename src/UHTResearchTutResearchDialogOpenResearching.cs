/// <summary>
/// The mirror of the no-researching check: fires when the research lab dialog's object is active
/// and the unit currently being researched is the tracked one. Null or inactive dialog content
/// gives false.
/// </summary>
public class UHTResearchTutResearchDialogOpenResearching : UserHelperTransition
{
	public UHTResearchTutResearchDialogOpenResearching(UserHelperStateMachine stateMachine) : base(stateMachine)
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
				activeSelf &= (Singleton<DataPersistent>.Instance.getMainPlayer().getResearchInfo().getResearchingTID() == SingletonMono<UserHelperManager>.Instance._tidToCheck);
			}
			return activeSelf;
		}
		return false;
	}
}
