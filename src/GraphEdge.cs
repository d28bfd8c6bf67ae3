/*
 * An edge of a SparseGraph: the indexes of the nodes it joins and the cost of going along it
 * (1 unless given).
 */
public class GraphEdge
{
	protected int from;
	protected int to;
	protected double cost;

	public GraphEdge()
	{
		from = -1;
		to = -1;
		cost = 1.0;
	}

	public GraphEdge(int from, int to) : this(from, to, 1.0)
	{
	}

	public GraphEdge(int from, int to, double cost)
	{
		this.from = from;
		this.to = to;
		this.cost = cost;
	}

	public int getFrom()
	{
		return from;
	}

	public void setFrom(int from)
	{
		this.from = from;
	}

	public int getTo()
	{
		return to;
	}

	public void setTo(int to)
	{
		this.to = to;
	}

	public double getCost()
	{
		return cost;
	}

	public void setCost(double cost)
	{
		this.cost = cost;
	}

	/// <summary>
	/// A copy of this edge, of the same type and with all its fields (a NavGraphEdge keeps its flags).
	/// </summary>
	public GraphEdge clone()
	{
		return (GraphEdge)MemberwiseClone();
	}
}
