/*
 * Record of one showdown as the server reports it. Read fills identifiers, bracket, completion
 * time, position, score, stars, state and open positions. It derives an expiry from the completion
 * time and builds one OpponentAttacked entry per "opponentsattacked" element.
 */
using UnityEngine;
using SimpleJSON;

public class ShowdownLogData {
    public int Id;
    public string Bracket;
    public int CompleteCt;
    public int Position;
    public int Joined;
    public int State;
    public int Score;
    public int Stars;
    public int ExpireCt;
    public int OppenPositions;

    public ShowdownLogData.OpponentAttacked[] OpponentsAttackedArr;

    /// <summary>
    /// Per-opponent result: opponent id, stars earned and destroyed value.
    /// </summary>
    public struct OpponentAttacked {
        public string Id;
        public int Stars;
        public int Destroyed;
    }

    // Empty constructor
    public ShowdownLogData() {
    }

    public void Read(JSONNode node) {
        Id = node["id"].AsInt;
        Bracket = (string)node["bracket"];
        CompleteCt = node["ct"].AsInt;
        Position = node["pos"].AsInt;
        Score = node["score"].AsInt;
        Stars = node["stars"].AsInt;
        this.State = node["state"].AsInt;
        OppenPositions = node["openpositions"].AsInt;
        this.Joined = node["joined"].AsInt;
        // Expiry is ct plus SHOWDOWN_EXPIRE_DAYS in seconds; e.g. ct 1000 with 2 days gives 1000 +
        // 172800 = 173800.
        ExpireCt = this.CompleteCt + BaseModel<GlobalsModel>.FindByName("SHOWDOWN_EXPIRE_DAYS").NumberValue * 24 * 60 * 60;

        JSONArray opponentArr = node["opponentsattacked"].AsArray;
        // Sized to the JSON array, so an empty list gives a zero-length array rather than null.
        OpponentsAttackedArr = new ShowdownLogData.OpponentAttacked[opponentArr.Count];
        for (int j = 0; j < opponentArr.Count; j++) {
            var item = opponentArr[j];

            OpponentsAttackedArr[j] = new ShowdownLogData.OpponentAttacked();
            OpponentsAttackedArr[j].Id = item["id"].Value;
            OpponentsAttackedArr[j].Stars = item["stars"].AsInt;
            OpponentsAttackedArr[j].Destroyed = item["destroyed"].AsInt;
        }
    }
}
