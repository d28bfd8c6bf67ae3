/*
 * Decorates another IEffectSys by writing a Debug.Log line for each call before forwarding it
 * unchanged. Return values come straight from the wrapped system, so logging does not change
 * behaviour. Because it takes any IEffectSys, it can be stacked with BaseEdittingEffectSys or
 * other wrappers in either order.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace EvtaDor.Effects
{
    public class LoggedEffectSys : IEffectSys
    {
        private IEffectSys wrapped;

        public LoggedEffectSys(IEffectSys wrapped)
        {
            this.wrapped = wrapped;
        }

        public int playEffect(string effectId, EffectArgs args = null, bool paused = false)
        {
            // The log line is written before forwarding, so it still appears if the wrapped call
            // then throws.
            log("playEffect: " + effectId);
            return wrapped.playEffect(effectId, args, paused);
        }

        public bool hasAnyEffect(string effectId)
        {
            log("hasAnyEffect: " + effectId);
            return wrapped.hasAnyEffect(effectId);
        }

        public void removeEffect(int id, EffectArgs args = null)
        {
            log("removeEffect: " + id);
            wrapped.removeEffect(id, args);
        }

        public void removeEffectByTag(int tag, EffectArgs args = null)
        {
            log("removeEffectByTag: " + tag);
            wrapped.removeEffectByTag(tag, args);
        }

        public void removeAllEffectByName(string name, EffectArgs args = null)
        {
            log("removeAllEffectByName: " + name);
            wrapped.removeAllEffectByName(name, args);
        }

        public void removeAllEffects()
        {
            log("removeAllEffects");
            wrapped.removeAllEffects();
        }

        public void updateEffectArgs(int id, EffectArgs args)
        {
            // Unlike the calls above, these log only the method name, without the id or args.
            log("updateEffectArgs");
            wrapped.updateEffectArgs(id, args);
        }

        public void resumeEffect(int id)
        {
            log("resumeEffect");
            wrapped.resumeEffect(id);
        }

        public void pauseEffect(int id)
        {
            log("pauseEffect");
            wrapped.pauseEffect(id);
        }

	    public void setSpeed(byte speed)
	    {
	        // The byte is formatted as its decimal number.
	        log("setSpeed " + speed);
	        wrapped.setSpeed(speed);
	    }

	    public byte getSpeed()
	    {
	        log("getSpeed ");
	        return wrapped.getSpeed();
	    }

	    private void log(string msg)
        {
            Debug.Log(msg);
        }
    }
}
