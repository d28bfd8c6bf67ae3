public class GoalAttackTarget : global::GoalComposite
{
	private const int DeltaDistToRepath = 1;
	private global::Point targetCell;
	private global::BattleMapGameEntity target;
	private global::UnitTargetingSystem targSys;
	private bool animSet;
	private global::UnityEngine.Vector2 targetPos;
	public GoalAttackTarget() : base(null, global::GoalType.goal_attack_target)
    {
		this.targetCell = default(global::Point);
    }

	public void init(global::Unit owner)
	{
		this.targSys = (global::UnitTargetingSystem)owner.getTargetSys();
		this.target = this.targSys.getTarget();
		this.owner = owner;
		this.targetCell.x = 0;
		this.targetCell.y = 0;
		this.status = global::Goal.GoalResults.inactive;
	}

	public override void activate()
	{
		base.removeAllSubgoals();
		if(this.owner.getTargetSys().isTargetPresent())
		{
			this.owner.waitForAttack = global::UnitVariation.waitOffset(this.owner.getID(), this.owner.getPathPlanner().captain);
			if(this.owner.getTargetSys().isTargetAttackable())
			{
				this.attack();
			}
			else
			{
				this.moveCloseToTarget();
			}
			this.status = global::Goal.GoalResults.active;
		}
		else
		{
			this.status = global::Goal.GoalResults.completed;
		}
	}

	public override global::Goal.GoalResults process()
	{
		this.activateIfInactive();
		if(this.status == global::Goal.GoalResults.active)
		{
			global::Goal.GoalResults goalResults = base.processSubgoals();
			if(goalResults == global::Goal.GoalResults.completed)
			{
				if(this.targSys.isTargetAttackable())
				{
					if(!this.owner.isAttacking())
					{
						this.attack();
					}
				}
				else
				{
					this.status = global::Goal.GoalResults.completed;
					return this.status;
				}
			}
			if(this.owner.getTargetSys().isTargetPresent())
			{
				global::BattleMapGameEntity target = this.owner.getTargetSys().getTarget();
				if(this.target.getID() != target.getID())
				{
					this.status = global::Goal.GoalResults.completed;
					return this.status;
				}
				if(this.owner.getPathPlanner().captain && global::TIDExtensions.isUnit(this.owner.getTargetSys().getTarget().getCommonModel().getTID()) && !this.targSys.isTargetAttackable())
				{
					global::Unit unit = (global::Unit)this.target;
					global::UnityEngine.Vector2 targetPos = unit.steering.getTargetPos();
					float sqrDist = (this.targetPos - unit.position).sqrMagnitude;
					if(this.owner.isAttacking() || sqrDist > 1f)
					{
						this.status = global::Goal.GoalResults.failed;
						return this.status;
					}
				}
			}
			else
			{
				this.status = global::Goal.GoalResults.completed;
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
			this.status = global::Goal.GoalResults.failed;
			return;
		}
		global::GoalMoveCloseToTarget goalMoveCloseToTarget = global::PoolSystem.GMoveCloseToTargetPool.newObject();
		goalMoveCloseToTarget.init(this.owner, this.owner.getTargetSys().getTarget());
		base.addSubgoal(goalMoveCloseToTarget);
		if(this.owner.getPathPlanner().captain && global::TIDExtensions.isUnit(this.target.getCommonModel().getTID()))
		{
			global::Unit unit = (global::Unit)this.target;
			global::UnityEngine.Vector2 position = unit.position;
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
			base.addSubgoal(new global::GoalWait().init(this.owner, float.MaxValue));
			global::BattleMapGameEntity target = this.owner.getTargetSys().getTarget();
			if(global::TIDExtensions.isUnit(target.getCommonModel().getTID()))
			{
				global::Unit unit = (global::Unit)target;
				unit.unitAttackingMe.Add(this.owner.getID());
			}
			return;
		}
		if(this.animSet)
		{
			this.owner.waitForAttack -= UnityEngine.Time.deltaTime;
			return;
		}
		this.animSet = true;
		float dx = this.targSys.getTarget().getCenter().x - this.owner.getAnimSys().getTransform().position.x;
		this.owner.setAnimAndOr("idle", (dx > 0f) ? global::Utils.Orientation.right : global::Utils.Orientation.left, 1);
		this.owner.waitForAttack -= UnityEngine.Time.deltaTime;
	}

	public override bool handleMessage(global::Telegram msg)
	{
		return base.forwardMessageToFrontMostSubgoal(msg);
	}
}
