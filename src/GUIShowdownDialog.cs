/*
 * Dialog content that hosts the showdown leaderboard view. Each data update binds the view to the
 * main player's showdown leaderboard and opens it on the showdown of the already loaded
 * leaderboard data, or on the current showdown when none is loaded. Hiding the dialog closes the
 * view.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GUIShowdownDialog : GUIDialogContent
{
    public GUIShowdownLeaderboardView ShowdownLeaderboardView;

    protected override void init()
    {
        base.init();

    }


    protected override void updateData()
    {
        base.updateData();

        var showdown = Singleton<DataPersistent>.Instance.getMainPlayer().Showdown;
        // Init runs on every data update; it clears the scroll listeners before adding its own, so
        // this does not pile up handlers.
        ShowdownLeaderboardView.Init(showdown.ShowdownLeaderboard);

        // Reusing the loaded leaderboard's showdown keeps the view on that showdown rather than
        // switching to the current one.
        if (showdown.ShowdownLeaderboard.ShowdownLeaderboardData != null)
        {
            ShowdownLeaderboardView.Open(showdown.ShowdownLeaderboard.ShowdownLeaderboardData.ShowdownData);
        }
        else
        {
            ShowdownLeaderboardView.Open();
        }

    }

    public override void hide()
    {
        base.hide();
        ShowdownLeaderboardView.Close();
    }
}
