/*
 * A unit weapon that destroys its own owner. When ready with shots left, it sends the owner an
 * immediate hit-point message of 99999999 damage, with sender id 0.
 */
using UnityEngine;

//------------------------------------------------------------------------
public class WeaponSuicide : Weapon
{
    public WeaponSuicide(Unit owner, int nShoots, int maxShoots, int damage, float rateOfFire)
        : base((int)TID.TID_WEAPON_MELEE_DEFAULT, nShoots, maxShoots, owner, damage, rateOfFire)
    {
    }

    public override void shootAt(Vector2 pos)
    {
		// This branch neither decrements numShootsLeft nor restarts the weapon's delay.
		if(numShootsRemaining()>0 && isReadyForNextShot())
		{
            var weaponMessageDispatcher = SingletonMono<MessageDispatcher>.Instance;
			//Suicide
            weaponMessageDispatcher.DispatchMsg(0, 0, unitOwner.getID(), 
			EvtaDor.Messages.MessageType.Msg_TakeHitPoints, 99999999);
		}
    }
}
