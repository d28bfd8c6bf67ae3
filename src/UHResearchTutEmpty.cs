/// <summary>
/// Arrowless research-guide state used while the upgrade dialog is open from the finish-now step.
/// It only carries transitions.
/// </summary>
public class UHResearchTutEmpty : UserHelperState
{
	public UHResearchTutEmpty(UserHelperStateMachine stateMachine) : base(stateMachine)
	{
	}

	public override void init()
	{
	}

	public override void finish()
	{
	}
}
