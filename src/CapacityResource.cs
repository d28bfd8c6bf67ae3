/*
 * Holds a capacity value and its maximum as ObscuredInt fields. take and add clamp the result to
 * the range 0 to maxCapacity, while setCapacity and setMaxCapacity store their values without any
 * clamping.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class CapacityResource
{
    private ObscuredInt capacity;
    private ObscuredInt maxCapacity;
    //------------------------------------------------------------------------
    public CapacityResource(int maxCapacity)
    {
        this.maxCapacity = maxCapacity;
    }
    //------------------------------------------------------------------------
    public int getCapacity()
    {
        return capacity;
    }
    //------------------------------------------------------------------------
    public void setCapacity(int cap)
    {
        this.capacity = cap;
    }
    //------------------------------------------------------------------------
    public void clear()
    {
        capacity = 0;
    }
    //------------------------------------------------------------------------
    public int getMaxCapacity()
    {
        return maxCapacity;
    }
    //------------------------------------------------------------------------
    public void setMaxCapacity(int newMaxCapacity)
    {
        maxCapacity = newMaxCapacity;
    }
    //------------------------------------------------------------------------
    public bool isFull()
    {
        // Uses exact equality, so a capacity set above the maximum through setCapacity does not
        // count as full.
        return capacity == maxCapacity;
    }
    //------------------------------------------------------------------------
    public bool canTake(int capTaken)
    {
        return capacity >= capTaken;
    }
    //------------------------------------------------------------------------
    public void take(int capTaken)
    {
        // Taking more than is held clamps to zero, so canTake should be checked when a partial
        // take is not wanted.
        capacity -= capTaken;
        if (capacity <= 0)
        {
            capacity = 0;
        }
    }
    //------------------------------------------------------------------------
    public bool canAdd(int capAdded)
    {
        // For example, max 100 and capacity 90 make canAdd(20) false, while add(20) still stores
        // 100.
        return capacity + capAdded <= maxCapacity;
    }
    //------------------------------------------------------------------------
    public void add(int capAdded)
    {
        capacity += capAdded;
        if (capacity >= maxCapacity)
        {
            capacity = maxCapacity;
        }
    }
}
