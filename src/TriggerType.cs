/*
 * Trigger actions about the player's own progress. They use bits above the TAction ones, so that
 * no achievement or battle condition takes them for its own.
 */
public static class TriggerType
{
	// the player reached a level; the value is the level
	public const int PlayerXPLevel = 1 << 28;
	// one of the player's counted properties changed
	public const int NumPropertyCondition = 1 << 29;
}
