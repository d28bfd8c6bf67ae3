/*
 * How many units TimeUtils.getTimeString shows: only the largest one, or the largest two.
 */
public enum TIME_CALC_TYPE
{
	TCT_MAX_UNIT,
	TCT_MAX_UNIT_MAX_2
}
