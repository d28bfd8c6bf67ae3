using UnityEngine;

//------------------------------------------------------------------------
public class WeaponRay : Weapon
{  
	AffectPropertiesModel afPModel =  null;
	
	public WeaponRay(Building owner, int nShoots, int maxShoots, int damage, float rateOfFire)
		: base((int)TID.TID_WEAPON_RAY, nShoots, maxShoots, owner, damage, 0, 0, rateOfFire)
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

			BattleMapGameEntity target = buildingOwner.getTargetSys().getTarget();
			EntityBuff eb;
			int sender;
			
			if (isUnit){
				if (afPModel == null){ //get the first element
					afPModel = BaseModel<AffectPropertiesModel>.FindByName(unitOwner.unitModel.AffectProperties, 1);
				}
				eb = new EntityBuff(afPModel, unitOwner.unitModel, unitOwner.getID());
				sender = unitOwner.getID();
			}
			else {
				//Apply Buff to the Target
				if (afPModel == null){ //get the first element
					afPModel = BaseModel<AffectPropertiesModel>.FindByName(buildingOwner.buildingModel.AffectProperties, 1);
				}
				eb = new EntityBuff(afPModel, buildingOwner.buildingModel,   buildingOwner.getID());
				sender = buildingOwner.getID();
			}
			
            SingletonMono<MessageDispatcher>.Instance.DispatchMsg(0.2, sender, target.getID(), 
			EvtaDor.Messages.MessageType.Msg_NewAffectProperties, eb, true, true);				
		
			Locator.getEffectSys().playEffect(buildingOwner.buildingModel.AttackEffect, new EffectArgs{
				{ EffKey.owner_id, sender },
				{ EffKey.target_id, target.getID() }
			});
			
		}	
	}
}
