/*
 * Keeps a list of SensorMemory objects and, on each update, refreshes vision only for those whose
 * allowUpdate flag is set.
 */
using System.Collections.Generic;

public class SensorMemoryBBU
{
    private IList<SensorMemory> sensorMemories;
    
    public SensorMemoryBBU()
    {
        // Starts with room for 300 entries; the list grows beyond that as needed.
        this.sensorMemories = new List<SensorMemory>(300);
    }

    /// <summary>
    /// There is no duplicate check, so an object added twice is refreshed twice per update.
    /// </summary>
    public void register(SensorMemory sm)
    {
        this.sensorMemories.Add(sm);
    }

    public void unRegister(SensorMemory sm)
    {
        this.sensorMemories.Remove(sm);
    }

    public void update(float dt)
    {
        int it = this.sensorMemories.Count;
        // Walking from the end lets an entry remove itself during its refresh without skipping any
        // entry still to be visited.
        while(it-- > 0)
        {
            //humans and pvpdummy dont need to run, maybe in the future will warning
            if (this.sensorMemories[it].allowUpdate)
            {
                this.sensorMemories[it].updateVision();
            }
        }
    }

    public void clear()
    {
        this.sensorMemories.Clear();
    }
}
