using Cocos2D;
using UnityEngine;

/// <summary>
/// A helper state with empty init and finish, so it adds no behavior beyond the base state.
/// </summary>
public class UHSpellHouseInit : UserHelperState
{
    public UHSpellHouseInit(UserHelperStateMachine stateMachine) : base(stateMachine)
    {
    }

    public override void init()
    {
    }

    public override void finish()
    {
    }
}
