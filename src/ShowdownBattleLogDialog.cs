/*
 * Dialog content for the main player's showdown battle log: each data update feeds the view, and
 * hiding closes it.
 */
using UnityEngine;

public class ShowdownBattleLogDialog : GUIDialogContent {
    public GUIShowdownBattleLogLeaderboardView ShowdownBattleLogLeaderboardView;

    protected override void init() {
        base.init();
    }

    protected override void updateData() {
        base.updateData();

        var showdown = Singleton<DataPersistent>.Instance.getMainPlayer().Showdown;

        ShowdownBattleLogLeaderboardView.Init(showdown.ShowdownBattleLogLeaderboard);
        // ShowdownLeaderboardData is null until a non-empty leaderboard reply has arrived, so that
        // must happen first.
        ShowdownBattleLogLeaderboardView.Open(showdown.ShowdownLeaderboard.ShowdownLeaderboardData.ShowdownData);
    }

    public override void hide() {
        base.hide();

        ShowdownBattleLogLeaderboardView.Close();
    }
}
