/// <summary>
/// Effect-properties contract exposing apply-once, additive and reset-on-finish flags, delay and
/// buff timings, and preferred-target checks and multiplier.
/// </summary>
public interface IAffectProps
{
	bool applyOnce ();
	bool additiveAffectProps ();
	bool resetPropsOnFinish ();
	
	float getDelay ();
	float getBuffTime ();
	float getBufftimeTargetPerSec ();
	
	bool IsPreferedTarget (string name);
	int PreferedTargetMult ();
}
