/*
 * Holds one showdown leaderboard entry and fills it from a JSON node. Read overwrites every field
 * and takes GameStateId from the "mapid" key, which the attack-order code uses to load that
 * player's map.
 */
using SimpleJSON;
using UnityEngine;

public class ShowdownPlayerData
{
    public string Id;
    public string Name;
    public int Level;
    public int Pos;
    public int Score;
    public int Stars;
    public int ShowdownId;
    public string GameStateId;

    public void Read(JSONNode node)
    {
        Id = (string)node["id"];
        Name = node["name"].Value;
        Level = node["level"].AsInt;
        Pos = node["pos"].AsInt;
        Score = node["score"].AsInt;
        Stars = node["stars"].AsInt;
        ShowdownId = node["showdownid"].AsInt;
        GameStateId = node["mapid"].Value;
    }    
}
