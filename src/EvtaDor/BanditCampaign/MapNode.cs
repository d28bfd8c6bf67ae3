using UnityEngine;

/// <summary>
/// A node of a sparse graph that represent a treasure spot.
/// </summary>
namespace EvtaDor.BanditCampaign {

public class MapNode : GraphNode 
{
	private MapNodeModel model;
	protected bool bLock;

	/// <summary>
	/// Initializes a new instance of the <see cref="MapNode"/> class 
	/// with the index and data of the given node model.
	/// </summary>
	public MapNode(MapNodeModel model) : base(model.NodeId) 
	{
		this.model = model;
		bLock = index > 0;
	}

	/// <summary>
	/// Gets the tile x.
	/// </summary>
	/// <returns>The tile x.</returns>
	public int getX()
	{
		return model.TileX;
	}

	public int getY()
	{
		return model.TileY;
	}
	
	/// <summary>
	/// Gets the model.
	/// </summary>
	/// <returns>The model.</returns>
	public MapNodeModel nodeModel()
	{
		return model;
	}
	
	public bool isLock()
	{
		return bLock;
	}
	
	public void setLock(bool bLock)
	{
		this.bLock = bLock;
	}

	public Color PathColor
	{
		get
		{
			return bLock? new Color(0.50000f, 0.48650f, 0.43150f) : new Color(1.00000f, 0.97300f, 0.86300f);
		}
	}

}
}
