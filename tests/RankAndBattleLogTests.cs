using System.IO;
using SimpleJSON;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The village HUD's crowns counter and battle log button, made by the start program, pressed where a player presses them: the
// ranking button to the rank dialog (its tabs to the tournament and the showdown), the counter to the leagues, and the battle
// log button with its badge of the defenses not seen, set on a cold start (a new process).
public class RankAndBattleLogTests
{
    [Fact]
    public void theCrownsCounterShowsTheLeagueItsRankingButtonOpensTheRanksAndItOpensTheLeagues()
    {
        using (TestGame game = new TestGame())
        {
            Transform counter = HudButtonTests.boot(game).Find("CrownsCounter");
            Assert.True(counter.gameObject.activeSelf);
            Assert.Equal("Wood League II", counter.Find("Text").GetComponent<TextMeshProUGUI>().text);

            // the ranking button: the rank dialog on its top players; its tabs lead to the tournament (the stars to enter it)
            // and the showdown (the level-2 town hall is under the one it asks for)
            MapEditorTests.press(counter.Find("RankingButton").GetComponent<Button>());
            GUIRankDialog rank = GUIManager.Instance.getGUIDialogContent<GUIRankDialog>(GUIManager.EDialogs.RankDialog);
            Assert.True(rank.gameObject.activeSelf);
            Assert.True(rank.transform.Find("Content/TabTopPlayers").gameObject.activeSelf);
            rank.clickTournamentTab();
            Assert.True(rank._tabTournament.EnterTournamentView.gameObject.activeSelf);
            Assert.Equal("0/" + DataPersistent.Instance.getMainPlayer().Tournament.MaxEnterStarsTournament, rank._tabTournament.EnterTournamentView.StarsText.text);
            rank.clickShowdownTab();
            Assert.Equal(GUIShowdownManagementView.Section.ShowdownTownhallRequired, rank._tabShowdown.ShowdownManagement.GetSection);
            GUIManager.Instance.hideAllDialogs();
            TestGame.frames(30);

            // the counter itself: the leagues, a row a league level
            MapEditorTests.press(counter.GetComponent<Button>());
            GUILeaguesDialog leagues = GUIManager.Instance.getGUIDialogContent<GUILeaguesDialog>(GUIManager.EDialogs.LeagueDialog);
            Assert.True(leagues.gameObject.activeSelf);
            Assert.Equal(BaseModel<LeaguesModel>.getAllExcelRows().Length, leagues.transform.Find("Bot/Scroll/UIList").childCount);
        }
    }

    [Fact]
    public void theBattleLogButtonShowsWithReplaysCountsTheDefensesNotSeenFromAColdStartAndOpensTheBattleLog()
    {
        using (TestGame game = new TestGame())
        {
            HudButtonTests.boot(game);
            string uid = Prot2D.Game.Client.GameClient.getID();
            double now = SingletonMono<GlobalTimePlanner>.Instance.nowSec();

            // no replays: no button
            string file = GuiTests.writeOwnGameState(uid, ry => { });
            try
            {
                SingletonMono<GameApplication>.Instance.doReload();
                Assert.True(TestGame.runStartFlow());
                GuiTests.readyGUI();
                Assert.False(GameObject.Find("VillageObjects/VillageHUD").transform.Find("BattleLogButton").gameObject.activeSelf);

                // an attack and two defenses, one of them not seen yet; the game starts cold
                GuiTests.writeOwnGameState(uid, (JSONArray ry) =>
                {
                    ry.Add(GuiTests.replayLog("attack1", uid, "Chief", "555", "Farmer", now - 7200, 3, 0.9f, Prot2D.Replay.ReplayLog.State.NotSeen));
                    ry.Add(GuiTests.replayLog("defense1", "666", "Raider", uid, "Chief", now - 900, 1, 0.4f, Prot2D.Replay.ReplayLog.State.Seen));
                    ry.Add(GuiTests.replayLog("defense2", "667", "Rogue", uid, "Chief", now - 600, 2, 0.5f, Prot2D.Replay.ReplayLog.State.NotSeen));
                });
                Assert.True(game.restart());
                GuiTests.readyGUI();
                Transform button = GameObject.Find("VillageObjects/VillageHUD").transform.Find("BattleLogButton");
                Assert.True(button.gameObject.activeSelf);
                Transform badge = button.Find("NotificationBadge");
                Assert.True(badge.gameObject.activeSelf);
                Assert.Equal("1", badge.Find("NotificationBadgeText").GetComponent<TextMeshProUGUI>().text);

                // pressed: the battle log on the defenses, which become seen, and the badge goes
                MapEditorTests.press(button.GetComponent<Button>());
                GUIBattleLogDialog log = GUIManager.Instance.getGUIDialogContent<GUIBattleLogDialog>(GUIManager.EDialogs.BattleLogDialog);
                Assert.True(log.gameObject.activeSelf);
                Assert.Equal(2, log.transform.Find("Common/LeftContaint/ScrollDefense/List").childCount);
                Assert.False(badge.gameObject.activeSelf);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
