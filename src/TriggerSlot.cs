/*
 * Trigger actions fired by the village buildings (TAction bits, see TriggerSysExtensions).
 */
public static class TriggerSlot
{
	// gold collected from a gold mine; the amount is the gold
	public const int sl_Gold_Changed = (int)TAction.ach_collect_gold;
}
