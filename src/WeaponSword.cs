/*
 * A melee weapon for units. Each ready strike spends a shot, restarts the delay and lets
 * tryPreferedTarget adjust the damage. It then sends immediate hit-point damage to the current
 * target if there is one. The attack and hit effects play either way.
 */
using UnityEngine;

//------------------------------------------------------------------------
public class WeaponSword : Weapon
{
    public WeaponSword(Unit owner, int nShoots, int maxShoots, int damage, float rateOfFire)
        : base((int)TID.TID_WEAPON_MELEE_DEFAULT, nShoots, maxShoots, owner, damage, rateOfFire)
    {
    }

    public override void shootAt(Vector2 pos)
    {
		if(numShootsRemaining()>0 && isReadyForNextShot())
		{
			numShootsLeft--;
			UpdateTimeWeaponIsNextAvailable();
			int damageToApply = damage;
			tryPreferedTarget(ref damageToApply);

			// The target is read after the delay restarts, so a strike with no target still uses
			// up the shot.
			var target = unitOwner.getTargetSys().getTarget();

			//if the target is valid
			if (target != null)
			{
                SingletonMono<MessageDispatcher>.Instance.
				DispatchMsg(0, 
					unitOwner.getID(),
					target.getID(), 
					EvtaDor.Messages.MessageType.Msg_TakeHitPoints,
					damageToApply
				);			
			}

			Locator.getEffectSys().playEffect(unitOwner.unitModel.AttackEffect);
			Locator.getEffectSys().playEffect(unitOwner.unitModel.HitEffect);
		}
    }

    //the desirability of using the sword is high so that a melee bot will use it
    public override double getDesirability(double DistToTarget)
    {
        // The score is constant and ignores DistToTarget, so the sword rates the same at any
        // range.
        return 90;
    }

    /// <summary>
    /// The empty body replaces the base set-up, so nothing runs here for this weapon.
    /// </summary>
    protected override void initializeFuzzyModule()
    {
    }

	public override void render()
	{
		// Only the base rendering runs; this override adds nothing of its own.
		base.render();
	}
}
