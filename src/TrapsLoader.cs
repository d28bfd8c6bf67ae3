/*
 * Places every trap listed in a JSON array onto the battle map for the given player, resumes any
 * unfinished construction, and reports each stored ID to AdminID.
 */
using System.Security.Cryptography;
using UnityEngine;
using SimpleJSON;

public class TrapsLoader
{
    public TrapsLoader()
    {
    }

    public void load(JSONNode trapsNode, Player p)
    {
        var map = SingletonMono<BattleMap>.Instance;
        var jsonNodeArray = trapsNode.AsArray;
        for (int i = 0; i < jsonNodeArray.Count; ++i)
        {
            var node = jsonNodeArray[i];
            var tid = (TID)node["t"].AsInt;
            var level = int.Parse(node["l"]);
            var p2d = new Point(node["x"].AsInt, node["y"].AsInt);
            var id = int.Parse(node["i"]);
            var active = int.Parse(node["tr"]) == 1;
            var constructingTime = node["ct"].AsDouble;

            bool isInvalidLevel = false;
            // A stored level of 0 or below, e.g. "0", loads the level-1 model and is flagged, so
            // continueToUpgrade knows the level was not valid.
            if(level <= 0)
            {
                isInvalidLevel = true;
                level = 1;
            }

            var m = BaseModel<TrapModel>.getByTID(tid, level);
            var t = map.create(m, p, id, p2d, active);
            map.add(t);

            if (constructingTime > 0.0)
            {
                t.getController().continueToUpgrade(constructingTime, isInvalidLevel);
            }

            AdminID.lastUsedID(id);
        }
    }
}
