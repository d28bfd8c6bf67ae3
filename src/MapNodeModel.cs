/*
 * Describes one map node row and finds a node by its numeric id with a linear scan of every row,
 * returning null when nothing matches.
 */
using UnityEngine;

[System.Serializable]
public class MapNodeModel : BaseModel<MapNodeModel> {
	public string Name;
	public int NodeId;
	public string Predecessors;
	public bool ContainsLevel;
	public bool IsPath;
	public int TileX;
	public int TileY;
	public string NpcName;
	public int StarsRequired;
	public string ActiveExportName;
	public string InactiveExportName;
	public string DestroyedExportName;
	public string ExportNameBase;
	public int UnlockPathNodeId;

	public static MapNodeModel findByNodeId(int nodeId) {
		MapNodeModel[] models = MapNodeModel.getAllExcelRows();
		for(int si =0; si< models.Length; si++){
			// If NodeId values repeat, the first row in table order is returned.
			if(models[si].NodeId == nodeId){
				return models[si];
			}
		}
		return null;
	}
}
