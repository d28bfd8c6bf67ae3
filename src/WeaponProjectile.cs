using UnityEngine;
using EvtaDor.Messages;

//------------------------------------------------------------------------
public class WeaponProjectile : Weapon
{  
	ProjectileModel projModel;
	WeaponDesirability.WeaponDesirabilityFunc	desirabilityFunc;
	
	//the weapon can be initiated with a limited number of shoots
    public WeaponProjectile(Unit owner, int nShoots, int maxShoots, ProjectileModel projectileModel, int damage)
        : base((int)projectileModel.WeaponTID, nShoots, maxShoots, owner, damage, 0)
    {
		projModel = projectileModel;
        desirabilityFunc = WeaponDesirability.getDesirabilityFunc(projModel.WeaponTID);
    }
	
	public WeaponProjectile(Building owner, ProjectileModel projectileModel, int damage, int damage2, int damage3, float rateOfFire, bool showDamageFloatingNumberOnInpact)
		: base((int)projectileModel.WeaponTID, int.MaxValue, int.MaxValue, owner, damage, damage2, damage3, rateOfFire)
	{
		projModel = projectileModel;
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
			Projectile projectile = null;
			
			if (isUnit){
				tryPreferedTarget(ref damageToApply);
				projectile = unitOwner.battleMap.create(projModel, unitOwner, damageToApply, unitOwner.unitModel.DamageRadius, pos);
				unitOwner.battleMap.add (projectile);
				Locator.getEffectSys().playEffect(unitOwner.unitModel.AttackEffect);
			}
			else {
				projectile = buildingOwner.battleMap.create(projModel, buildingOwner, damageToApply, buildingOwner.buildingModel.DamageRadius, 
															damage2, buildingOwner.buildingModel.DamageRadius2, damage3, buildingOwner.buildingModel.DamageRadius3, pos);
				buildingOwner.battleMap.add (projectile);
				Locator.getEffectSys().playEffect(buildingOwner.buildingModel.AttackEffect);
			}
			
		}	
	}

	// Invoking projectiles shield from a unit with an ability. Invoking projectile has the ability model. Any other projectiles have nulls.
	public override void shootAbilityAt(Vector2 pos, AbilityModel abModel)
	{
		//shootAt is called by the entity
		//The shooting is done manually by the character as oposed to AI where Follow path is used
		if ((numShootsRemaining()>0 && isReadyForNextShot()) || 
          		abModel.OverrideProjectile == false)
		{						
			numShootsLeft--;
			if (abModel.OverrideProjectile){
				UpdateTimeWeaponIsNextAvailable();
			}
			
		    int damageToApply = damage;
			tryPreferedTarget(ref damageToApply);
			Projectile projectile = unitOwner.battleMap.create (projModel, unitOwner, damageToApply, unitOwner.unitModel.DamageRadius, pos, abModel);
			unitOwner.battleMap.add (projectile);
			Locator.getEffectSys().playEffect(unitOwner.unitModel.AttackEffect);
		}	
	}
	
	
	public override float getDesirability(BattleMapGameEntity entity)
	{
		return
			dLastDesirabilityScore =
			(numShootsLeft == 0) ? 0 :
			desirabilityFunc(unitOwner, entity);		
	}
	
	public float getMaxProjectileSpeed() {
		return projModel.Speed;
	}
}
