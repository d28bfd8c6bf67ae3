/*
 * Runs a one-state helper for the first chest, and when the helper finishes it records in saved
 * settings that the chest was collected.
 */
using UnityEngine;

public class UHFirstChest : UserHelperStateMachine 
{
    public UHFirstChest() { }

    public override void init()
    {
        UserHelperState currentState = new UHSFirstChestInit(this);
        // The start state is set before base.init runs.
        setFirstState(currentState);
        
        UserHelperTransition tranChestClicked = new UHTFirstChestInit(this);
        currentState.addTransition(tranChestClicked); 
        base.init();
    }

    public override void finish()
    {
        base.finish();
        // Written after base.finish in LocalAndServer mode, so the record is kept on the device
        // and on the server.
        Singleton<SaveSys>.Instance.setString("CHEST_COLLECTED", "1", SaveSys.Mode.LocalAndServer);
    }
}

public class UHSFirstChestInit : UserHelperState
{
    public UHSFirstChestInit(UserHelperStateMachine stateMachine) : base(stateMachine) { }
    public override void init() { }
    public override void finish() { }
}


public class UHTFirstChestInit : UserHelperTransition
{
    public UHTFirstChestInit(UserHelperStateMachine stateMachine) : base(stateMachine) { }

    public override bool checkChangeState() { return false; }
}
