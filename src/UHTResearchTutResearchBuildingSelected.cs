/// <summary>
/// Fires when the research lab's controller reports it is selected. The lab is looked up once and
/// cached.
/// </summary>
public class UHTResearchTutResearchBuildingSelected : UserHelperTransition
{
	private Building _building;

	public UHTResearchTutResearchBuildingSelected(UserHelperStateMachine stateMachine) : base(stateMachine)
	{
	}

	public override bool checkChangeState()
	{
		if (this._building == null)
		{
			this._building = SingletonMono<BattleMap>.Instance.getBuildingByType<ResearchLab>(TID.TID_BUILDING_RESEARCH_LAB);
		}
		return this._building.getController().isSelected();
	}
}
