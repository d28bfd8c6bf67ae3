/// <summary>
/// Moves a unit along one path edge. Activation measures the distance to the edge destination,
/// turns it into a travel duration from the unit's current speed, starts a climb or drop action for
/// wall edges, and starts steering toward the destination. Each tick updates the unit's cell and,
/// once steering reports done, snaps the unit onto the destination and stops steering.
/// Msg_SpeedModified recomputes the move from the unit's present position. Distance, duration and
/// speed are written to and checked against a replay stream.
/// </summary>
public class GoalTraverseEdge : Goal
{
	private PathEdge edge;
	private bool lastEdge;
	private float distTest;
	private float durTest;
	public GoalTraverseEdge(Unit pUnit, PathEdge edge, bool LastEdge) : base(pUnit, GoalType.goal_traverse_edge)
	{
		this.edge = edge;
		this.lastEdge = LastEdge;
	}

	public GoalTraverseEdge(Unit pUnit) : base(pUnit, GoalType.goal_traverse_edge)
    {
    }

    public override void terminate()
	{
		if(owner != null)
		{
			owner.updateCellFromPos(Constants.BATTLE_MAP_GRID_SPACE);
		}
	}

	public void init(Unit owner, PathEdge edge, bool lastEdge)
	{
		this.owner = owner;
		this.edge = edge;
		this.status = Goal.GoalResults.inactive;
		this.lastEdge = lastEdge;
	}

	public override void activate()
	{
		this.status = Goal.GoalResults.active;
		// Distance is measured from the unit's current position rather than the edge source, so
		// re-activation after a speed change covers only the remaining distance. fastMagnitude
		// receives the squared distance.
		float dist = Utils.fastMagnitude((this.edge.destination.x - this.owner.position.x) * (this.edge.destination.x - this.owner.position.x) + (this.edge.destination.y - this.owner.position.y) * (this.edge.destination.y - this.owner.position.y));
		float duration = float.Epsilon;
		if(this.owner.readyForBattle)
		{
			// In battle the speed comes from affectPropsApplier, and zero or negative speed gives
			// float.MaxValue, so the move never ends by time. Example: 6 units at speed 2 gives a
			// duration of 3.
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
			// Outside battle, the unit model's base Speed is used.
			duration = dist / this.owner.unitModel.Speed;
		}
		this.distTest = dist;
		this.durTest = duration;
		switch(this.edge.getBehavior())
		{
		case NavGraphEdge.Flags.up_wall:
			UnityEngine.Debug.Log("UP! wall! ");
			this.owner.spriteActionTool.addAction(EvtaDor.Effects.ActionFlags.up, this.owner.readyForBattle, 0.5f, default(UnityEngine.Vector2));
			break;
		case NavGraphEdge.Flags.down_wall:
			this.owner.spriteActionTool.addAction(EvtaDor.Effects.ActionFlags.down, this.owner.readyForBattle, 0.5f, default(UnityEngine.Vector2));
			break;
		default:
			// Only ordinary edges make the unit non-static. Wall edges instead queue an up or down
			// sprite action, with 0.5 passed to addAction.
			this.owner.becomeStatic(false);
			break;
		}
		this.owner.steering.moveTo(duration, this.edge.destination);
	}

	public override Goal.GoalResults process()
	{
		this.owner.getAnimSys().updateSortingOrder();
		this.activateIfInactive();
		this.owner.updateCellFromPos(Constants.BATTLE_MAP_GRID_SPACE);
		if(this.owner.steering.isDone(this.lastEdge))
		{
			if(this.owner.isJumping())
			{
				// A unit that was jumping is set back to alive when the edge ends.
				this.owner.state = BattleMapGameEntity.Status.alive;
			}
			this.status = Goal.GoalResults.completed;
		}
		if(this.status == Goal.GoalResults.completed)
		{
			// Snapping to the exact destination removes steering drift, so the next edge starts
			// from the right point.
			this.owner.setPos(this.edge.destination);
			this.owner.updateCellFromPos(Constants.BATTLE_MAP_GRID_SPACE);
			this.owner.steering.moveToOff();
		}
		return this.status;
	}

	public override void render()
	{
		if(SingletonMono<DebugConstants>.Instance.drawUnitPaths && this.status == Goal.GoalResults.active)
		{
			bool draw = true;
			if(SingletonMono<DebugEntityStates>.Instance.isTestingSingle())
			{
				draw = SingletonMono<DebugEntityStates>.Instance.isTestingEntity(this.owner);
			}
			if(draw)
			{
				// The colour is picked at random between blue and cyan each time the line is
				// drawn.
				if(Utils.randBool())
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

	public override bool handleMessage(Telegram msg)
	{
		if(!base.handleMessage(msg))
		{
			if(msg.msg == EvtaDor.Messages.MessageType.Msg_SpeedModified)
			{
				// Re-activating restarts steering with a duration computed from the new speed and
				// the remaining distance.
				this.activate();
				return true;
			}
		}
		return false;
	}

	public override void SaveState(Prot2D.MemStream.TMemoryStream memStream)
	{
		base.SaveState(memStream);
		if(this.edge != null)
		{
			// The order here must match RestoreState and AssertState: destination x, destination
			// y, distance, duration, speed.
			memStream.WriteFloat(this.edge.destination.x);
			memStream.WriteFloat(this.edge.destination.y);
			memStream.WriteFloat(this.distTest);
			memStream.WriteFloat(this.durTest);
			memStream.WriteFloat(this.owner.affectPropsApplier.ap.speed);
		}
	}

	public override void RestoreState(Prot2D.MemStream.TMemoryStream memStream)
	{
		base.RestoreState(memStream);
		if(this.edge != null)
		{
			// The five values are read and discarded, which keeps the stream position in line with
			// what SaveState wrote.
			memStream.ReadFloat();
			memStream.ReadFloat();
			memStream.ReadFloat();
			memStream.ReadFloat();
			memStream.ReadFloat();
		}
	}

	public override void AssertState(Prot2D.MemStream.TMemoryStream memStream)
	{
		base.AssertState(memStream);
		if(this.edge != null)
		{
			memStream.LogAssertValue(this.edge.destination.x, "GoalTraverseEdge::EdgeDestX", Prot2D.Replay.MediaReplay.sb);
			memStream.LogAssertValue(this.edge.destination.y, "GoalTraverseEdge::EdgeDestY", Prot2D.Replay.MediaReplay.sb);
			memStream.LogAssertValue(this.distTest, "GoalTraverseEdge::Dist", Prot2D.Replay.MediaReplay.sb);
			memStream.LogAssertValue(this.durTest, "GoalTraverseEdge::Duration", Prot2D.Replay.MediaReplay.sb);
			memStream.LogAssertValue(this.owner.affectPropsApplier.ap.speed, "GoalTraverseEdge::Speed", Prot2D.Replay.MediaReplay.sb);
		}
	}
}
