/*
 * Builds, for one showdown, the list of rival players that the main player can scout or attack,
 * and moves a cursor through that list. Init finds the showdown's log, either in the current
 * joined showdown or in the history. It pairs every leaderboard player except the main player with
 * that log's attack results, then sorts the rivals who have not been attacked to the front. The
 * scout methods move the shared _scoutIndex and load the chosen rival's map in scout mode, and
 * AttackCurrentPlayer loads the same rival in attack mode. Init must succeed before any of these
 * run, because they all index _playersAttackOrdered.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShowdownPlayerAttackOrder
{
    private int _scoutIndex;
    private Showdown _showdown;
    private bool _attackOn;    
    /// <summary>
    /// Set only after a log is found. Every Init call rebuilds the list from the latest data,
    /// including for a different showdown id.
    /// </summary>
    private bool _didInit;
    private PlayerSummary[] _playersAttackOrdered;

    public ShowdownPlayerAttackOrder(Showdown showdwon)
    {
        _showdown = showdwon;
    }

    public void Init(int showdownId)
    {
        if (_didInit)
        {
            _didInit = false;
        }

        // The current showdown is checked first, then the history is searched in order; the first
        // entry whose id matches wins.
        ShowdownLogData logData = null;
        if (_showdown.IsJoininedShowdown &&
            _showdown.Current.Data.Id == showdownId)
        {
            logData = _showdown.Current.Data;
        }

        if (logData == null)
        {
            List<ShowdownLog> logs = _showdown.History;
            for(int i=0; i< logs.Count; ++i)
            {
                if (logs[i].Data.Id == showdownId)
                {
                    logData = logs[i].Data;
                    break;
                }
            }
        }

        if (logData == null)
        {
            Debug.LogError("Somethign went wrong");
            return;
        }

        _didInit = true;
        ShowdownLogData.OpponentAttacked[] oppAttacked = logData.OpponentsAttackedArr;

        List<ShowdownPlayerData> players = _showdown.ShowdownLeaderboard.ShowdownLeaderboardData.Players;
        // Sized one less than the leaderboard, which relies on the main player appearing in it
        // exactly once.
        _playersAttackOrdered = new PlayerSummary[players.Count - 1];
        int ind = 0;
        for (int i = 0; i < players.Count; ++i)
        {
            if (players[i].Id == _showdown.Player.getPlayerInfo().getPlayerID())
            {
                continue;
            }

            PlayerSummary pSummary = new PlayerSummary();
            pSummary.PlayerData = players[i];
            // Linear search of the attack results. A rival with no entry keeps Attacked false, and
            // Stars and Destroyed stay 0.
            for (int i_opp = 0; i_opp < oppAttacked.Length; ++i_opp)
            {
                if (oppAttacked[i_opp].Id == players[i].Id)
                {
                    pSummary.Attacked = true;
                    pSummary.Destroyed = oppAttacked[i_opp].Destroyed;
                    pSummary.Stars = oppAttacked[i_opp].Stars;
                    break;
                }
            }

            _playersAttackOrdered[ind++] = pSummary;
        }

        // Only the Attacked flag is compared, so unattacked rivals come first and attacked ones
        // come last. For example, [A attacked, B, C attacked] puts B first, then A and C in no
        // guaranteed order.
        System.Array.Sort(_playersAttackOrdered, (PlayerSummary x, PlayerSummary y) =>
        {
            if (x.Attacked && !y.Attacked)
            {
                return 1;
            }
            else if (!x.Attacked && y.Attacked)
            {
                return -1;
            }

            return 0;
        });
    }

    public int ScoutIndex { get { return _scoutIndex; } }
    public PlayerSummary[] PlayersAttackOrdered { get { return _playersAttackOrdered; } }
    public bool AttackOn { get { return _attackOn; } set { _attackOn = value; } }
    /// <summary>
    /// The rival under the scout cursor; valid only after Init and while the cursor is in range.
    /// </summary>
    public PlayerSummary Current { get { return _playersAttackOrdered[_scoutIndex]; } }

    /// <summary>
    /// Moves the cursor to the rival with this id by a linear scan, then loads that rival's map for
    /// scouting.
    /// </summary>
    public void Scout(string playerId)
    {
        _scoutIndex = 0;
        while (_scoutIndex < _playersAttackOrdered.Length)
        {
            if (_playersAttackOrdered[_scoutIndex].PlayerData.Id == playerId)
            {
                break;
            }

            _scoutIndex++;
        }

        ShowdownPlayerData sMainPlayer = _playersAttackOrdered[_scoutIndex].PlayerData;
        string gsId = sMainPlayer.GameStateId;
        SingletonMono<SceneManager>.Instance.loadScene(new BattleMapScene(gsId, EScene.Scout));
    }

    /// <summary>
    /// Starts a scouting run at index 0, which after sorting is an unattacked rival if any remain,
    /// and turns attack mode on.
    /// </summary>
    public void FirstScout()
    {
        _attackOn = true;
        _scoutIndex = 0;
        ShowdownPlayerData sMainPlayer = _playersAttackOrdered[_scoutIndex].PlayerData;
        string gsId = sMainPlayer.GameStateId;
        SingletonMono<SceneManager>.Instance.loadScene(new BattleMapScene(gsId, EScene.Scout));
    }

    public void ScoutNext()
    {
        _attackOn = true;
        _scoutIndex = GetNextPrevPlayerIndex(true, _scoutIndex);
        ShowdownPlayerData sMainPlayer = _playersAttackOrdered[_scoutIndex].PlayerData;
        string playerId = sMainPlayer.Id;
        string gsId = sMainPlayer.GameStateId;
        SingletonMono<SceneManager>.Instance.loadScene(new BattleMapScene(gsId, EScene.Scout));
    }

    public void ScoutPrevious()
    {
        _attackOn = true;
        _scoutIndex = GetNextPrevPlayerIndex(false, _scoutIndex);
        ShowdownPlayerData sMainPlayer = _playersAttackOrdered[_scoutIndex].PlayerData;
        string playerId = sMainPlayer.Id;
        string gsId = sMainPlayer.GameStateId;
        SingletonMono<SceneManager>.Instance.loadScene(new BattleMapScene(gsId, EScene.Scout));
    }

    /// <summary>
    /// Loads the rival under the cursor in Attack mode instead of Scout mode; the cursor itself
    /// does not move.
    /// </summary>
    public void AttackCurrentPlayer()
    {
        _attackOn = true;
        ShowdownPlayerData sMainPlayer = _playersAttackOrdered[_scoutIndex].PlayerData;
        string playerId = sMainPlayer.Id;
        string gsId = sMainPlayer.GameStateId;
        SingletonMono<SceneManager>.Instance.loadScene(new BattleMapScene(gsId, EScene.Attack));
    }

    /// <summary>
    /// Steps the index one place and wraps around the ends. With 4 rivals, next from 3 gives 0 and
    /// previous from 0 gives 3.
    /// </summary>
    private int GetNextPrevPlayerIndex(bool next, int currentIndex)
    {
        int totalPlayers = _playersAttackOrdered.Length;
        int index = currentIndex;
        if (next)
        {
            index++;
            if (index == _playersAttackOrdered.Length)
            {
                index = 0;
            }
        }
        else
        {
            index--;
            if (index < 0)
            {
                index = _playersAttackOrdered.Length - 1;
            }
        }

        return index;
    }        

    /// <summary>
    /// One rival plus the main player's result against them in this showdown; Stars and Destroyed
    /// stay 0 unless Attacked is true.
    /// </summary>
    public class PlayerSummary
    {
        public ShowdownPlayerData PlayerData;
        public bool Attacked;
        public int Stars;
        public int Destroyed;
    }
}
