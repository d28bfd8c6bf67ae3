/*
 * Fires an ability projectile through the owner's weapon system, using the weapon id from the
 * projectile model named by the ability model, and settles its state inside Activate.
 */
using UnityEngine;
namespace EvtaDor.Abilities {
  public class AbilityProjectileComp : AbilityComponent {

    private AbilityWeapon abWeapon;
    private ProjectileModel projModel;

    
    public AbilityProjectileComp(AbilityModel model, AbilityBase parent)
      : base(model, parent) {
      projModel = BaseModel<ProjectileModel>.FindByName(model.Projectile);
    }

    public override void Activate() {
      base.Activate();
      abWeapon = (AbilityWeapon)Parent.Parent.Owner.getWeaponSys().getWeaponFromInventory((int)projModel.WeaponTID);
      abWeapon.setAbility(this);

      // Override mode does not shoot: it sets the weapon's desirability score for its next shot to
      // the maximum and completes.
      if (model.OverrideProjectile) {
        abWeapon.setNextDesirabilityScoreForNextShootToMax();
        State = AbilityBase.EState.Completed;
        Locator.getEffectSys().playEffect(model.ApplyEffect);
      } else {
        var weaponSys = Parent.Parent.Owner.getWeaponSys();
       weaponSys.changeWeapon((int)projModel.WeaponTID);
        if (weaponSys.takeAimAndShoot()) {
          State = AbilityBase.EState.Completed;
          Locator.getEffectSys().playEffect(model.ApplyEffect);
        } else {
          // A failed aim-and-shoot leaves the component Inactive and plays no effect.
          State = AbilityBase.EState.Inactive;
        }
      }
      
    }


    public override AbilityBase.EState UpdateAbility() {
      return State;
    }

  }
}
