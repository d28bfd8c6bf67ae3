public class GoalWaitBuilding : global::Goal
{
	private global::Regulator reg;

	public GoalWaitBuilding(global::Unit pUnit) : base(pUnit, global::GoalType.wait_for_building)
	{
	}

	public override void activate()
	{
		this.status = global::Goal.GoalResults.active;
		this.reg = new global::Regulator(20, global::Regulator.RegulatorType.REGULATOR_FRAME, false);
		this.reg.setNextReady(20);
	}

	public override global::Goal.GoalResults process()
	{
		this.activateIfInactive();
		if(!this.owner.getTargetSys().isTargetPresent() && this.reg.isReady())
		{
			System.Collections.Generic.List<global::Unit> units = this.owner.player.getEntitties().getUnits();
			for(int i = 0; i < units.Count; i++)
			{
				if(units[i].getPathPlanner().formationId == this.owner.getPathPlanner().formationId && units[i].getPathPlanner().captain)
				{
					if(units[i].getTargetSys().isTargetPresent())
					{
						global::SingletonMono<global::MessageDispatcher>.Instance.DispatchMsg(0.0, 0, this.owner.getID(), global::EvtaDor.Messages.MessageType.Msg_CaptainGiveMeATarget, units[i], true, true);
					}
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
