/*
 * Registers and plays building sprite animations that face one fixed direction: each animation
 * name maps to a one-element array, setAnim always plays it as north whatever the building faces,
 * and setActionFrames attaches callbacks to a frame of that single element.
 */
using UnityEngine;

/**
 * 1 animation per tile with always the same direction. Cool units!!
 */
public class BuildingAnimatorSystem : AnimatorSystem
{

    public BuildingAnimatorSystem(Transform spriteTransform)
		: base(spriteTransform)
	{

    }

    public bool loadAnimation(string buildingName_anim, string animStr, SpriteInfo spriteInfo, bool looping
        , float speed = 1.0f, short fps = 60, short actionFrame = -1)
    {
        SpriteAnimation animation = AnimatorSystem.createSpriteAnimation(buildingName_anim, spriteInfo, looping, speed
        , fps, actionFrame);

        SpriteAnimation[] anims = new SpriteAnimation[1];
        anims[0] = animation;

        // A reload under an existing name replaces the array, because Dictionary.Add would throw
        // on a duplicate key.
        if (animations.ContainsKey(animStr))
        {
            animations[animStr] = anims;
        }
        else
        {
            animations.Add(animStr, anims);
        }

        return true;
    }

    public override void setAnim(string animName, int animationMode = 0)
    {
        base.setAnim(animName, Utils.Orientation.Or_N, animationMode);
    }

    /**
     * Anoying code to ensure string-int-methods to access to arrays. Also we need to warranty that
     * each anim have as much frames as orientations
     */
    public void setActionFrames(string animStr, int frame, System.Collections.Generic.IList<System.Action> actions)
    {
        // Replaces the frame's event list outright. It throws if animStr was never loaded or frame
        // is past the last frame.
        animations[animStr][0].keyFrames[frame].events = actions;
    }
}
