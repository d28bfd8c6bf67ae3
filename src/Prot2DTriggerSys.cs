/*
 * Feeds player level changes into the trigger system: for the main player, each level change fires
 * the XP-level and property-condition triggers, and the constructor fires them once for the
 * current level.
 */
using UnityEngine;
using EvtaDor.Framework.TriggerSys;

public class Prot2DTriggerSys : EvtaDor.Framework.TriggerSys.TriggerSys
{
	
	private Player p;
	
	public Prot2DTriggerSys(Player p) : base ()
	{
		this.p = p;
		if (p.isMainPlayer()) 
		{
			p.getPlayerInfo().OnPlayerLevelChanged += new PlayerInfo.PlayerLevelUp(onPlayerLevelChanged);
			onPlayerLevelChanged(p.getPlayerInfo().getPlayerLevel());
		}				
	}
	
	private void onPlayerLevelChanged(int level)
	{
		trigger (TriggerType.PlayerXPLevel, string.Empty, -1, level);
		trigger (TriggerType.NumPropertyCondition, string.Empty, -1, 1);
	}
		
	public override void dispose ()
	{
		base.dispose ();
		// A new delegate for the same method and target removes the earlier subscription.
		p.getPlayerInfo().OnPlayerLevelChanged -= new PlayerInfo.PlayerLevelUp(onPlayerLevelChanged);
	}	
}
