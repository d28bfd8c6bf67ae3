/*
 * The player's own data from the game state's "pi" object: ids, name, kind (TID), level and
 * experience, league, crowns, honor, big-map cell, match-making points, shield and builders. The
 * raw node stays the source: every setter writes its field back into it, so asJSON and getData
 * always give the current values. Keys: pid id, pn name, t kind, l level, xp experience, cr crowns,
 * league/leaguelevel, br bracket, h honor, m {x,y} map cell, mp attack points, dp defense points,
 * sct shield complete time (unix sec), rsc shields removed, b builders.
 */
using SimpleJSON;

public class PlayerInfo
{
    public delegate void PlayerLevelUp(int level);
    public event PlayerLevelUp OnPlayerLevelChanged;

    public delegate void ShieldTimeChanged(double completeTimeSec);
    public event ShieldTimeChanged OnShieldTimeChanged;

    private JSONNode _data;
    private Player _player;

    //------------------------------------------------------------------------
    public PlayerInfo(JSONNode playerInfoNode, Player player)
    {
        _player = player;
        _data = playerInfoNode;

        if (_data == null || _data.AsObject == null)
        {
            _data = new JSONClass();
        }
    }

    //------------------------------------------------------------------------
    /// <summary>
    /// The raw "pi" node of the game state, kept up to date by the setters.
    /// </summary>
    public JSONNode getData()
    {
        return _data;
    }

    public Player getPlayer()
    {
        return _player;
    }

    //------------------------------------------------------------------------
    public string getPlayerID()
    {
        return _data["pid"].Value;
    }

    public void setPlayerID(string playerID)
    {
        _data["pid"] = playerID;
    }

    public string getPlayerName()
    {
        return _data["pn"].Value;
    }

    public void setPlayerName(string name)
    {
        _data["pn"] = name;
    }

    //------------------------------------------------------------------------
    /// <summary>
    /// The kind of player this is (PvP player, bandit/PvE map, showdown opponent...).
    /// </summary>
    public TID getTID()
    {
        return (TID)_data["t"].AsInt;
    }

    public void setPlayerTID(TID tid)
    {
        _data["t"] = ((int)tid).ToString();
    }

    //------------------------------------------------------------------------
    public int getPlayerLevel()
    {
        return _data["l"].AsInt;
    }

    /// <summary>
    /// Stores the level and tells the listeners when it changed.
    /// </summary>
    public void setPlayerLevel(int level)
    {
        int before = getPlayerLevel();
        _data["l"] = level.ToString();

        if (before != level && OnPlayerLevelChanged != null)
        {
            OnPlayerLevelChanged(level);
        }
    }

    public int getPlayerXP()
    {
        return _data["xp"].AsInt;
    }

    public void setPlayerXP(int xp)
    {
        _data["xp"] = xp.ToString();
    }

    //------------------------------------------------------------------------
    public int getCrowns()
    {
        return _data["cr"].AsInt;
    }

    public void setCrowns(int crowns)
    {
        _data["cr"] = crowns.ToString();
    }

    public TID getLeague()
    {
        return (TID)_data["league"].AsInt;
    }

    public void setLeague(TID league, int leagueLevel)
    {
        _data["league"] = ((int)league).ToString();
        _data["leaguelevel"] = leagueLevel.ToString();
    }

    public int getLeagueLevel()
    {
        return _data["leaguelevel"].AsInt;
    }

    /// <summary>
    /// The showdown bracket the player is in; empty when none.
    /// </summary>
    public string getBracket()
    {
        return _data["br"].Value;
    }

    public void setBracket(string bracket)
    {
        _data["br"] = bracket;
    }

    public int getHonor()
    {
        return _data["h"].AsInt;
    }

    public void setHonor(int honor)
    {
        _data["h"] = honor.ToString();
    }

    //------------------------------------------------------------------------
    /// <summary>
    /// The player's cell on the big map.
    /// </summary>
    public Point getMapCell()
    {
        JSONNode m = _data["m"];
        return new Point(m["x"].AsInt, m["y"].AsInt);
    }

    public void setMapCell(Point cell)
    {
        JSONClass m = new JSONClass();
        m["x"] = cell.x.ToString();
        m["y"] = cell.y.ToString();
        _data["m"] = m;
    }

    //------------------------------------------------------------------------
    /// <summary>
    /// Match-making points when attacking.
    /// </summary>
    public int getAtkPoints()
    {
        return _data["mp"].AsInt;
    }

    public void setAttackPoints(int points)
    {
        _data["mp"] = points.ToString();
    }

    /// <summary>
    /// Match-making points when defending.
    /// </summary>
    public int getDefPoints()
    {
        return _data["dp"].AsInt;
    }

    public void setDefensePoints(int points)
    {
        _data["dp"] = points.ToString();
    }

    //------------------------------------------------------------------------
    /// <summary>
    /// Unix second at which the shield ends; the player has a shield while it is in the future.
    /// </summary>
    public int getShieldCT()
    {
        return _data["sct"].AsInt;
    }

    public void setShieldCT(int completeTimeSec)
    {
        _data["sct"] = completeTimeSec.ToString();

        if (OnShieldTimeChanged != null)
        {
            OnShieldTimeChanged(completeTimeSec);
        }
    }

    /// <summary>
    /// How many times the player removed a shield to attack; each time costs more hours.
    /// </summary>
    public int getRemoveShieldCount()
    {
        return _data["rsc"].AsInt;
    }

    public void setRemoveShieldCount(int count)
    {
        _data["rsc"] = count.ToString();
    }

    //------------------------------------------------------------------------
    /// <summary>
    /// Number of builders the player owns.
    /// </summary>
    public int getBuilders()
    {
        return _data["b"].AsInt;
    }

    //------------------------------------------------------------------------
    /// <summary>
    /// A copy of the player info in the game-state format, free to be changed by the caller.
    /// </summary>
    public JSONNode asJSON()
    {
        JSONNode copy = JSONNode.Parse(_data.ToString(), false);
        if (copy == null || copy.AsObject == null)
        {
            copy = new JSONClass();
        }
        return copy;
    }

    public void dispose()
    {
        OnPlayerLevelChanged = null;
        OnShieldTimeChanged = null;
        _player = null;
    }
}
