/*
 * A serializable record with only public fields and no methods of its own; any row lookup or
 * loading comes from its BaseModel<ObstacleModel> base class.
 */
using UnityEngine;

/*
 * Generated code don't edit
 */

[System.Serializable]
public class ObstacleModel : BaseModel<ObstacleModel>
{
	public string Name;
	public TID TID;
	public string SWF;
	public string ExportName;
	public string ExportNameBase;
	public string ExportNameBaseNpc;
	public int ClearTimeSeconds;
	public int Width;
	public int Height;
	public string Resource;
	public bool Passable;
	public string ClearResource;
	public int ClearCost;
	public string LootResource;
	public int LootCount;
	public string ClearEffect;
	public string PickUpEffect;
	public int RespawnWeight;
}
