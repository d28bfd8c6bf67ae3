/*
 * Holds the battle log entries parsed from a server reply. Read disposes and drops the previous
 * entries, then builds one ShowdownBattleLog per element of "battles", passing the owning Showdown
 * and the element's index.
 */
using SimpleJSON;
using System.Collections.Generic;

public class ShowdownBatteLogLeaderboardData {
    public List<ShowdownBattleLog> Battles;
    private Showdown _parent;

    public ShowdownBatteLogLeaderboardData(Showdown parent) {
        Battles = new List<ShowdownBattleLog>(30);
        this._parent = parent;
    }

    public void Read(JSONNode node) {
        // A repeated Read replaces the entries rather than appending to them.
        this.Clear();

        JSONArray arrBattles = node["battles"].AsArray;
        for (int i = 0; i < arrBattles.Count; i++) {
            ShowdownBattleLog data = new ShowdownBattleLog(this._parent, i);
            data.Read(arrBattles[i]);
            this.Battles.Add(data);
        }
    }

    public void Clear() {
        for (int i = 0; i < this.Battles.Count; i++)
            this.Battles[i].Dispose();

        this.Battles.Clear();
    }
}
