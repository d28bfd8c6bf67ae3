/// <summary>
/// Single-setter contract that takes an int sorting order.
/// </summary>
public interface ISortingOrder
{
	void setSortingOrder (int order);
}
