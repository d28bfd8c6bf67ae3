/*
 * Tournament tab that shows one of three views at a time: the entry screen when the player has no
 * current tournament, the tournament leaderboard when one is running or when a past tournament's
 * details are opened, or the tournament log history. The status field records which view is open
 * (0 none, 1 entry, 2 leaderboard, 3 log), and Close uses it to close that view. Only the
 * leaderboard state subscribes to the player's Tournament PropertyChanged event, so Close must run
 * before any view switch to release that subscription.
 */
using System.ComponentModel;
using UnityEngine;

public class GUIRankTabTournament : MonoBehaviour
{
    public EnterTournamentView EnterTournamentView;
    public TournamentLeaderboardView TournamentLeaderboardView;
    public TournamentLogView TournamentLogView;

    private GUIRankDialog _parent;
    private int status;

    public void init(GUIRankDialog parent)
    {
        _parent = parent;
    }

    public void updateData()
    {
        RefreshWindow();
    }

    /// <summary>
    /// Refresh. Called params from unity references
    /// </summary>
    private void RefreshWindow()
    {
        // Closes all three views and deactivates them before choosing one, so only one view is
        // ever active.
        status = 0;
        EnterTournamentView.Close();
        TournamentLeaderboardView.Close();
        TournamentLogView.Close();

        EnterTournamentView.gameObject.SetActive(false);
        TournamentLeaderboardView.gameObject.SetActive(false);
        TournamentLogView.gameObject.SetActive(false);

        Player player = Singleton<DataPersistent>.Instance.getMainPlayer();
        if (player.Tournament.Current == null)
        {
            EnterTournamentView.gameObject.SetActive(true);
            EnterTournamentView.Init(player.Tournament);
            EnterTournamentView.Open();
            status = 1;
        }
        else
        {
            TournamentLeaderboardView.gameObject.SetActive(true);
            TournamentLeaderboardView.Init(player.Tournament.TournamentLeaderboard);
            TournamentLeaderboardView.Open(null);
            // Subscribes so a change of CurrentTournament rebuilds the tab; Close removes the
            // handler when status is 2.
            player.Tournament.PropertyChanged += Player_Tournament_PropertyChanged;
            status = 2;
        }
    }

    /// <summary>
    /// Called from unity references
    /// </summary>
    public void Close()
    {
        switch (status)
        {
            case 0: break;
            case 1: EnterTournamentView.Close(); break;
            case 2:
                TournamentLeaderboardView.Close();
                Player player = Singleton<DataPersistent>.Instance.getMainPlayer();
                player.Tournament.PropertyChanged -= Player_Tournament_PropertyChanged;
                break;
            case 3: TournamentLogView.Close(); break;
        }

        status = 0;
    }

    /// <summary>
    /// Player Tournament data changes
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Player_Tournament_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Close runs before RefreshWindow, so the handler is removed before it may be added again
        // and never ends up registered twice.
        if (e.PropertyName == "CurrentTournament")
        {
            Close();
            RefreshWindow();
        }
    }

    /// <summary>
    /// Called from unity references
    /// </summary>
    public void ClickInLogHistory()
    {
        // Close releases the current view, and its subscription if the leaderboard was open,
        // before the log takes over.
        Close();
        Player player = Singleton<DataPersistent>.Instance.getMainPlayer();
        TournamentLogView.gameObject.SetActive(true);
        TournamentLogView.Init(this, player.Tournament);
        TournamentLogView.Open();
        status = 3;
        _parent.ShowBack();
    }

    /// <summary>
    /// Called from TournamentLogView.LogView
    /// </summary>
    /// <param name="data"></param>
    public void ViewTournamentDetails(TournamentData data)
    {
        Close();
        EnterTournamentView.gameObject.SetActive(false);
        TournamentLeaderboardView.gameObject.SetActive(false);
        TournamentLogView.gameObject.SetActive(false);
        Player player = Singleton<DataPersistent>.Instance.getMainPlayer();
        TournamentLeaderboardView.gameObject.SetActive(true);
        TournamentLeaderboardView.Init(player.Tournament.TournamentLeaderboard);
        // Same leaderboard view as a running tournament, opened with the chosen past data instead
        // of null, and subscribed the same way so Close can release it.
        TournamentLeaderboardView.Open(data);
        player.Tournament.PropertyChanged += Player_Tournament_PropertyChanged;
        status = 2;
    }

    /// <summary>
    /// Called from unity references
    /// </summary>
    public void ClickInBack()
    {
        _parent.HideBack();
        // Back acts as a toggle: from the log it returns to the entry or leaderboard view; from
        // any other state it opens the log.
        if (status == 3) // In Log => CLose
        {
            Close();
            RefreshWindow();
        }
        else
        {
            ClickInLogHistory();
        }
    }

    private void OnDisable()
    {
        Close();
    }
}
