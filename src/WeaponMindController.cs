/*
 * A unit-owned weapon with int.MaxValue shots that tries to take over its target. Each ready shot
 * spends one shot, restarts the weapon's delay and sends a start-possession message from the owner
 * to its current target. The message carries the unit model's PossesDuration.
 */
using UnityEngine;
using EvtaDor.Messages;
	
	//------------------------------------------------------------------------
public class WeaponMindController : Weapon
{  
	WeaponDesirability.WeaponDesirabilityFunc	desirabilityFunc;
	
	public WeaponMindController(Unit owner) : base (360007, int.MaxValue, int.MaxValue, owner, 0, 0)
	{
        desirabilityFunc = WeaponDesirability.getDesirabilityFunc(TID.TID_WEAPON_MIND_CONTROLLER);
    }
	
	public override void shootAt(Vector2 pos)
    {
		if(numShootsRemaining()>0 && isReadyForNextShot())
		{
			numShootsLeft--;
			UpdateTimeWeaponIsNextAvailable();
	
			 BattleMapGameEntity target = unitOwner.getTargetSys()
				 .getTarget();
            double delay = 0;
			
			//Attempt Possession
            var weaponMessageDispatcher = SingletonMono<MessageDispatcher>.Instance; weaponMessageDispatcher.DispatchMsg(delay, 
				unitOwner.getID(),
				target.getID(), 
				MessageType.Msg_StartPosses,
				unitOwner.unitModel.PossesDuration,true,true 
				);             
		}
    }

    public override float getDesirability(BattleMapGameEntity entity)
    {
		// The score is stored in dLastDesirabilityScore as well as being returned, so the last
		// score can be read later.
		return dLastDesirabilityScore = desirabilityFunc(unitOwner, entity);		
	}	
}
