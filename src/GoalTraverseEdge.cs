public class GoalTraverseEdge : Goal
{
	private PathEdge edge;
	private bool lastEdge;
	private float distTest;
	private float durTest;
	public GoalTraverseEdge(global::Unit pUnit, global::PathEdge edge, bool LastEdge) : base(pUnit, GoalType.goal_traverse_edge)
	{
		this.edge = edge;
		this.lastEdge = LastEdge;
	}

	public GoalTraverseEdge(global::Unit pUnit) : base(pUnit, GoalType.goal_traverse_edge)
    {
    }

    public override void terminate()
	{
		if(owner != null)
		{
			owner.updateCellFromPos(global::Constants.BATTLE_MAP_GRID_SPACE);
		}
	}

	public void init(global::Unit owner, global::PathEdge edge, bool lastEdge)
	{
		this.owner = owner;
		this.edge = edge;
		this.status = global::Goal.GoalResults.inactive;
		this.lastEdge = lastEdge;
	}

	public override void activate()
	{
		this.status = global::Goal.GoalResults.active;
		float dist = global::Utils.fastMagnitude((this.edge.destination.x - this.owner.position.x) * (this.edge.destination.x - this.owner.position.x) + (this.edge.destination.y - this.owner.position.y) * (this.edge.destination.y - this.owner.position.y));
		float duration = float.Epsilon;
		if(this.owner.readyForBattle)
		{
			if(this.owner.affectPropsApplier.ap.speed > 0f)
			{
				duration = dist / this.owner.affectPropsApplier.ap.speed;
			}
			else
			{
				duration = float.MaxValue;
			}
		}
		else
		{
			duration = dist / this.owner.unitModel.Speed;
		}
		this.distTest = dist;
		this.durTest = duration;
		switch(this.edge.getBehavior())
		{
		case global::NavGraphEdge.Flags.up_wall:
			UnityEngine.Debug.Log("UP! wall! ");
			this.owner.spriteActionTool.addAction(global::EvtaDor.Effects.ActionFlags.up, this.owner.readyForBattle, 0.5f, default(global::UnityEngine.Vector2));
			break;
		case global::NavGraphEdge.Flags.down_wall:
			this.owner.spriteActionTool.addAction(global::EvtaDor.Effects.ActionFlags.down, this.owner.readyForBattle, 0.5f, default(global::UnityEngine.Vector2));
			break;
		default:
			this.owner.becomeStatic(false);
			break;
		}
		this.owner.steering.moveTo(duration, this.edge.destination);
	}

	public override global::Goal.GoalResults process()
	{
		this.owner.getAnimSys().updateSortingOrder();
		this.activateIfInactive();
		this.owner.updateCellFromPos(global::Constants.BATTLE_MAP_GRID_SPACE);
		if(this.owner.steering.isDone(this.lastEdge))
		{
			if(this.owner.isJumping())
			{
				this.owner.state = global::BattleMapGameEntity.Status.alive;
			}
			this.status = global::Goal.GoalResults.completed;
		}
		if(this.status == global::Goal.GoalResults.completed)
		{
			this.owner.setPos(this.edge.destination);
			this.owner.updateCellFromPos(global::Constants.BATTLE_MAP_GRID_SPACE);
			this.owner.steering.moveToOff();
		}
		return this.status;
	}

	public override void render()
	{
		if(global::SingletonMono<global::DebugConstants>.Instance.drawUnitPaths && this.status == global::Goal.GoalResults.active)
		{
			bool draw = true;
			if(global::SingletonMono<global::DebugEntityStates>.Instance.isTestingSingle())
			{
				draw = global::SingletonMono<global::DebugEntityStates>.Instance.isTestingEntity(this.owner);
			}
			if(draw)
			{
				if(global::Utils.randBool())
				{
					UnityEngine.Debug.DrawLine(this.owner.getPos(), this.edge.destination, UnityEngine.Color.blue);
				}
				else
				{
					UnityEngine.Debug.DrawLine(this.owner.getPos(), this.edge.destination, UnityEngine.Color.cyan);
				}
			}
		}
	}

	public override bool handleMessage(global::Telegram msg)
	{
		if(!base.handleMessage(msg))
		{
			if(msg.msg == global::EvtaDor.Messages.MessageType.Msg_SpeedModified)
			{
				this.activate();
				return true;
			}
		}
		return false;
	}

	public override void SaveState(global::Prot2D.MemStream.TMemoryStream memStream)
	{
		base.SaveState(memStream);
		if(this.edge != null)
		{
			memStream.WriteFloat(this.edge.destination.x);
			memStream.WriteFloat(this.edge.destination.y);
			memStream.WriteFloat(this.distTest);
			memStream.WriteFloat(this.durTest);
			memStream.WriteFloat(this.owner.affectPropsApplier.ap.speed);
		}
	}

	public override void RestoreState(global::Prot2D.MemStream.TMemoryStream memStream)
	{
		base.RestoreState(memStream);
		memStream.ReadFloat();
		memStream.ReadFloat();
		memStream.ReadFloat();
		memStream.ReadFloat();
		memStream.ReadFloat();
	}

	public override void AssertState(global::Prot2D.MemStream.TMemoryStream memStream)
	{
		base.AssertState(memStream);
		if(this.edge != null)
		{
			memStream.LogAssertValue(this.edge.destination.x, "GoalTraverseEdge::EdgeDestX", global::Prot2D.Replay.MediaReplay.sb);
			memStream.LogAssertValue(this.edge.destination.y, "GoalTraverseEdge::EdgeDestY", global::Prot2D.Replay.MediaReplay.sb);
			memStream.LogAssertValue(this.distTest, "GoalTraverseEdge::Dist", global::Prot2D.Replay.MediaReplay.sb);
			memStream.LogAssertValue(this.durTest, "GoalTraverseEdge::Duration", global::Prot2D.Replay.MediaReplay.sb);
			memStream.LogAssertValue(this.owner.affectPropsApplier.ap.speed, "GoalTraverseEdge::Speed", global::Prot2D.Replay.MediaReplay.sb);
		}
	}
}
