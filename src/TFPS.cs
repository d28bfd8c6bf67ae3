/*
 * Replay speeds: the value is the fastest play-forward factor of a Media running at 60 steps a
 * second (its speed doubles 1, 2, 4 and wraps back to 1).
 */
public enum TFPS : byte
{
	FPS60_3 = 4
}
