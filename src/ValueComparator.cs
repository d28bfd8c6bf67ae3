/// <summary>
/// Mutable struct holding a min/max pair and a minValue/maxValue pair. The constructor and set
/// assign the same four fields, and calling set on a copy changes only that copy.
/// </summary>
public struct ValueComparator
{
    public void set(float min, float max, float minValue, float maxValue)
    {
        this.min = min; this.max = max; this.minValue = minValue; this.maxValue = maxValue;
    }

    public ValueComparator(float min, float max, float minValue, float maxValue)
    {
        this.min = min; this.max = max; this.minValue = minValue; this.maxValue = maxValue;
    }

    public float min;
    public float max;
    public float minValue;
    public float maxValue;
}
