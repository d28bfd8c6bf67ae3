/*
 * Shorter forms of TriggerSys.trigger: an action given as an int (with the action data, its level
 * and the amount left out) or as a TAction.
 */
using EvtaDor.Framework.TriggerSys;

public static class TriggerSysExtensions
{
	public static void trigger(this TriggerSys triggerSys, int action, string actionData = "", int actionDataLvl = -1, int amount = 1)
	{
		triggerSys.trigger(action, actionData ?? string.Empty, actionDataLvl, amount);
	}

	public static void trigger(this TriggerSys triggerSys, TAction action, string actionData = "", int actionDataLvl = -1, int amount = 1)
	{
		triggerSys.trigger((int)action, actionData ?? string.Empty, actionDataLvl, amount);
	}
}
