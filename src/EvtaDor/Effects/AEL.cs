/*
 * Holds the shared lookup data for effect visuals. It maps circle effects to their duration, end
 * effect and tint, and maps "__color" and "__scale" keys to action builders in AffectPropsAEL. It
 * also keeps per-flag palettes of colours and scales indexed by bit position. init must run before
 * any palette or lookup method is used, because colors, scales and both flag dictionaries stay
 * null until then. The flag helpers treat an int as a bit set in which bit i selects palette entry
 * i.
 */
using Cocos2D;
using EvtaDor;
using System.Collections.Generic;
using UnityEngine;

namespace EvtaDor.Effects
{
    public static class AEL
    {
        /// <summary>
        /// Settings for a plain circle effect: how long it lasts, which effect key ends it, and the
        /// tint to draw it with.
        /// </summary>
        public struct StaticCircleProps
        {
            public float duration;
            public EffKey endEff;
            public Color c;

            public StaticCircleProps (float duration, EffKey endEff, Color c)
            {
                this.duration = duration;
                this.endEff = endEff;
                this.c = c;
            }
        }

        /// <summary>
        /// Builds the visual action for an affect property and appends the given callback so that
        /// it runs after the visual finishes.
        /// </summary>
        public delegate CCFiniteTimeAction AffectPropsMatchMethod(EffectArgs args, CCFiniteTimeAction callback);

        /// <summary>
        /// Maps an ActionFlags name to its single-bit int value. It is filled by init.
        /// </summary>
        private static Dictionary<string, int> stringToFlagEnum;
        /// <summary>
        /// Maps a flag value to its bit position, which is the index into colors and scales. It is
        /// filled by init.
        /// </summary>
        private static Dictionary<int, int> flagToEnumIndex;

        /// <summary>
        /// Indexed by bit position. Entry i is the tint for the flag 1 &lt;&lt; i, and the default
        /// Color entries are fully transparent black.
        /// </summary>
        public static Color[] colors;
        /// <summary>
        /// Indexed by bit position, like colors. Most entries are 1. Index 20 is 1.5, and indices
        /// 29, 30 and 32 are 0.
        /// </summary>
        public static float[] scales;
        /// <summary>
        /// Effect names found here are drawn by EffectMaster as a generic round circle, unless
        /// EffectMaster's own handler table already claims the name.
        /// </summary>
        public static Dictionary<string, StaticCircleProps> circleEffects = new Dictionary<string, StaticCircleProps>
        {
            {"dogs_predeploy", new StaticCircleProps(1f, EffKey.fade_out, Color.yellow)},
            {"empower_predeploy", new StaticCircleProps(1f, EffKey.fade_out, new Color(0, 0, 1, 0.5f))},
            {"atk_building_deploy", new StaticCircleProps(0f, EffKey.blink, new Color(0.7f, 0.5f, 0.8f, 0.3f))},
            {"demon_gate_predeploy", new StaticCircleProps(1f, EffKey.fade_out, new Color(1, 0, 0, 0.5f))},
            {"resurrection_predeploy", new StaticCircleProps(1f, EffKey.fade_out, Color.yellow)},
            {"smoke_deploy", new StaticCircleProps(0f, EffKey.blink, ColorExtensions.SmokeColorSpell)},
            {"die_for_mana_predeploy", new StaticCircleProps(1f, EffKey.fade_out, ColorExtensions.DieForManaSpell)},
            {"chicken_trap_explosion", new StaticCircleProps(0.2f, EffKey.fade_out, new Color(1f, 0f, 0f, 0.7f))},
            {"freeze_trap_explosion", new StaticCircleProps(0.2f, EffKey.fade_out, new Color(1f, 0f, 0f, 0.5f))},
            {"poison_tower_explosion", new StaticCircleProps(0.2f, EffKey.fade_out, new Color(0.87f, 0.588f, 1f, 0.5f))}, 
            {"druid_heal_area", new StaticCircleProps(0.2f, EffKey.fade_out, new Color(0f, 0.5f, 0f, 0.5f))},
            {"round_explosion", new StaticCircleProps(0.2f, EffKey.fade_out, new Color(1f, 0f, 0f, 0.3f))},
            {"divine_heal_start", new StaticCircleProps(0.2f, EffKey.fade_out,new Color(0f, 1f, 0f, 0.2f))},
            {"healing_rain", new StaticCircleProps(0f, EffKey.none, new Color(0f, 1f, 0f, 0.2f))},
            {"healing_rain_end", new StaticCircleProps(0.5f, EffKey.fade_out, new Color(0f, 1f, 0f, 0.2f))},
            {"justice_of_light_start", new StaticCircleProps(0.2f, EffKey.fade_out, new Color(0, 0, 1f, 0.5f))},
            {"night_walk_start", new StaticCircleProps(0.2f, EffKey.fade_out, ColorExtensions.SmokeColor)},
            {"earth_fury_start", new StaticCircleProps(0.2f, EffKey.fade_out, new Color(0.545f, 0.271f, 0.075f, 0.6f))},
            {"snow_storm_start", new StaticCircleProps(0f, EffKey.blink,new Color(0f, 1f, 1, 0.2f))},
            {"snow_storm", new StaticCircleProps(0f, EffKey.blink, new Color(0f, 1f, 1, 0.2f))},
            {"reaper_slice", new StaticCircleProps(0.2f, EffKey.fade_out, new Color(1f, 1f, 1, 0.2f))}
        };
        /// <summary>
        /// Keys are an affect name plus a "__color" or "__scale" suffix. Each value decides whether
        /// the tint fades back, holds for a duration, or holds with no end.
        /// </summary>
        public static Dictionary<string, AffectPropsMatchMethod> affectPropsMatch = new Dictionary<string, AffectPropsMatchMethod>
        {
            {"spell_heal__color", AffectPropsAEL.default_one_shoot_color},
            {"spell_resurrection__color", AffectPropsAEL.default_one_shoot_color},
            {"gettingPosses__color", AffectPropsAEL.default_one_shoot_color},
            {"possesed__color", AffectPropsAEL.default_one_shoot_color},
            {"spell_empower__color", AffectPropsAEL.default_duration_color},
            {"poison__color", AffectPropsAEL.default_one_shoot_color},
            {"slow__color", AffectPropsAEL.default_one_shoot_color},
            {"spell_smoke__color", AffectPropsAEL.default_duration_forever_color},
            {"boosted__color", AffectPropsAEL.default_one_shoot_color},
            {"jump__color", AffectPropsAEL.default_one_shoot_color},
            {"selected__color", AffectPropsAEL.default_one_shoot_color},
            {"palading_area_heal__color", AffectPropsAEL.default_one_shoot_color},
            {"paladin_self_buff__color", AffectPropsAEL.default_duration_color},
            {"ogre_stat_boost__color", AffectPropsAEL.default_one_shoot_color},
            {"ogre_stat_boost__scale", AffectPropsAEL.ogre_stat_boost_scale},
            {"goblin_fuse_trigger__color", AffectPropsAEL.default_one_shoot_color},
            {"goblin_fuse_trigger_timer__color", AffectPropsAEL.default_one_shoot_color},
            {"golem_snowstormslow__color", AffectPropsAEL.default_one_shoot_color},
            {"golem_freeze__color", AffectPropsAEL.default_duration_color},
            {"rinho_force__color", AffectPropsAEL.default_duration_color},
            {"ogre_stat_multiply__color", AffectPropsAEL.default_duration_color},
            {"beast_hunter_amplify_damage__color", AffectPropsAEL.default_duration_color},
            {"thorn_tree_self_heal__color", AffectPropsAEL.default_one_shoot_color},
            {"thorn_tree_reflect_damage__color", AffectPropsAEL.default_one_shoot_color},
            {"huntress_focus__color", AffectPropsAEL.default_one_shoot_color},
            {"huntress_stealth_buff__color", AffectPropsAEL.default_duration_color},
            {"shaman_healing_rain__color", AffectPropsAEL.default_one_shoot_color},
            {"shaman_healing_rain_inc__color", AffectPropsAEL.default_one_shoot_color},
            {"hero_scale__scale", AffectPropsAEL.hero_scale},
            {"imps_clone__color", AffectPropsAEL.default_duration_color}
        };

        /// <summary>
        /// Fills both flag dictionaries and both palettes. Calling it again rebuilds them from
        /// scratch.
        /// </summary>
        public static void init()
        {
            int length = 33;
            flagToEnumIndex = new Dictionary<int, int>(length);

            for (int i = 0; i < length; i++)
            {
                // Index 0 stands for "no flag" (value 0), so it is special-cased rather than
                // mapped to 1 << 0.
                ActionFlags flag = (ActionFlags)(i == 0 ? 0 : (1 << i));
                flagToEnumIndex[(int)flag] = i;
            }

            // Must stay aligned by position with scales and with the ActionFlags bit order, since
            // both palettes are read with the same index.
            colors = new[]
                     {
                         new Color(), Color.green, ColorExtensions.ReviveColor,
                         ColorExtensions.GettingPossesedColor, ColorExtensions.PossesedColor, new Color(0, 1f, 1f, 1),
                         ColorExtensions.PoisonColor, ColorExtensions.SlowColor, ColorExtensions.SmokeColor,
                         ColorExtensions.DefBuildingBoostedColor, new Color(), new Color(), Color.green,
                         ColorExtensions.RageColor, ColorExtensions.RageColor, Color.red,
                         ColorExtensions.SmokeColor, Color.cyan, Color.red, new Color(1f, 0.271f, 0, 1f),
                         new Color(0.5f, 0.5f, 0.5f, 1f), Color.red,ColorExtensions.RageColor, Color.cyan,
                         ColorExtensions.RageColor, new Color(0f, 1f, 1f, 0.2f), Color.green, Color.green,Color.white,
                         new Color(), new Color(), new Color(), new Color()
                     };

            scales = new[]
                     {
                         1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1.5f, 1f, 1f,
                         1f, 1f, 1f,1f,1f,1f, 0f, 0f, 1f, 0f
                     };

            int stringToFlagLength = length;
            stringToFlagEnum = new Dictionary<string, int>(stringToFlagLength);
            for (int i = 0; i < stringToFlagLength; i++)
            {
                // Keys use the enum's ToString name, so strToEnumFlag expects those exact names
                // and throws KeyNotFoundException for any other string.
                ActionFlags flag = (ActionFlags)(1 << i);
                stringToFlagEnum[flag.ToString()] = (int)flag;
            }
        }

        public static int flagToEnumIdx(int flag) { return flagToEnumIndex[flag]; }

        public static int strToEnumFlag(string flagStr) { return stringToFlagEnum[flagStr]; }

        /// <summary>
        /// Returns the colour of the lowest set bit from position 1 upward. For example, flags = 6
        /// (bits 1 and 2) matches i = 1 and returns Color.green. Zero or negative flags return
        /// opaque white.
        /// </summary>
        public static Color getActionColor(int flags)
        {
            if (flags > 0)
            {
                int len = colors.Length;
                // Starts at 1, so bit 0 alone never selects a palette colour.
                for (int i = 1; i < len; i++)
                {
                    if (isActionOn(1 << i, flags))
                        return colors[i];
                }
            }

            return new Color(1,1,1);
        }

        /// <summary>
        /// Uses the same lowest-set-bit rule as getActionColor, but has no positive check. For
        /// example, flags = 1 &lt;&lt; 20 returns 1.5, and flags with no matching bit return 1.
        /// </summary>
        public static float getActionScale(int flags)
        {
            int len = scales.Length;
            for (int i = 1; i < len; i++)
            {
                if (isActionOn(1 << i, flags))
                    return scales[i];
            }

            return 1;
        }

        /// <summary>
        /// True only when every bit of bt is set in flags. A combined mask therefore needs all of
        /// its bits, not just one.
        /// </summary>
        public static bool isActionOn(ActionFlags bt, int flags)
        {
            return (flags & (int)bt) == (int)bt;
        }

        public static bool isActionOn(int bt, int flags)
        {
            return (flags & bt) == bt;
        }

        /// <summary>
        /// The parameter is a copy, so the caller must store the returned value for the bit to
        /// stick.
        /// </summary>
        public static int setActionOn(ActionFlags action, int flags)
        {
            return flags |= (int)action;
        }

        public static int setActionOff(ActionFlags action, int flags)
        {
            return flags &= ~(int)action;
        }
    }
}
