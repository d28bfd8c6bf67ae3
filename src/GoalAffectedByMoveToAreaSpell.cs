
/// <summary>
/// Takes over a unit hit by a move-to-area spell. It switches off the unit's sensor memory and
/// targeting, clears its target and path, and walks it to the spell's blocking center cell. Once a
/// target is present, it swaps in a pooled attack goal. When that attack completes, it goes back to
/// moving toward the center.
/// </summary>
public class GoalAffectedByMoveToAreaSpell : GoalComposite
{
	const byte STATE_INITIALIZE = 0;
	const byte STATE_ATTACKING_A_BUILDING = 1;

 Point centerCell;
	Spell spell; //the spell that is causing this goal
	byte state = STATE_INITIALIZE;

	public GoalAffectedByMoveToAreaSpell(Unit pUnit, Spell spell)
		: base(pUnit, GoalType.goal_affected_by_move_to_area_spell)
	{
		this.spell = spell;
	}

	public override void activate()
	{
		status = GoalResults.active;

		if (state == STATE_INITIALIZE)
		{
			owner.getSensorMem().setActive(false);
			owner.getTargetSys().setActive(false);
			owner.getTargetSys().clearTarget();

			owner.getPathPlanner().clearPath();

			removeAllSubgoals();

			addSubgoal(new GoalMoveToCell(owner, spell.getBlockingCenterCell()));
		}
		else if (state == STATE_ATTACKING_A_BUILDING)
		{
			removeAllSubgoals();
			var goal = PoolSystem.GAttackTargetPool.newObject();
			goal.init(owner);
			addSubgoal(goal);
		}
	}

	public override GoalResults process()
	{
		activateIfInactive();

		status = processSubgoals();

		// activate resets status to active, so a failed subgoal is rebuilt for the current state
		// instead of being reported.
		if (status == GoalResults.failed)
		{
			activate();
		}

		if (state == STATE_INITIALIZE)
		{
			if (owner.getTargetSys().isTargetPresent())
			{
				state = STATE_ATTACKING_A_BUILDING;
				activate();
			}
		}
		if (status == GoalResults.completed && state == STATE_ATTACKING_A_BUILDING)
		{
			state = STATE_INITIALIZE;
			activate();
		}

		return status;
	}

	public override void terminate()
	{
	}

	public override bool handleMessage(Telegram msg)
	{
		bool handled = forwardMessageToFrontMostSubgoal(msg);
		return handled;
	}
}
