/*
 * Updates every registered TargetingSystem whose allowUpdate flag is set, walking the list from
 * the end.
 */
using System.Collections.Generic;

public class TargetingBBU
{
    private IList<TargetingSystem> targSystems;

    static TargetingBBU instance = null;

    /// <summary>
    /// Lazily creates its own object, separate from the one BattleBatchUpdate builds, so systems
    /// registered on one are not updated through the other.
    /// </summary>
    public static TargetingBBU Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new TargetingBBU();
            }
            return instance;
        }
    }

    public TargetingBBU()
    {
        this.targSystems = new List<TargetingSystem>(300);
    }

    /// <summary>
    /// There is no duplicate check, so a system added twice is updated twice.
    /// </summary>
    public void register(TargetingSystem ts)
    {
        this.targSystems.Add(ts);
    }

    public void unRegister(TargetingSystem ts)
    {
        this.targSystems.Remove(ts);
    }

    public void update(float dt)
    {
        int it = this.targSystems.Count;
        // Walking backwards keeps the loop valid if a system unregisters itself during its update.
        while (it-- > 0)
        {
            if (this.targSystems[it].allowUpdate)
            {
                this.targSystems[it].update();
            }
        }
    }

    public void clear()
    {
        this.targSystems.Clear();
    }
}
