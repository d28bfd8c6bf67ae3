/*
 * Builds sprite animations from the frame names listed in a SpriteInfo and keeps them in a static
 * cache. The first request for a key loads the sprites from the shared Prot2DSpriteCache. Later
 * requests for the same key get a clone of the cached animation.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpriteAnimationFactory
{
    /// <summary>
    /// Shared by every caller for the life of the process and never cleared. It is keyed by the
    /// full name, level suffix included.
    /// </summary>
    private static Dictionary<string, SpriteAnimation> SPRITE_ANIM_CACHE = new Dictionary<string, SpriteAnimation>(10);

    public static SpriteAnimation create(string unitName_anim_lvl, SpriteInfo spriteInfo, bool looping, float speed = 1.0f
      , short fps = 60, short actionFrame = -1)
    {
        SpriteAnimation a = null;
        if(SPRITE_ANIM_CACHE.TryGetValue(unitName_anim_lvl, out a))
        {
            a = a.clone();
        }
        else
        {
            a = SpriteAnimationFactory.createSpriteAnimation(unitName_anim_lvl, spriteInfo, looping, speed
            , fps, actionFrame);
            if(a != null)
                SPRITE_ANIM_CACHE.Add(unitName_anim_lvl, a);
        }

        return a;
    }

    private static SpriteAnimation createSpriteAnimation(string entityName_anim_lvlx, SpriteInfo spriteInfo, bool looping
        , float speed = 1.0f, short fps = 60, short actionFrame = -1)
    {
        SpriteInfo.AnimationInfo animInfo;
        // Tries the exact key first. It then replaces the key's last four characters with "lvl1",
        // so "X_attack_lvl3" falls back to "X_attack_lvl1" art. The key must be at least four
        // characters long or the Append throws.
        if((spriteInfo.animationsDic.TryGetValue(entityName_anim_lvlx, out animInfo)
            || spriteInfo.animationsDic.TryGetValue(Utils.Clear(Utils.sharedSB).Append(entityName_anim_lvlx, 0, entityName_anim_lvlx.Length-4)
            .Append("lvl1").ToString(), out animInfo)))
        {
            string[] animNames = animInfo.animFrameNames;

            Prot2DSpriteCache cache = SpriteCache<Prot2DSpriteCache>.Instance;
            UnityEngine.Sprite[] frames = new Sprite[animNames.Length];
            for (int i = 0; i < animNames.Length; i++)
            {
                frames[i] = cache.spriteFrameByName(animNames[i], spriteInfo.virtualName);
            }

            return new SpriteAnimation(frames, looping, speed, fps, actionFrame);
        }   

        // Reached only when neither key exists.
        return null;
    }
}
