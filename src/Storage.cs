/*
 * Holds current and maximum amounts as ObscuredInt values, converting to int for every sum and
 * comparison.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class Storage
{
    private ObscuredInt current;
    private ObscuredInt max;

    public Storage(ObscuredInt current, ObscuredInt max)
    {
        this.current = current;
        this.max = max;
    }

    public Storage(ObscuredInt max)
    {
        current = 0;
        this.max = max;
    }

    public int GoldMovedToTH { get; set; }

    public int get()
    {
        return (int) current;
    }

    public void set(int cur)
    {
        current = cur;
    }

    public void add(int cur)
    {
        current = (int) current + cur;
        // add caps at max, while set writes any value without clamping.
        current = (int) current > (int) max ? max : current;
    }

    public void take(int cur)
    {
        current = (int) current - cur;
        // take stops at 0, so taking more than is stored empties the storage instead of going
        // negative.
        if ((int) current < 0)
        {
            current = 0;
        }
    }

    public int getRemaining()
    {
        return (int) max - (int) current;
    }

    public bool cantake(int cur)
    {
        return (int) current - cur >= 0;
    }

    public bool full()
    {
        return (int) current == (int) max;
    }

    public bool overflow(int cur)
    {
        return (int) current + cur > (int) max;
    }

    public int getMax()
    {
        return (int) max;
    }

    public void setMax(int max)
    {
        this.max = max;
    }
}
