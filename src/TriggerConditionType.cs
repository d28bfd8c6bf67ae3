/*
 * Trigger actions for the upgrade-like events of the village (TAction bits).
 */
public static class TriggerConditionType
{
	// something was upgraded (a building, or a unit or spell in the research lab)
	public const int Upgrade = (int)TAction.ach_upgrade;
}
