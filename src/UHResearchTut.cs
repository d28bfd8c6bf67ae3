/// <summary>
/// Builds the research guide's graph of steps. The arrow first points at the research lab, then at
/// its research button once the lab is selected. It moves to the unit in the research list once the
/// research dialog is open and that unit isn't being researched, then to the upgrade button once
/// the upgrade dialog opens, and finally to the finish-now button once the unit is being
/// researched. Transitions on a dialog becoming invisible lead back to the button step, deselecting
/// the lab leads back to the building step, and opening the upgrade dialog from the finish-now step
/// leads to an arrowless step. Every transition has a next state, so the graph never ends by itself
/// and the manager finishes it. Transitions are tested in the order they were added and the first
/// true one wins.
/// </summary>
public class UHResearchTut : UserHelperStateMachine
{
	public UHResearchTut()
	{
		UserHelperState userHelperState = new UHResearchTutArrowOnBuilding(this);
		UserHelperState nextState = userHelperState;
		this._currentState = userHelperState;
		UserHelperTransition userHelperTransition = new UHTResearchTutResearchBuildingSelected(this);
		nextState.addTransition(userHelperTransition);
		UserHelperState userHelperState2 = new UHResearchTutArrowOnButton(this);
		userHelperTransition.setNextState(userHelperState2);
		userHelperTransition = new UHTResearchTutResearchBuildingNoSelected(this);
		userHelperTransition.setNextState(nextState);
		userHelperState2.addTransition(userHelperTransition);
		userHelperTransition = new UHTResearchTutResearchDialogOpenNoResearching(this);
		userHelperState2.addTransition(userHelperTransition);
		UserHelperState userHelperState3 = new UHResearchTutArrowInUnit(this);
		userHelperTransition.setNextState(userHelperState3);
		userHelperTransition = new UHTResearchTutUpgradeDialogClose(this);
		userHelperState3.addTransition(userHelperTransition);
		userHelperTransition.setNextState(userHelperState2);
		userHelperTransition = new UHTResearchTutUpgradeDialogOpen(this);
		userHelperState3.addTransition(userHelperTransition);
		UserHelperState userHelperState4 = new UHResearchTutArrowInUpgrade(this);
		userHelperTransition.setNextState(userHelperState4);
		userHelperTransition = new UHTResearchTutResearchDialogOpenNoResearching(this);
		userHelperTransition.setNextState(userHelperState3);
		userHelperState4.addTransition(userHelperTransition);
		UserHelperState userHelperState5 = new UHResearchTutArrowInFinishNow(this);
		userHelperTransition = new UHTResearchTutResearchDialogOpenResearching(this);
		userHelperTransition.setNextState(userHelperState5);
		userHelperState4.addTransition(userHelperTransition);
		userHelperTransition = new UHTResearchTutUpgradeDialogClose(this);
		userHelperTransition.setNextState(userHelperState2);
		userHelperState4.addTransition(userHelperTransition);
		userHelperTransition = new UHTResearchTutResearchDialogClose(this);
		userHelperTransition.setNextState(userHelperState2);
		userHelperState5.addTransition(userHelperTransition);
		UserHelperState userHelperState6 = new UHResearchTutEmpty(this);
		userHelperTransition = new UHTResearchTutUpgradeDialogClose(this);
		userHelperTransition.setNextState(userHelperState2);
		userHelperState6.addTransition(userHelperTransition);
		userHelperTransition = new UHTResearchTutResearchDialogClose(this);
		userHelperTransition.setNextState(userHelperState2);
		userHelperState6.addTransition(userHelperTransition);
		userHelperTransition = new UHTResearchTutResearchDialogOpenResearching(this);
		userHelperTransition.setNextState(userHelperState5);
		userHelperState6.addTransition(userHelperTransition);
		userHelperTransition = new UHTResearchTutUpgradeDialogOpen(this);
		userHelperTransition.setNextState(userHelperState6);
		userHelperState5.addTransition(userHelperTransition);
		userHelperTransition = new UHTResearchTutResearchDialogOpenResearching(this);
		userHelperTransition.setNextState(userHelperState5);
		userHelperState2.addTransition(userHelperTransition);
	}
}
