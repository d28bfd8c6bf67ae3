using UnityEngine;
using EvtaDor.Messages;

/// <summary>
/// This goal will wait until one of the defending wall has been destroyed to proceed to the next goal which is attacking the destroyed wall. Only one wall is required in order to deal attackers to destroy it.
/// </summary>
public class GoalWaitUntilWallDestroyed : GoalComposite 
{
	public GoalWaitUntilWallDestroyed(Unit pUnit):base(pUnit,GoalType.goal_wait_until_wall_destroyed){}
	public override void activate()
	{
		status = Goal.GoalResults.active;
	}

	//the process method activates this goal if it is inactive and returns its status.
	public override Goal.GoalResults process()
	{
		  activateIfInactive();
		  return status;
	}

	public override void terminate()
	{

	}


	// Listing message for this goal.
	public override bool handleMessage(Telegram msg)
	{
		// first, pass the message down the goal hierarchy
		bool bHandled = forwardMessageToFrontMostSubgoal(msg);
		// if the msg was not handled, test to see if this goal can handle it
		if (bHandled == false)
		{
			switch (msg.msg)
			{
				case MessageType.Msg_BuildingRemoved:
					// a defender completes this goal once a wall has been removed.
					if (!owner.getPlayer().isAttacker())
					{
						Building building = (Building)msg.extraInfo;
						if( building is Wall){status = Goal.GoalResults.completed; return false;}

						
					}
				return false;

				default: return false;
			}
		}
		// handled by subgoals
		return true;
	}	
}
