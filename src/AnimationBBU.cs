/*
 * Keeps a list of AnimatorSystem objects that callers add and remove, and either advances them all
 * by one frame's elapsed time or resets them all together.
 */
using System.Collections.Generic;

public class AnimationBBU
{
    private IList<AnimatorSystem> animators;

    public AnimationBBU()
    {
        animators = new List<AnimatorSystem>(300);
    }

    public void register(AnimatorSystem animSys)
    {
        animators.Add(animSys);
    }

    public void unRegister(AnimatorSystem animSys)
    {
        animators.Remove(animSys);
    }

    public void update(float dt)
    {
        int i = animators.Count;
        // Counts down from the last index, so an empty list runs no iterations.
        while (i-- > 0)
        {
            animators[i].update(dt);
        }
    }

    public void resetAnimatorsTime()
    {
        int i = animators.Count;
        while (i-- > 0)
        {
            animators[i].reset();
        }
    }

    public void clear()
    {
        animators.Clear();
    }
}
