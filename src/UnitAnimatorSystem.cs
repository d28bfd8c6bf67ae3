/*
 * Loads and controls per-direction sprite animations for battle units. loadAnimations builds
 * export names with level suffixes from the unit's animation models and fills one array per
 * animation name, indexed by the Orientation value. loadEvents then hooks a handler onto the
 * attack animation's action frame in every direction, so it must run after loadAnimations. The
 * remaining accessors index the same arrays by name and orientation and throw if either was never
 * loaded. Only the five directions from north round to south through east are filled.
 */
using UnityEngine;
using System.Collections.Generic;
using Prot2D.Replay;
using Prot2D.MemStream;

public class UnitAnimatorSystem : AnimatorSystem
{
    public static readonly string[] CHAR_ANIMS = new string[] { "walk", "attack", "die", "idle", "death", "ability" };

    /// <summary>
    /// Only these five slots of each eight-slot array are filled by this class. The other slots
    /// stay null.
    /// </summary>
    public static readonly Utils.Orientation[] CHAR_ORIENTATIONS = new Utils.Orientation[]
    {
        Utils.Orientation.Or_N, Utils.Orientation.Or_NE, Utils.Orientation.Or_E, Utils.Orientation.Or_SE
        , Utils.Orientation.Or_S
    };

    public UnitAnimatorSystem(Transform spriteTransform)
        : base (spriteTransform)
    {

    }

    //sets the starting orientation east
    public bool init(BattleMapGameEntity owner)
    {
        base.init(owner);
        // Overrides whatever orientation base.init left, so units start facing east.
        orientation = Utils.Orientation.Or_E;

        return true;
    }

    public bool loadEvents(UnitModel unitModel, System.Action handler)
    {
        // Requires an attack animation model for the unit, because its ActionFrame is read
        // unguarded below.
        AnimationModel animModel = AnimationModel.findByProperty("Name", unitModel.Name + "_attack",1);    

        for (int i = 0; i < CHAR_ORIENTATIONS.Length; i++)
        {
            // The handler is registered in every stored direction, so it fires whichever way the
            // unit faces. Calling loadEvents twice adds a second handler per frame and logs an
            // error.
            addCallBackEvent("attack", CHAR_ORIENTATIONS[i], animModel.ActionFrame, handler);
        }

        return true;
    }

    /**
     * this code is so much if-code cause the asset has not a standard code, while other
     * assets of the same type can have it. So we still very Hard-Coded here but at least
     * we drop 1 class per character, we can use this code for all.
     */
    public bool loadAnimations(UnitModel unitModel)
    {
        string unitName_anim_lvl; 
        SpriteInfo spriteInfo = SpriteCache<Prot2DSpriteCache>.Instance.spriteInfo(unitModel.ExportNameBaseTarget);

        for (int i = 0; i < CHAR_ANIMS.Length; i++)
        {
            // "death" is never loaded, and animations without a model are skipped silently.
            if(CHAR_ANIMS[i] == "death") continue;
            AnimationModel animModel = AnimationModel.findByProperty("Name", unitModel.Name +"_" + CHAR_ANIMS[i],1);
            if(animModel == null) continue;
            // An AnimationLevel of 0 is treated as level 1 when indexing Utils.stringsFrom0ToXXX.
            string animationLevel = Utils.stringsFrom0ToXXX[(unitModel.AnimationLevel == 0) ? 1 : unitModel.AnimationLevel];

            // The shared StringBuilder must be emptied before each name is built. ToString copies
            // the text, so later resets do not change names already built.
            Utils.sharedSB.Length = 0;
            // These animations use one export for all five directions: ExportName + "_lvl" + level
            // is loaded into each slot.
            if (CHAR_ANIMS[i].Equals("attack") || CHAR_ANIMS[i].Equals("die") || CHAR_ANIMS[i].Equals("ability"))
            {
                unitName_anim_lvl = Utils.sharedSB.Append(animModel.ExportName).Append("_lvl").Append(animationLevel)
                    .ToString();

                for (int j = 0; j < CHAR_ORIENTATIONS.Length; j++)
                {
                    loadAnimation(unitName_anim_lvl, CHAR_ANIMS[i], spriteInfo, animModel.Looping, CHAR_ORIENTATIONS[j], 8);
                }
                
            }
            else
            {
                // Walk and idle have three exports: "_n_lvl" serves N and NE, "_e_lvl" serves E,
                // and "_s_lvl" serves SE and S. Because of the factory cache, the second load of
                // each pair is a clone of the first.
                unitName_anim_lvl = Utils.sharedSB.Append(animModel.ExportName).Append("_n_lvl")
                    .Append(animationLevel).ToString();
                loadAnimation(unitName_anim_lvl, CHAR_ANIMS[i], spriteInfo, animModel.Looping, Utils.Orientation.Or_N, 8);
                loadAnimation(unitName_anim_lvl, CHAR_ANIMS[i], spriteInfo, animModel.Looping, Utils.Orientation.Or_NE, 8);

                Utils.sharedSB.Length = 0;
                unitName_anim_lvl = Utils.sharedSB.Append(animModel.ExportName).Append("_e_lvl").Append(animationLevel)
                    .ToString();
                loadAnimation(unitName_anim_lvl, CHAR_ANIMS[i], spriteInfo, animModel.Looping, Utils.Orientation.Or_E, 8);

                Utils.sharedSB.Length = 0;
                unitName_anim_lvl = Utils.sharedSB.Append(animModel.ExportName).Append("_s_lvl").Append(animationLevel)
                    .ToString();
                loadAnimation(unitName_anim_lvl, CHAR_ANIMS[i], spriteInfo, animModel.Looping, Utils.Orientation.Or_SE, 8);
                loadAnimation(unitName_anim_lvl, CHAR_ANIMS[i], spriteInfo, animModel.Looping, Utils.Orientation.Or_S, 8);
            }
        }

        return true;
    }
    
    /**
     * Anoying code to ensure string-int-methods to access to arrays. Also we need to warranty that
     * each anim have as much frames as orientations
     */
    public bool loadAnimation(string unitName_anim_lvl, string animStr, SpriteInfo spriteInfo, bool looping
        , Utils.Orientation or, int numOrientations)
    {
        // The speed, fps and action frame are fixed here, so every unit animation starts at 0.2
        // speed and 60 fps whatever the model says.
        SpriteAnimation aux = SpriteAnimationFactory.create(unitName_anim_lvl, spriteInfo, looping, 0.2f
            , 60, -1);

        SpriteAnimation[] anims;

        // The first load for a name allocates numOrientations slots. Later loads reuse that array,
        // ignore numOrientations, and must use an orientation below its length. A null from the
        // factory is stored as is.
        if (animations.TryGetValue(animStr, out anims))
        {
            anims[(int)or] = aux;
        }
        else
        {
            anims = new SpriteAnimation[numOrientations];
            anims[(int)or] = aux;
            animations.Add(animStr, anims);
        }

        return true;
    }

    /**
    * Anoying code to ensure string-int-methods to access to arrays. Also we need to warranty that
    * each anim have as much frames as orientations
    */
    public void addCallBackEvent(string animStr, Utils.Orientation or, int frame, System.Action action)
    {
        // Throws KeyNotFoundException for an unloaded name, and fails if that direction slot is
        // null or frame is out of range.
        SpriteAnimation.KeyFrame[] keyFrames = animations[animStr][(int)or].keyFrames;
       
        if(keyFrames[frame].events == null)
        {
            keyFrames[frame].events = new List<System.Action>(1);
        }
        // Appends rather than replaces, unlike the building version.
        keyFrames[frame].events.Add(action);

        // Both handlers are kept; the duplicate is only logged.
        if (keyFrames[frame].events.Count > 1)
        {
            Debug.LogError("MULTIPLE SCRIPS REPEATED");
        }     
    }

    /**
     * Anoying code to ensure string-int-methods to access to arrays. Also we need to warranty that
     * each anim have as much frames as orientations
     */
    public int getNumFrames(string animStr, Utils.Orientation or)
    {
        return animations[animStr][(int)or].keyFrames.Length;
    }

    /**
    * Anoying code to ensure string-int-methods to access to arrays. Also we need to warranty that
    * each anim have as much frames as orientations
    */
    public float getAnimDurationSec(string animName, Utils.Orientation or)
    {
        // Divides by the animator-wide speed field, not the per-animation speed. For example, a
        // duration of 2 at speed 0.5 gives 4 seconds, and a speed of 0 gives infinity.
        return animations[animName][(int)or].getDuration() * 1.0f / speed;
    }

    /**
    * Anoying code to ensure string-int-methods to access to arrays. Also we need to warranty that
    * each anim have as much frames as orientations
    */
    public float getAnimDurationUntilFrame(short frame, string animName, Utils.Orientation or)
    {
        // Same scaling as getAnimDurationSec, but only counts time up to the given frame.
        return animations[animName][(int)or].getDurationUntil(frame) * 1.0f / speed;
    }

    /**
    * Anoying code to ensure string-int-methods to access to arrays. Also we need to warranty that
    * each anim have as much frames as orientations
    */
    public float getAnimSpeed(string animName, Utils.Orientation or)
    {
        // Returns the animation's own speed, which is separate from the animator-wide speed used
        // for durations.
        return animations[animName][(int)or].getSpeed();
    }

    /**
    * Anoying code to ensure string-int-methods to access to arrays. Also we need to warranty that
    * each anim have as much frames as orientations
    */
    public void setAnimSpeed(float speed, string animName, Utils.Orientation or)
    {
        // Affects only one direction; setAnimSpeedAllOr covers all five stored ones.
        animations[animName][(int)or].setSpeed(speed);
    }

    /**
     * Anoying code to ensure string-int-methods to access to arrays. Also we need to warranty that
     * each anim have as much frames as orientations
     */
    public void setAnimSpeedAllOr(float speed, string animName)
    {
        for (int i = 0; i < CHAR_ORIENTATIONS.Length; i++)
        {
            animations[animName][(int)(CHAR_ORIENTATIONS[i])].setSpeed(speed);
        }
    }
}
