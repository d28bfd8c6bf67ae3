/// <summary>
/// Makes a unit attack its current target. On activation it either starts the attack after a
/// per-unit wait offset, or adds a pooled GoalMoveCloseToTarget subgoal when the target is out of
/// reach. Each tick it rechecks reach once the subgoal finishes, and it ends when the targeting
/// system loses the target or switches to another entity. A captain chasing a unit fails the goal
/// once the prey has moved more than one unit from where the chase began, which lets a parent such
/// as GoalAffectedByAttackBuildingSpell rebuild the chase. init must run before activation.
/// </summary>
public class GoalAttackTarget : GoalComposite
{
	private const int DeltaDistToRepath = 1;
	private Point targetCell;
	private BattleMapGameEntity target;
	private UnitTargetingSystem targSys;
	private bool animSet;
	private UnityEngine.Vector2 targetPos;
	public GoalAttackTarget() : base(null, GoalType.goal_attack_target)
    {
		this.targetCell = default(Point);
    }

	public void init(Unit owner)
	{
		// The target is captured here, and process later compares IDs against it to detect a
		// target switch.
		this.targSys = (UnitTargetingSystem)owner.getTargetSys();
		this.target = this.targSys.getTarget();
		this.owner = owner;
		this.targetCell.x = 0;
		this.targetCell.y = 0;
		this.status = Goal.GoalResults.inactive;
	}

	public override void activate()
	{
		base.removeAllSubgoals();
		if(this.owner.getTargetSys().isTargetPresent())
		{
			// waitForAttack is a countdown that attack() lowers each call, and the real attack
			// starts only once it reaches zero or below.
			this.owner.waitForAttack = UnitVariation.waitOffset(this.owner.getID(), this.owner.getPathPlanner().captain);
			if(this.owner.getTargetSys().isTargetAttackable())
			{
				this.attack();
			}
			else
			{
				this.moveCloseToTarget();
			}
			this.status = Goal.GoalResults.active;
		}
		else
		{
			this.status = Goal.GoalResults.completed;
		}
	}

	public override Goal.GoalResults process()
	{
		this.activateIfInactive();
		if(this.status == Goal.GoalResults.active)
		{
			Goal.GoalResults goalResults = base.processSubgoals();
			if(goalResults == Goal.GoalResults.completed)
			{
				// While the countdown runs, attack() adds no subgoal, so processSubgoals keeps
				// returning completed and this branch calls attack() every tick until the attack
				// can start.
				if(this.targSys.isTargetAttackable())
				{
					if(!this.owner.isAttacking())
					{
						this.attack();
					}
				}
				else
				{
					this.status = Goal.GoalResults.completed;
					return this.status;
				}
			}
			if(this.owner.getTargetSys().isTargetPresent())
			{
				BattleMapGameEntity target = this.owner.getTargetSys().getTarget();
				if(this.target.getID() != target.getID())
				{
					this.status = Goal.GoalResults.completed;
					return this.status;
				}
				if(this.owner.getPathPlanner().captain && TIDExtensions.isUnit(this.owner.getTargetSys().getTarget().getCommonModel().getTID()) && !this.targSys.isTargetAttackable())
				{
					Unit unit = (Unit)this.target;
					UnityEngine.Vector2 targetPos = unit.steering.getTargetPos();
					// Squared distance is compared with 1, so the threshold is one unit. Example:
					// the prey moved 0.8 in x and 0.7 in y, giving 0.64 + 0.49 = 1.13 > 1, so the
					// goal fails.
					float sqrDist = (this.targetPos - unit.position).sqrMagnitude;
					if(this.owner.isAttacking() || sqrDist > 1f)
					{
						this.status = Goal.GoalResults.failed;
						return this.status;
					}
				}
			}
			else
			{
				this.status = Goal.GoalResults.completed;
			}
		}
		return this.status;
	}

	public override void terminate()
	{
		if(this.owner.isAttacking())
		{
			this.owner.stopAttack();
		}
		this.owner.getSteering().moveToOff();
		base.removeAllSubgoals();
	}

	private void moveCloseToTarget()
	{
		this.owner.stopAttack();
		float speed = this.owner.unitModel.Speed;
		if(speed == 0f)
		{
			// A unit with zero speed cannot approach, so the goal fails at once instead of adding
			// a subgoal that could never finish.
			this.status = Goal.GoalResults.failed;
			return;
		}
		GoalMoveCloseToTarget goalMoveCloseToTarget = PoolSystem.GMoveCloseToTargetPool.newObject();
		goalMoveCloseToTarget.init(this.owner, this.owner.getTargetSys().getTarget());
		base.addSubgoal(goalMoveCloseToTarget);
		if(this.owner.getPathPlanner().captain && TIDExtensions.isUnit(this.target.getCommonModel().getTID()))
		{
			Unit unit = (Unit)this.target;
			UnityEngine.Vector2 position = unit.position;
			// The prey's position is remembered so process can measure how far it has moved since
			// the chase began.
			this.targetPos = position;
			this.owner.getPathPlanner().setDestinationPos(position);
		}
	}

	private void attack()
	{
		if(this.owner.waitForAttack <= 0f)
		{
			this.owner.attack(!this.owner.getTargetSys().isTargetingABuilding());
			base.removeAllSubgoals();
			// The wait lasts float.MaxValue seconds, so the goal stays in the attack until process
			// sees the target change or disappear.
			base.addSubgoal(new GoalWait().init(this.owner, float.MaxValue));
			BattleMapGameEntity target = this.owner.getTargetSys().getTarget();
			if(TIDExtensions.isUnit(target.getCommonModel().getTID()))
			{
				Unit unit = (Unit)target;
				unit.unitAttackingMe.Add(this.owner.getID());
			}
			return;
		}
		// The idle pose facing the target is set only on the first waiting call; later calls only
		// count down.
		if(this.animSet)
		{
			this.owner.waitForAttack -= UnityEngine.Time.deltaTime;
			return;
		}
		this.animSet = true;
		float dx = this.targSys.getTarget().getCenter().x - this.owner.getAnimSys().getTransform().position.x;
		// The unit faces right when the target's centre is to the right of the sprite (dx > 0),
		// and left otherwise.
		this.owner.setAnimAndOr("idle", (dx > 0f) ? Utils.Orientation.right : Utils.Orientation.left, 1);
		this.owner.waitForAttack -= UnityEngine.Time.deltaTime;
	}

	public override bool handleMessage(Telegram msg)
	{
		return base.forwardMessageToFrontMostSubgoal(msg);
	}
}
