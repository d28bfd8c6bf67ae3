/*
 * Assembles the JSON command for an opponent search. It holds the player ID, the trophy window
 * from CrownBasket as strings, the clan ID or an empty string when there is no clan, and the
 * excluded opponent IDs.
 */
using SimpleJSON;

public struct OpponentRequest {
        public JSONNode create(OpponentList oppList, CrownBasket crBasket, int thLevel) {
            Player p = DataPersistent.Instance.getMainPlayer();
            string playerID = p.getPlayerInfo().getPlayerID();
            int[] basket = crBasket.getBasket(thLevel);

            JSONNode cmd = new JSONClass();
            cmd["pid"] = playerID;
            cmd["dpmin"] = basket[0].ToString();
            cmd["dpmax"] = basket[1].ToString();
            cmd["ci"] = p.getClanSys().hasClan() ? p.getClanSys().getClanInfo().id : string.Empty;
            // asArray rebuilds the shared exclusion list before returning it.
            cmd["oppIds"] = oppList.asArray();
            cmd["o"] = "0";
            return cmd;
        }
    }
