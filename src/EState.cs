/*
 * The state of a running effect and of each of its components (SXEffect, SXEffectComponent and
 * the Visual/Particle/Sound components): running, paused, or completed (then it is removed and
 * its component goes back to its pool).
 */
public enum EState
{
	Running,
	Paused,
	Completed
}
