/*
 * A building weapon that strikes in two stages. shootAt schedules hit-point damage on the target
 * 0.5 s later and draws a ray rising from the building. After a 0.25 s Cocos2D delay, SecondRay
 * draws a ray coming down onto the target. It also applies up to two ring-shaped area hits around
 * the target's cell.
 */
using UnityEngine;
using Cocos2D;

public class WeaponStorm : Weapon
{  
	/// <summary>
	/// This field is shared by shootAt and the delayed SecondRay. SecondRay reads whatever target
	/// holds when it runs, so a later shootAt replaces it.
	/// </summary>
	private BattleMapGameEntity target;
	
	public WeaponStorm(Building owner, int nShoots, int maxShoots, int damage, float rateOfFire)
		: base((int)TID.TID_WEAPON_STORM, nShoots, maxShoots, owner, damage, 0, 0, rateOfFire)
	{
	}
	
	public override void shootAt(Vector2 pos)
	{
		//shootAt is called by the entity
		//The shooting is done manually by the character as oposed to AI where Follow path is used
		if(numShootsRemaining()>0 && isReadyForNextShot())
		{				
			numShootsLeft--;
			UpdateTimeWeaponIsNextAvailable();
			int damageToApply = damage;
			tryPreferedTarget(ref damageToApply);
	
			target = buildingOwner.getTargetSys().getTarget();
			//if it has a target
			if (target != null)
			{
                SingletonMono<MessageDispatcher>.Instance.
					DispatchMsg(0.5, buildingOwner.getID(), target.getID(), EvtaDor.Messages.MessageType.Msg_TakeHitPoints, damageToApply);			

				Vector2 origin = buildingOwner.getCenter();
				// The ray goes from the building centre to a point 20 units straight above it.
				Vector2 destination = buildingOwner.getCenter() + new Vector2(0, 20);
				Color color = Color.white;
				// Because tag is 0, the EffKey.tag entry below is always 1.
				int tag = 0;
				Locator.getEffectSys().playEffect(buildingOwner.buildingModel.AttackEffect, new EffectArgs {
					{EffKey.origin_x, origin.x },
					{EffKey.origin_y, origin.y },
					{EffKey.dest_x, destination.x },
					{EffKey.dest_y, destination.y },
					{EffKey.color_r, color.r },
					{EffKey.color_g, color.g },
					{EffKey.color_b, color.b },
					{EffKey.color_a, 0.8f },
					{EffKey.destroy_on_finish, 1f },
					{EffKey.tag, tag == 0 ? 1 : 0 },
					{EffKey.delay,  0f },
				});

				// The delay-then-call sequence runs on the battle action manager, bound to the
				// building's transform.
				CCCallFunc cleanup = new CCCallFunc (SecondRay );
				CCSequence seq = new CCSequence (new CCDelayTime (0.25f), cleanup);
				Singleton<CCActionManagerBattle>.Instance.AddAction (seq, buildingOwner.transform, false);
			}
		}
	}
	
	void SecondRay (){
		// A later shot with no target sets the field to null, and then this stage does nothing.
		if (target == null) {
			return;
		}
		
		// This mirrors the first ray: it starts 20 units above the target and ends at the target's
		// position.
		Vector2 origin = target.getPos() + new Vector2(0, 20);
		Vector2 destination = target.getPos();
		Color color = Color.white;
		int tag = 0;
		Locator.getEffectSys().playEffect(buildingOwner.buildingModel.AttackEffect, new EffectArgs {
			{EffKey.origin_x, origin.x },
			{EffKey.origin_y, origin.y },
			{EffKey.dest_x, destination.x },
			{EffKey.dest_y, destination.y },
			{EffKey.color_r, color.r },
			{EffKey.color_g, color.g },
			{EffKey.color_b, color.b },
			{EffKey.color_a, 0.8f },
			{EffKey.destroy_on_finish, 1f },
			{EffKey.tag, tag == 0 ? 1 : 0 },
			{EffKey.delay,  0f },
		});
		// The first ring has inner radius DamageRadius and outer radius DamageRadius2 and deals
		// Damage2; e.g. radii 1 and 3 cover the band between 1 and 3.
		if (buildingOwner.buildingModel.DamageRadius2 > 0) {
			var triggerInfo = buildingOwner.buildingModel.TriggerInfo();
			triggerInfo.radiusMin = buildingOwner.buildingModel.DamageRadius;
			triggerInfo.radiusMax = buildingOwner.buildingModel.DamageRadius2;
			new AOE(triggerInfo, target.cell, 1, 1, 0, EvtaDor.Messages.MessageType.Msg_TakeHitPoints, buildingOwner.buildingModel.Damage2);
		}
		// This ring is checked on its own. It spans DamageRadius2 to DamageRadius3 and deals
		// Damage3, so with DamageRadius2 of 0 it starts at radius 0.
		if (buildingOwner.buildingModel.DamageRadius3 > 0) {
			var triggerInfo = buildingOwner.buildingModel.TriggerInfo();
			triggerInfo.radiusMin = buildingOwner.buildingModel.DamageRadius2;
			triggerInfo.radiusMax = buildingOwner.buildingModel.DamageRadius3;
			new AOE(triggerInfo, target.cell, 1, 1, 0, EvtaDor.Messages.MessageType.Msg_TakeHitPoints, buildingOwner.buildingModel.Damage3);
		}
		// One hit effect is played per active ring, centred on the target, with that ring's outer
		// radius.
		if (buildingOwner.buildingModel.DamageRadius2 > 0) {
			Locator.getEffectSys().playEffect(
				buildingOwner.buildingModel.HitEffect,
				new EffectArgs {
					{EffKey.owner_id, buildingOwner.getID()},
					{EffKey.radius, buildingOwner.buildingModel.DamageRadius2},
					{EffKey.origin_x, target.getCenter().x},
					{EffKey.origin_y, target.getCenter().y},
				}
			);
		}
		if (buildingOwner.buildingModel.DamageRadius3 > 0) {
			Locator.getEffectSys().playEffect(
				buildingOwner.buildingModel.HitEffect,
				new EffectArgs {
					{EffKey.owner_id, buildingOwner.getID()},
					{EffKey.radius, buildingOwner.buildingModel.DamageRadius3},
					{EffKey.origin_x, target.getCenter().x},
					{EffKey.origin_y, target.getCenter().y},
				}
			);
		}
	}
}
