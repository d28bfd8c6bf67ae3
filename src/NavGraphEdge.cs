/*
 * An edge of the navigation graph. Its flags tell how a unit goes along it: walking, climbing up
 * onto a wall, jumping down from one, or flying over everything.
 */
public class NavGraphEdge : GraphEdge
{
	public enum Flags
	{
		normal = 0,
		up_wall = 1 << 0,
		down_wall = 1 << 1,
		fly = 1 << 2
	}

	protected Flags flags;

	public NavGraphEdge(int from, int to, double cost, Flags flags) : base(from, to, cost)
	{
		this.flags = flags;
	}

	public NavGraphEdge(int from, int to, double cost) : this(from, to, cost, Flags.normal)
	{
	}

	public Flags getFlags()
	{
		return flags;
	}

	public void setFlags(Flags flags)
	{
		this.flags = flags;
	}
}
