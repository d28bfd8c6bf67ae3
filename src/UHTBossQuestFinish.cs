using UnityEngine;

/// <summary>
/// A transition whose checkChangeState always returns false, so it never triggers a state change.
/// </summary>
public class UHTBossQuestFinish : UserHelperTransition
{
    private Building _building;
    public UHTBossQuestFinish(UserHelperStateMachine stateMachine) : base(stateMachine)
    {
    }
    
    public override bool checkChangeState()
    {
        return false;
    }

}
