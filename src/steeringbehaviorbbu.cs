/*
 * Steps every registered SteeringBehavior2 by the frame time on each update, walking the list from
 * the end.
 */
using System.Collections.Generic;

public class SteeringBehaviorBBU
{
    private IList<SteeringBehavior2> steeringB;

    static SteeringBehaviorBBU instance = null;

    /// <summary>
    /// Lazily creates its own object, separate from the one BattleBatchUpdate builds, so entries
    /// registered on one are not stepped by the other's update.
    /// </summary>
    public static SteeringBehaviorBBU Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new SteeringBehaviorBBU();
            }
            return instance;
        }
    }

    public SteeringBehaviorBBU()
    {
        this.steeringB = new List<SteeringBehavior2>(300);
    }

    public void register(SteeringBehavior2 st)
    {
        this.steeringB.Add(st);
    }

    public void unRegister(SteeringBehavior2 st)
    {
        this.steeringB.Remove(st);
    }

    public void update(float dt)
    {
        int it = this.steeringB.Count;
        // Walking backwards keeps the loop valid if a behavior unregisters itself during its step.
        while (it-- > 0)
        {
            this.steeringB[it].step(dt);
        }
    }

    public void clear()
    {
        this.steeringB.Clear();
    }

}
