/*
 * A move of units over the big map (an army going to attack, support troops going to a clan
 * mate), as the socket event DebugCreateMove sends it: id, who moves (player id and name), from
 * which node and cell to which node and cell, the units carried and the kind of move.
 * JSON: {"i":moveID,"n":name,"pid":playerID,"on":originNode,"dn":destinationNode,
 * "o":{"x","y"},"d":{"x","y"},"a":[{"t","l","c"}],"s":[{"t","l","c"}],"t":moveTID,"l":level}
 */
using SimpleJSON;

public class BigMapMoveInfo
{
	public int moveID;
	public string name;
	public string playerID;
	public string nodeOriginID;
	public string nodeDestinationID;
	public Point origin;
	public Point dest;
	public UnitProfiles army;
	public UnitProfiles supportArmy;
	public TID moveTID;
	public int level;

	public JSONNode asJSON()
	{
		JSONClass node = new JSONClass();
		node["i"] = moveID.ToString();
		node["n"] = name ?? string.Empty;
		node["pid"] = playerID ?? string.Empty;
		node["on"] = nodeOriginID ?? string.Empty;
		node["dn"] = nodeDestinationID ?? string.Empty;
		node["o"] = cellAsJSON(origin);
		node["d"] = cellAsJSON(dest);
		node["a"] = unitsAsJSON(army);
		node["s"] = unitsAsJSON(supportArmy);
		node["t"] = ((int)moveTID).ToString();
		node["l"] = level.ToString();
		return node;
	}

	private static JSONNode cellAsJSON(Point cell)
	{
		JSONClass node = new JSONClass();
		node["x"] = cell.x.ToString();
		node["y"] = cell.y.ToString();
		return node;
	}

	private static JSONNode unitsAsJSON(UnitProfiles units)
	{
		JSONArray array = new JSONArray();
		if (units == null)
		{
			return array;
		}

		IIterator it = units.getIterator();
		while (it.hasNext())
		{
			UnitProfiles.UnitPrototypeData data = (UnitProfiles.UnitPrototypeData)it.next();
			JSONClass unit = new JSONClass();
			unit["t"] = ((int)data.tid).ToString();
			unit["l"] = data.level.ToString();
			unit["c"] = ((int)data.count).ToString();
			array.Add(unit);
		}
		return array;
	}
}
