/*
 * Wraps another IEffectSys and forwards every call unchanged, except that playEffect drops two
 * named effects. For those two it returns -1 without touching the wrapped system, which is the
 * same id NullEffectM returns when nothing plays.
 */
namespace EvtaDor.Effects
{
	public class BaseEdittingEffectSys : IEffectSys
	{
		private IEffectSys wrapped;

		public BaseEdittingEffectSys(IEffectSys wrapped)
		{
			this.wrapped = wrapped;
		}

		public int playEffect(string effectId, EffectArgs args = null, bool paused = false)
		{
            // Matching is exact and case-sensitive on the effect id string.
            if (effectId == "EXP Gain Effect" || effectId == "TrainingFinished")
            {
                return -1;
            }
			return wrapped.playEffect(effectId, args, paused);
		}

		public bool hasAnyEffect(string effectId)
		{
			return wrapped.hasAnyEffect(effectId);
		}

		public void removeEffect(int id, EffectArgs args = null)
		{
			wrapped.removeEffect(id, args);
		}

		public void removeEffectByTag(int tag, EffectArgs args = null)
		{
			wrapped.removeEffectByTag(tag, args);
		}

		public void removeAllEffectByName(string name, EffectArgs args = null)
		{
			wrapped.removeAllEffectByName(name, args);
		}

		public void removeAllEffects()
		{
			wrapped.removeAllEffects();
		}

		public void updateEffectArgs(int id, EffectArgs args)
		{
			wrapped.updateEffectArgs(id, args);
		}

        public void resumeEffect(int id)
        {
            wrapped.resumeEffect(id);
        }

        public void pauseEffect(int id)
        {
            wrapped.pauseEffect(id);
        }

	    public void setSpeed(byte speed)
	    {
	        wrapped.setSpeed(speed);
	    }

	    public byte getSpeed()
	    {
	        return wrapped.getSpeed();
	    }
	}
}
