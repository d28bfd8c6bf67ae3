/*
 * Moves an entity in a straight line from its position to a target over a set duration, driven by
 * step or setElapsedAndUpdate. Behaviours are bits in flags, and only move_to can be switched on
 * here. moveTo records the start and offset and sets the flag, then each update sets the position
 * to start plus offset times elapsed/duration. SaveState and AssertState write and check the same
 * four floats in the same order for replay.
 */
using Prot2D.MemStream;
using Prot2D.Replay;
using System;
using System.Linq;
using UnityEngine;

public class SteeringBehavior2 : ITMemoryStream
{

	/// <summary>
	/// Bit values for flags; On needs all bits of the value set.
	/// </summary>
	enum behavior_type {
		none = 0x00000,
		seek = 0x00002,
		flee = 0x00004,
		arrive = 0x00008,
		wander = 0x00010,
		cohesion = 0x00020,
		separation = 0x00040,
		allignment = 0x00080,
		obstacle_avoidance = 0x00100,
		wall_avoidance = 0x00200,
		follow_path = 0x00400,
		pursuit = 0x00800,
		evade = 0x01000,
		interpose = 0x02000,
		hide = 0x04000,
		flock = 0x08000,
		offset_pursuit = 0x10000,
		move_to = 0x20000
	};

	BaseGameEntity owner;
	int flags = 0;

	Vector2 startPosition;
	float positionDeltaX;
	float positionDeltaY;

	float duration;
	float elapsed;

	public SteeringBehavior2 (BaseGameEntity agent){
		owner = agent;
	}


	public void moveToOn (){ flags |= (int) behavior_type.move_to; }
	/// <summary>
	/// The XOR runs only when the bit is set, so it always clears it and never sets it.
	/// </summary>
	public void moveToOff (){ if (On (behavior_type.move_to)) flags ^= (int) behavior_type.move_to; }

	public bool isFleeOn			(){return On (behavior_type.flee);}
	public bool isSeekOn			(){return On (behavior_type.seek);}
	public bool isArriveOn () { return On (behavior_type.arrive); }
	public bool isWanderOn	(){return On (behavior_type.wander);}
	public bool isPursuitOn () { return On (behavior_type.pursuit); }
	public bool isEvadeOn () { return On (behavior_type.evade); }
	public bool isCohesionOn () { return On (behavior_type.cohesion); }
	public bool isSeparationOn () { return On (behavior_type.separation); }
	public bool isAlignmentOn () { return On (behavior_type.allignment); }
	public bool isObstacleAvoidanceOn () { return On (behavior_type.obstacle_avoidance); }
	public bool isWallAvoidanceOn () { return On (behavior_type.wall_avoidance); }
	public bool isFollowPathOn () { return On (behavior_type.follow_path); }
	public bool isInterposeOn () { return On (behavior_type.interpose); }
	public bool isHideOn () { return On (behavior_type.hide); }
	public bool isOffsetPursuitOn () { return On (behavior_type.offset_pursuit); }
	public bool isMoveToOn () { return On (behavior_type.move_to); }

	/// <summary>
	/// Each behaviour is one bit, so this tests whether that single bit is set.
	/// </summary>
	bool On (behavior_type bt){return (flags & (int) bt) == ((int) bt);}

	/// <summary>
	/// Resets all state so a pooled instance can be reused for another agent.
	/// </summary>
	public void init (BaseGameEntity agent){
		owner = agent;
		flags = 0;

		positionDeltaX = 0;
		positionDeltaY = 0;

		duration = 0;
		elapsed = 0;

		startPosition = new Vector2 ();
	}

	public void scheduleUpdate (){
		Singleton<BattleBatchUpdate>.Instance.getSteeringBehBBU ().register (this);
	}

	public void finalize () {
		
		moveToOff ();		
		// Turns off movement first, then leaves the batch updater that scheduleUpdate joined.
		Singleton<BattleBatchUpdate>.Instance.getSteeringBehBBU().unRegister (this);
	}


	public void moveTo (float duration, Vector2 targetPos) {
		
		// The offset is stored rather than the target; getTargetPos rebuilds the target as start
		// plus offset.
		startPosition = owner.position;
		positionDeltaX = targetPos.x - startPosition.x;
		positionDeltaY = targetPos.y - startPosition.y;
		
		this.duration = duration;
		elapsed = 0;
		
		moveToOn ();
	}


	public Vector2 getTargetPos () { return startPosition + new Vector2 (positionDeltaX, positionDeltaY); }

	public void setElapsed (float elapsed) { this.elapsed = elapsed; }
	
	public void setDuration (float duration) { this.duration = duration; }
	public float getDuration (){ return duration; }

	/// <summary>
	/// Does nothing unless move_to is on.
	/// </summary>
	public void step (float dt){
		if (On (behavior_type.move_to)) {
				
			elapsed += dt;
			// The ratio is not clamped, so elapsed past duration moves the entity beyond the
			// target. A zero duration gives an infinite or NaN ratio.
			update (elapsed / duration);
		}
	}
	
	public void setElapsedAndUpdate (float elapsed) {
		if (On (behavior_type.move_to)) {
			this.elapsed = elapsed;
			update (elapsed / duration);
		}
	}
	
	/// <summary>
	/// Linear interpolation: time 0.5 with start (0,0) and offset (10,4) puts the owner at (5,2).
	/// </summary>
	private void update (float time) {
		owner.setPos (startPosition.x + positionDeltaX * time,
		               startPosition.y + positionDeltaY * time);
	}


	public void setTarget (Vector2 t) {
		
	}


	public bool isDone (bool lastEdge){
		// Except on the last edge, a 0.01 tolerance ends a step early; duration 1 is done at
		// elapsed 0.99.
		return elapsed >= (lastEdge ? duration : duration - 0.01f);
	}

	public bool isInMiddleWay () {
		// Halfway with a small margin: duration 1 gives 0.475.
		return elapsed >= (duration - 0.05f) * 0.5f;
	}
	
	public override string ToString () {
		string className = GetType().ToString ();
		// Property dump that skips owner; the flags line is then rewritten to show the behaviour
		// name.
		string info = ReflectionHelper.getInfoProperties (this, "  ", "owner");
		string[] infoLines = info.Split (new char[]{'\n'});

		for (int i = 0; i < infoLines.Length; i++) {
			string line = infoLines [i];
			if (line.Contains ("flags")){

				int startIndexOfValue = info.LastIndexOf ("flags: ") + 7;
				int behIndx = int.Parse (line.Substring (startIndexOfValue));
				string behType = ((behavior_type)behIndx).ToString ();

				infoLines [i] =  "flags: " + behType;
				info = Utils.convertStringArrayToString (infoLines);
				break;
			}
		}


		string footerSep = "----------------";

		return 
			"\n" +
			className + "\n" +
			info + "\n" +
			footerSep;
	}

	/// <summary>
	/// Field order here must match AssertState.
	/// </summary>
	public void SaveState(TMemoryStream memStream) {
    	memStream.WriteFloat(positionDeltaX);
        memStream.WriteFloat(positionDeltaY);
        memStream.WriteFloat(duration);
        memStream.WriteFloat(elapsed);
	}

	public void RestoreState(TMemoryStream memStream) {
	}

	public void AssertState(TMemoryStream memStream) {
		memStream.LogAssertValue(positionDeltaX, "SteeringBehavior2::positionDeltaX", Prot2D.Replay.MediaReplay.sb);
		memStream.LogAssertValue(positionDeltaY, "SteeringBehavior2::positionDeltaY", Prot2D.Replay.MediaReplay.sb);
		memStream.LogAssertValue(duration, "SteeringBehavior2::duration", Prot2D.Replay.MediaReplay.sb);
		memStream.LogAssertValue(elapsed, "SteeringBehavior2::elapsed", Prot2D.Replay.MediaReplay.sb);
	}

}
