/*
 * A node of a SparseGraph: only its index, which SparseGraph treats as inactive when it is -1.
 */
public class GraphNode
{
	protected int index;

	public GraphNode()
	{
		index = -1;
	}

	public GraphNode(int index)
	{
		this.index = index;
	}

	public int getIndex()
	{
		return index;
	}

	public void setIndex(int index)
	{
		this.index = index;
	}
}
