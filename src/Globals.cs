/*
 * Fixed numbers shared by the models.
 */
public static class Globals
{
	public const int SECONDS_IN_HOUR = 3600;
}
