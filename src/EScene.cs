/*
 * What a battle-map scene shows: the player's own or another village, a scouted base, an attack or a replay.
 */
public enum EScene
{
	None,
	Village,
	Scout,
	Attack,
	Replay
}
