/// <summary>
/// Lets a unit with no target ask its formation's captain for one. Whenever its frame-type
/// Regulator is ready, it scans its player's units for the first captain with the same formation id
/// and, if that captain has a target, dispatches Msg_CaptainGiveMeATarget to it. The goal never
/// completes by itself.
/// </summary>
public class GoalWaitBuilding : Goal
{
	private Regulator reg;

	public GoalWaitBuilding(Unit pUnit) : base(pUnit, GoalType.wait_for_building)
	{
	}

	public override void activate()
	{
		this.status = Goal.GoalResults.active;
		this.reg = new Regulator(20, Regulator.RegulatorType.REGULATOR_FRAME, false);
		// The Regulator is created on each activation, so reactivating restarts its timing.
		this.reg.setNextReady(20);
	}

	public override Goal.GoalResults process()
	{
		this.activateIfInactive();
		if(!this.owner.getTargetSys().isTargetPresent() && this.reg.isReady())
		{
			System.Collections.Generic.List<Unit> units = this.owner.player.getEntitties().getUnits();
			for(int i = 0; i < units.Count; i++)
			{
				if(units[i].getPathPlanner().formationId == this.owner.getPathPlanner().formationId && units[i].getPathPlanner().captain)
				{
					if(units[i].getTargetSys().isTargetPresent())
					{
						SingletonMono<MessageDispatcher>.Instance.DispatchMsg(0.0, 0, this.owner.getID(), EvtaDor.Messages.MessageType.Msg_CaptainGiveMeATarget, units[i], true, true);
					}
					// The search stops at the first matching captain, whether or not that captain
					// has a target.
					break;
				}
			}
		}
		return this.status;
	}

	public override void terminate()
	{
	}
}
