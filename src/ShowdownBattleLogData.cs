/*
 * Plain record for one battle log entry; Read copies attacker, defender, replay and result fields
 * from a JSON node and derives an expiry time from the completion time.
 */
using UnityEngine;

public class ShowdownBattleLogData {
    public string AttackerId;
    public string AttackerName;
    public int AttakerLevel;
    public string DefenderId;
    public string DefenderName;
    public int DefenderLevel;
    public string ReplayId;
    public int Destroyed;
    public int Stars;
    public int CompletionTime;
    public int ExpireTime;

    // Empty constructor
    public ShowdownBattleLogData() {
    }

    public void Read(SimpleJSON.JSONNode nodeData) {
        AttackerId = (string)nodeData["attackerid"];
        AttackerName = (string)nodeData["attackername"];
        AttakerLevel = nodeData["attackerlevel"].AsInt;
        DefenderId = (string)nodeData["defenderid"];
        DefenderName = (string)nodeData["defendername"];
        DefenderLevel = nodeData["defenderlevel"].AsInt;
        ReplayId = (string)nodeData["id"];
        Destroyed = nodeData["destroyed"].AsInt;
        Stars = nodeData["stars"].AsInt;
        CompletionTime = nodeData["ct"].AsInt;
        // Expiry is ct plus the REPLAY_EXPIRES_DAYS global in seconds, so ct must be in seconds;
        // e.g. ct 1000 with 3 days gives 1000 + 259200 = 260200.
        ExpireTime = this.CompletionTime + BaseModel<GlobalsModel>.FindByName("REPLAY_EXPIRES_DAYS").NumberValue * 24 * 60 * 60;
    }
}
