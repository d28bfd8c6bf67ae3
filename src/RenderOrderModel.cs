/*
 * A serializable record with four public fields: Name, GameObjectName, LayerName and OrderInLayer.
 */
using UnityEngine;

/*
 * Generated code don't edit
 */

[System.Serializable]
public class RenderOrderModel : BaseModel<RenderOrderModel>
{
	public string Name;
	public string GameObjectName;
	public string LayerName;
	public int OrderInLayer;
}
