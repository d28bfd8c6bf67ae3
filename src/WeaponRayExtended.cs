/*
 * A building weapon that keeps one looping beam effect for its whole life. The beam is created in
 * the constructor and follows the owner's target-change event. Each shot sends delayed hit-point
 * damage to the current target and switches the beam to phase 2. dispose removes the beam.
 */
using UnityEngine;

//------------------------------------------------------------------------
public class WeaponRayExtended : Weapon
{  
	bool running;
	int beamEffId;
	int lastTargetId;
	
	public WeaponRayExtended(Building owner, int nShoots, int maxShoots, int damage, float rateOfFire)
		: base((int)TID.TID_WEAPON_RAY_EXTENDED, nShoots, maxShoots, owner, damage, 0, 0, rateOfFire)
	{
		// The returned id is kept in beamEffId, so later calls update, pause, resume and finally
		// remove this same effect.
		beamEffId = Locator.getEffectSys().playEffect("Target Beam", new EffectArgs {
			{EffKey.owner_id, owner.getID()}
		}, true);
		owner.getTargetSys().OnTargetChanged += OnTargetChanged;
	}
	
	/// <summary>
	/// A new target resumes the beam aimed at it in phase 1. A null target pauses the beam instead
	/// of removing it.
	/// </summary>
	void OnTargetChanged(BattleMapGameEntity entity, bool isBuilding) {
		if (entity != null) {
			Locator.getEffectSys().updateEffectArgs(beamEffId, new EffectArgs {
				{EffKey.target_id, entity.getID()},
				{EffKey.phase, 1},
			});
			Locator.getEffectSys().resumeEffect(beamEffId);
		}
		else {
			Locator.getEffectSys().pauseEffect(beamEffId);
		}
	}
	
	public override void shootAt(Vector2 pos)
	{
		//shootAt is called by the entity
		//The shooting is done manually by the character as oposed to AI where Follow path is used

		if (!isReadyForNextShot() || numShootsLeft <= 0)
			return;
		// The shot is spent and the delay restarts even when there turns out to be no target.
		numShootsLeft--;
		UpdateTimeWeaponIsNextAvailable();

		BattleMapGameEntity target;
		target = buildingOwner.getTargetSys().getTarget();
		
		// tryPreferedTarget receives the damage by ref, so it may change the amount sent below.
		int damageToApply = damage;
		tryPreferedTarget(ref damageToApply);
		
		//if it has a target
		if (target != null)
			SingletonMono<MessageDispatcher>.Instance.
				DispatchMsg(0.2, buildingOwner.getID(), target.getID(), 
				EvtaDor.Messages.MessageType.Msg_TakeHitPoints, damageToApply);			
		
		if (target != null)
			Locator.getEffectSys().updateEffectArgs(beamEffId, new EffectArgs {
				{EffKey.target_id, target.getID()},
				{EffKey.phase, 2},
			});
		// The attack and hit effects play whether or not a target was found.
		Locator.getEffectSys().playEffect(buildingOwner.buildingModel.AttackEffect);
		Locator.getEffectSys().playEffect(buildingOwner.buildingModel.HitEffect);
	}
	
	public override void dispose()
	{
		base.dispose();
		// The beam is removed after the base cleanup, which ends the effect that the constructor
		// started.
		Locator.getEffectSys().removeEffect(beamEffId);
	}
}
