/// <summary>
/// Drives a unit whose target comes from an attack-building spell. While the spell's target exists
/// and is not disabled, it turns on the unit's sensors and targeting, lets path planning jump
/// walls, aims at that target and runs a pooled GoalAttackTarget as its only subgoal. If that
/// subgoal fails while the target is still valid, process rebuilds the whole setup. terminate
/// restores the default wall-jumping setting.
/// </summary>
public class GoalAffectedByAttackBuildingSpell : GoalComposite
{
	private Point centerCell;
	private AttackBuildingSpell spell;
	public GoalAffectedByAttackBuildingSpell(Unit pUnit, AttackBuildingSpell spell) : base(pUnit, GoalType.goal_affected_by_attack_building_spell)
    {
		this.spell = spell;
    }

	public override void activate()
	{
		if(this.spell.getTarget() != null && !this.spell.getTarget().isDisabled())
		{
			this.owner.getSensorMem().setActive(true);
			this.owner.getTargetSys().setActive(true);
			this.status = Goal.GoalResults.active;
			this.owner.getPathPlanner().setCanJumpWalls(true);
			// The destination is pinned to the unit's own position and the old path is cleared, so
			// an earlier movement order cannot pull the unit away from the spell target.
			this.owner.getPathPlanner().setDestinationPos(this.owner.getPos());
			this.owner.getTargetSys().setTarget(this.spell.getTarget(), true);
			this.owner.getPathPlanner().clearPath();
			base.removeAllSubgoals();
			GoalAttackTarget goalAttackTarget = PoolSystem.GAttackTargetPool.newObject();
			goalAttackTarget.init(this.owner);
			base.addSubgoal(goalAttackTarget);
		}
		else
		{
			this.status = Goal.GoalResults.completed;
		}
	}

	public override Goal.GoalResults process()
	{
		this.activateIfInactive();
		this.status = base.processSubgoals();
		if(this.status == Goal.GoalResults.failed && this.spell.getTarget() != null && !this.spell.getTarget().isDisabled())
		{
			this.activate();
		}
		return this.status;
	}

	public override void terminate()
	{
		this.owner.getPathPlanner().setDefaultCanJumpWalls();
	}

	public override bool handleMessage(Telegram msg)
	{
		return base.forwardMessageToFrontMostSubgoal(msg);
    }
}
