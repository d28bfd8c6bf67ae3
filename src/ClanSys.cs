/*
 * Holds a player's clan info and keeps it consistent with the server. Clan info comes in as JSON
 * under short keys and goes back out under the same keys. For the main player, every change goes
 * through setClanInfo. setClanInfo moves the socket subscription for "LeaveClan:<tag>", records
 * the first join, raises OnClanInfoChangeEvent and fires the trigger system. Kick events reach
 * onKickOutMe, which clears the clan through the same path. dispose drops the subscription, and
 * requestTroops limits troop requests with a cooldown.
 */
using Prot2D.Game;
using SimpleJSON;
using SocketIO;
using System;

public class ClanSys
{
    public delegate void OnClanInfoChange(ClanInfo clanInfo);
    public event OnClanInfoChange OnClanInfoChangeEvent;

    /// <summary>
    /// Null means no clan; hasClan also treats an empty id or an id of "0" as no clan.
    /// </summary>
    private ClanInfo _clanInfo;
    /// <summary>
    /// While true, onKickOutMe ignores kick events.
    /// </summary>
    private bool _leavingClan;

    private bool _isSuscribeToLeave;

    /// <summary>
    /// Fixed at construction; dispose only unsubscribes when the player was the main player then.
    /// </summary>
    private bool _registered;

    /// <summary>
    /// True once the JOIN_CLAN_FIRST_TIME key exists in SaveSys, or after setClanInfo writes it on
    /// a join.
    /// </summary>
    private bool _firtsTimeJoin;


    /// <summary>
    /// Time on the GlobalTimePlanner.nowSec scale before which requestTroops refuses; it starts at
    /// 0, so the first request passes the time check.
    /// </summary>
    private double _timeNextRequest;

    private Player player;


    public ClanSys(Player player)
    {
        this.player = player;
        _registered = player.isMainPlayer();
        _firtsTimeJoin = Singleton<SaveSys>.Instance.existKey("JOIN_CLAN_FIRST_TIME", string.Empty);

    }

    /// <summary>
    /// Reads the same keys as getGameStateClanInfo; a null node gives no clan. setClanInfo runs
    /// after this(p), so player is already set.
    /// </summary>
    public ClanSys(JSONNode node, Player p) : this(p)
    {
        ClanInfo clanInfo = null;
        if (node != null)
        {
            clanInfo = new ClanInfo();
            clanInfo.name = node["cn"].Value;
            clanInfo.tag = node["ct"].Value;
            clanInfo.iconBannerColor = node["cbc"].AsInt;
            clanInfo.iconSymbol = node["cic"].AsInt;
            clanInfo.iconSymbolColor = node["cicc"].AsInt;
            clanInfo.honor = node["ch"].AsInt;
            clanInfo.id = node["ci"].Value;

        }

        setClanInfo(clanInfo);
    }


    /// <summary>
    /// Numbers are written as strings; AsInt parses them back when the node is read by the
    /// constructor or getGameStateClanInfo.
    /// </summary>
    public JSONNode asJson()
    {
        JSONNode node = new JSONClass();
        node["cn"] = _clanInfo.name;
        node["ct"] = _clanInfo.tag;
        node["cbc"] = _clanInfo.iconBannerColor.ToString();
        node["cic"] = _clanInfo.iconSymbol.ToString();
        node["cicc"] = _clanInfo.iconSymbolColor.ToString();
        node["ch"] = _clanInfo.honor.ToString();
        node["ci"] = _clanInfo.id;
        return node;
    }

    public static ClanInfo getGameStateClanInfo(JSONNode node)
    {
        ClanInfo clanInfo = null;
        if (node != null)
        {
            clanInfo = new ClanInfo();
            clanInfo.name = node["cn"].Value;
            clanInfo.tag = node["ct"].Value;
            clanInfo.iconBannerColor = node["cbc"].AsInt;
            clanInfo.iconSymbol = node["cic"].AsInt;
            clanInfo.iconSymbolColor = node["cicc"].AsInt;
            clanInfo.honor = node["ch"].AsInt;
            clanInfo.id = node["ci"].Value;
        }

        return clanInfo;
    }

    public bool hasClan()
    {
        // Example: an id of "0" gives false even though _clanInfo is not null.
        return _clanInfo != null && !String.IsNullOrEmpty(_clanInfo.id) && (_clanInfo.id != "0");
    }

    public ClanInfo getClanInfo()
    {
        return _clanInfo;
    }

    /// <summary>
    /// For the main player: null unsubscribes the old tag, a different tag swaps the subscription,
    /// and the same tag keeps it. The event fires after _clanInfo is assigned, so listeners read
    /// the new value.
    /// </summary>
    public void setClanInfo(ClanInfo clanInfo)
    {
        if (player.isMainPlayer())
        {
            if (clanInfo == null)
            {
                if (_clanInfo != null)
                    Client.Socket.Off(CMD.LeaveClan.CMDToString() + ":" + _clanInfo.tag, onKickOutMe);

            }
            else
            {
                if (_clanInfo != null)
                {
                    if (clanInfo.tag != _clanInfo.tag)
                    {
                        Client.Socket.Off(CMD.LeaveClan.CMDToString() + ":" + _clanInfo.tag, onKickOutMe);
                        Client.Socket.On(CMD.LeaveClan.CMDToString() + ":" + clanInfo.tag, onKickOutMe);

                    }
                }
                else
                    Client.Socket.On(CMD.LeaveClan.CMDToString() + ":" + clanInfo.tag, onKickOutMe);

            }

            // Saved locally and on the server once; a clan with an empty id does not count as a
            // join.
            if (!_firtsTimeJoin && clanInfo != null && !String.IsNullOrEmpty(clanInfo.id))
            {
                Singleton<SaveSys>.Instance.setString("JOIN_CLAN_FIRST_TIME", "1", SaveSys.Mode.LocalAndServer, null);
                _firtsTimeJoin = true;
            }
        }
        _clanInfo = clanInfo;
        if (player.isMainPlayer())
        {
            OnClanInfoChangeEvent?.Invoke(_clanInfo);
            player.getTriggerSys().trigger(8192);
        }
    }



    /// <summary>
    /// Acts only in the village, with a clan, when not leaving, and when the event's ci and pid
    /// match this clan and this player; it then clears the clan and reopens the clan dialog if it
    /// is visible.
    /// </summary>
    private void onKickOutMe(SocketIOEvent obj)
    {
        if (!SingletonMono<SceneManager>.Instance.isVillage())
            return;
        if (!hasClan())
            return;
        if (_leavingClan)
            return;
        if (obj.dataNode["ci"].Value == _clanInfo.id && obj.dataNode["pid"].Value == player.getPlayerInfo().getPlayerID())
        {
            SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_CLAN_KICKED_OUT_MESSAGE, UnityEngine.Color.white, "<current>", _clanInfo.name);
            setClanInfo(null);

            if (SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.ClanDialog).getDialog().isVisible())
                SingletonMono<GUIManager>.Instance.openDialog(GUIManager.EDialogs.ClanDialog);

        }


    }

    private void requestClanInfo()
    {
        // onClanAnswer replaces the info through setClanInfo, so the subscription follows any tag
        // change.
        Client.sendCmd(CMD.RequestClanInfo, onClanAnswer, _clanInfo.id);


    }

    private void onClanAnswer(ClientAction cl)
    {
        if (cl.success())
        {
            JSONNode node = JSON.Parse(cl.Response.Result);
            setClanInfo(new ClanInfo(node["c"]));

        }
    }


    public void setLeavingClan(bool leavingClan)
    {
        _leavingClan = leavingClan;
    }

    /// <summary>
    /// Unsubscribes only the current tag; when there is no clan, nothing is subscribed to drop.
    /// </summary>
    public void dispose()
    {
        if (_registered)
        {
            if (hasClan())
                Client.Socket.Off(CMD.LeaveClan.CMDToString() + ":" + _clanInfo.tag, onKickOutMe);

        }
    }


    public bool belongsToMyClan(string clanId)
    {
        // hasClan is checked first, so _clanInfo.id is never read when _clanInfo is null.
        return hasClan() && _clanInfo.id.Equals(clanId);
    }

    /// <summary>
    /// The full-camp check comes before the cooldown check. Example: next request at 100 and now at
    /// 97.4 gives a wait of 2.6, shown as 3. On success the next time becomes now plus the global
    /// TIME_BETWEEN_REQUEST_TROOPS_IN_SEC, and a donation request is posted in chat.
    /// </summary>
    public bool requestTroops()
    {
        if (player.getSupportSys().getHousingSpaceAllUnits() >= player.getSupportSys().getMaxHousingSpace())
        {
            SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_REQUEST_SUPPORT_ERROR_FULL_CAMP, UnityEngine.Color.red);
            return false;
        }

        var nowSec = SingletonMono<GlobalTimePlanner>.Instance.nowSec();
        if (_timeNextRequest > nowSec)
        {
            float wait = (float)(_timeNextRequest - nowSec);
            SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_REQUEST_SUPPORT_ERROR_WAIT_TIME, UnityEngine.Color.red, "<current>", UnityEngine.Mathf.CeilToInt(wait).ToString());
            return false;
        }

        //newTime
        _timeNextRequest = nowSec + BaseModel<GlobalsModel>.FindByName("TIME_BETWEEN_REQUEST_TROOPS_IN_SEC", 1).NumberValue;

        SingletonMono<GUIManager>.Instance.getChat().specialMsgRequestDonation();

        return true;
    }

    /// <summary>
    /// Same scale as nowSec; the difference gives the seconds left.
    /// </summary>
    public double getTimeNextRequest()
    {
        return _timeNextRequest;
    }

}
