/*
 * Plays named effects and returns an int id, which is the handle later passed to remove, pause,
 * resume or update that one effect; other removal calls act by tag or by name instead.
 */
using UnityEngine;

public interface IEffectSys
{
	int playEffect (string effectName, EffectArgs args = null, bool paused = false);

	bool hasAnyEffect (string effectName);

	void removeEffect (int id, EffectArgs args = null);

	void removeEffectByTag (int tag, EffectArgs args = null);

	void removeAllEffectByName (string name , EffectArgs args = null);

	void removeAllEffects ();

	void updateEffectArgs (int id, EffectArgs args);

	void resumeEffect (int id);

	void pauseEffect (int id);

	/// <summary>
	/// Speed is a byte here, matching getSpeed and ISFX.setSpeed.
	/// </summary>
	void setSpeed (byte speed);

	byte getSpeed ();
}
