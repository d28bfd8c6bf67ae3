/*
 * An IEffectSys that does nothing. playEffect returns -1 as the id of an effect that never plays,
 * hasAnyEffect reports false, the remove, update, pause and speed calls are ignored, and getSpeed
 * reports byte.MaxValue.
 */
namespace EvtaDor.Effects
{
    public class NullEffectM : IEffectSys
    {
        public int playEffect(string effectId, EffectArgs args = null, bool paused = false)
        {
            return -1;
        }

        public bool hasAnyEffect(string effectId)
        {
            return false;
        }

        public void removeEffect(int id, EffectArgs args = null)
        {
            
        }

        public void removeEffectByTag(int tag, EffectArgs args = null)
        {
            
        }

        public void removeAllEffectByName(string name, EffectArgs args = null)
        {
            
        }

        public void removeAllEffects()
        {
            
        }

        public void updateEffectArgs(int id, EffectArgs args)
        {
            
        }

        public void resumeEffect(int id)
        {
            
        }

        public void pauseEffect(int id)
        {
            
        }

        public void setSpeed(byte speed)
        {
            
        }

        public byte getSpeed()
        {
            // Reports the highest byte value, since no speed is ever stored.
            return byte.MaxValue;
        }
    }
}
