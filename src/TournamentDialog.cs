/*
 * Refreshes the tournament screen from the main player's current tournament. The leaderboard and
 * win-streak views get their data before they are opened, and then the find-opponent button
 * updates its fields.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TournamentDialog : GUIDialogContent
{
    public TournamentLeaderboardView LeaderboardView;

    public WinStreakBonusView WinStreakBonusView;

    public FindOpponentBtn FindOppButton;

    protected override void updateData()
    {
        Player player = Singleton<DataPersistent>.Instance.getMainPlayer();
        Tournament tournament = player.Tournament;

        LeaderboardView.Init(tournament.TournamentLeaderboard);
        WinStreakBonusView.Init(tournament);
        LeaderboardView.Open(null);
        WinStreakBonusView.Open();
        FindOppButton.refreshFields();
    }
}
