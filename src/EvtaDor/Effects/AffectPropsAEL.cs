/*
 * Builds Cocos2D action sequences that tint or scale a node for affect effects and end with a
 * caller-supplied callback action. Colour targets come from AEL.colors, indexed by the args'
 * color_id, so AEL.init must have run first. The fading variants tint back to the node's earlier
 * colour, which the caller passes in color_r, color_g and color_b.
 */
using Cocos2D;
using EvtaDor;
using UnityEngine;

namespace EvtaDor.Effects
{
    public static class AffectPropsAEL
    {
        public static CCFiniteTimeAction ogre_stat_boost_scale(EffectArgs args, CCFiniteTimeAction callback)
        {
            // Grows the node by 2% over 0.1 s. The 99999 s delay keeps the callback from firing
            // for the life of any normal match.
            var c1 = new CCScaleBy(0.1f , 1.02f);
            var d1 = new CCDelayTime(99999f);
            var c2 = new CCSequence(c1,d1,callback);
            return c2;
        }
        
        public static CCFiniteTimeAction ogre_stat_boost_color(EffectArgs args, CCFiniteTimeAction callback)
        {
            Color c = AEL.colors[(int)args[EffKey.color_id]];
            var c1 = new CCTintTo(0.8f, c.r, c.g, c.b, 1f);
            return new CCSequence(c1, callback);
        }
        
        public static CCFiniteTimeAction hero_scale(EffectArgs args, CCFiniteTimeAction callback)
        {
            // CCScaleBy multiplies the size, so 1.2 followed by 0.8 leaves the node at 0.96 of its
            // starting size.
            var c1 = new CCScaleBy(0.1f, 1.2f);
            var c2 = new CCScaleBy(0.1f, 0.8f);
            var seq = new CCSequence(c1,c2,callback);
            return seq;
        }
        
        /// <summary>
        /// Snaps instantly to the palette colour with its alpha, holds for args' duration, then
        /// fades back to the old colour over 0.8 s before the callback runs.
        /// </summary>
        public static CCFiniteTimeAction default_duration_color(EffectArgs args, CCFiniteTimeAction callback)
        {
            float duration = args[EffKey.duration];
            float oldR = args[EffKey.color_r];
            float oldG = args[EffKey.color_g];
            float oldB = args[EffKey.color_b];

            Color c = AEL.colors[(int)args[EffKey.color_id]];
            
            var c1 = new CCTintTo(0, c.r, c.g, c.b, c.a);
            var d = new CCDelayTime(duration);
            var c2 = new CCTintTo(0.8f, oldR, oldG, oldB, 1f);
            var seq = new CCSequence(c1,d,c2,callback);
            return seq;
        }
        
        public static CCFiniteTimeAction default_duration_forever_color(EffectArgs args, CCFiniteTimeAction callback)
        {
            Color c = AEL.colors[(int)args[EffKey.color_id]];

            var c1 = new CCTintTo(0, c.r, c.g, c.b, c.a);
            // A float.MaxValue delay means the tint is held for as long as the node runs actions,
            // with the callback queued behind it.
            var d = new CCDelayTime(float.MaxValue);
            var seq = new CCSequence(c1,d,callback);
            return seq;
        }
        
        /// <summary>
        /// A timed pulse: 0.5 s into the palette colour at full alpha, then 0.8 s back to the old
        /// colour.
        /// </summary>
        public static CCFiniteTimeAction default_one_shoot_color(EffectArgs args, CCFiniteTimeAction callback)
        {
            float oldR = args[EffKey.color_r];
            float oldG = args[EffKey.color_g];
            float oldB = args[EffKey.color_b];

            Color c = AEL.colors[(int)args[EffKey.color_id]];
            var c1 = new CCTintTo(0.5f, c.r, c.g, c.b, 1f);
            var c2 = new CCTintTo(0.8f, oldR, oldG, oldB, 1f);
            var seq = new CCSequence(c1,c2,callback);
            return seq;
        }

        /// <summary>
        /// Same as default_one_shoot_color, except the first tint is instant rather than taking 0.5
        /// s.
        /// </summary>
        public static CCFiniteTimeAction default_one_shoot_2_color(EffectArgs args, CCFiniteTimeAction callback)
        {
            float oldR = args[EffKey.color_r];
            float oldG = args[EffKey.color_g];
            float oldB = args[EffKey.color_b];

            Color c = AEL.colors[(int)args[EffKey.color_id]];
            var c1 = new CCTintTo(0, c.r, c.g, c.b, 1f);
            var c2 = new CCTintTo(0.8f, oldR, oldG, oldB, 1f);
            var seq = new CCSequence(c1, c2, callback);
            return seq;
        }
    }
}
