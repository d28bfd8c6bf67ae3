/// <summary>
/// Fires when the research lab is not selected. The lab is looked up once and cached.
/// </summary>
public class UHTResearchTutResearchBuildingNoSelected : UserHelperTransition
{
	private Building _building;

	public UHTResearchTutResearchBuildingNoSelected(UserHelperStateMachine stateMachine) : base(stateMachine)
	{
	}

	public override bool checkChangeState()
	{
		if (this._building == null)
		{
			this._building = SingletonMono<BattleMap>.Instance.getBuildingByType<ResearchLab>(TID.TID_BUILDING_RESEARCH_LAB);
		}
		return !this._building.getController().isSelected();
	}
}
