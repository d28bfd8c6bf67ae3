/*
 * The places of a finished tournament that earn gems. Tournament positions are counted from 0,
 * so the first place is 0 (shown as "#1").
 */
public enum TournamentFinishedPosition
{
	FIRST = 0,
	SECOND = 1,
	THIRD = 2
}
