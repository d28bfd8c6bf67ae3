using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The social features from the booted village: daily quests, ranks, tournament, showdown, clans and chat, each through the
// buttons and methods a player's press reaches, against the game server stand-in.
public class SocialTests
{
    /// <summary>
    /// Looked up on every call instead of being cached, so code that runs after a doReload reads
    /// whatever main player DataPersistent holds at that moment.
    /// </summary>
    static Player mainPlayer() { return DataPersistent.Instance.getMainPlayer(); }

    // A player past the tutorial (its end kept on the device) starts in the village.
    static void boot(TestGame game)
    {
        // The account it boots is whichever one GameClient holds credentials for. Several tests
        // call setCredentials with a Rival's token first, so the booted game plays as that Rival.
        Assert.True(game.bootPastTheTutorial());
    }

    static T page<T>(GUIManager.EDialogs type) where T : GUIDialogContent
    {
        // A page's content exists only once its dialog has been registered. Waiting for that first
        // keeps openDialog from being asked for a page that is not there yet.
        Assert.True(TestGame.runUntil(() => SingletonMono<GUIManager>.Instance.getGUIDialogContent(type) != null));
        // openDialog must report success. The two frames that follow let the page turn itself on
        // before the caller reads its widgets.
        Assert.True(SingletonMono<GUIManager>.Instance.openDialog(type));
        TestGame.frames(2);
        // The cast is unchecked against T, so asking for the wrong page type throws
        // InvalidCastException here rather than failing later on a missing field.
        return (T)SingletonMono<GUIManager>.Instance.getGUIDialogContent(type);
    }

    static void press(Button button)
    {
        // Checks only that the button is active in the hierarchy, not that it is enabled or
        // interactable. Unlike MapEditorTests.press, it can therefore invoke a greyed-out button's
        // handlers.
        Assert.True(button.gameObject.activeInHierarchy);
        // Invokes the listeners directly, with no pointer event, and then gives them two frames to
        // take effect.
        button.onClick.Invoke();
        TestGame.frames(2);
    }

    // The accept (or decline) button of the confirmation dialog the last press opened, once it is up
    static void accept(bool decline = false)
    {
        // The confirmation dialog is one shared instance, so the one that waits here is whichever
        // dialog the last press brought up.
        GUIConfirmationDialog dialog = SingletonMono<BothGUIManager>.Instance.getConfirmationDialog();
        // Waiting until the dialog is visible and not hiding keeps the press off a dialog that is
        // still closing from an earlier answer.
        Assert.True(TestGame.runUntil(() => dialog.isVisible() && !dialog.isHiding()));
        // The decline flag picks the second button. The share test relies on this to choose its
        // second option.
        press(dialog.transform.Find(decline ? "Dialog/Content/TwoButtons/ButtonDecline" : "Dialog/Content/TwoButtons/ButtonAccept").GetComponent<Button>());
    }

    //---------------------------------------------------------------------------------------------
    // Daily quests

    [Fact]
    public void aCompletedDailyQuestIsClaimedForItsRewardAndARunningOneIsSkippedForANewOne()
    {
        using (TestGame game = new TestGame())
        {
            boot(game);
            DailyQuests quests = mainPlayer().DailyQuests;
            DailyQuestDialog dialog = page<DailyQuestDialog>(GUIManager.EDialogs.DailyQuestDialog);
            QuestRegisterView[] views = dialog.DailyQuestBoardView.QuestRegisterViews;
            QuestRegister first = quests.QuestRegisters[0];
            // A fresh quest starts with a count of 0. Its row shows the count over its target, for
            // example "0/3" for a quest whose DataMaxCount is 3, and its claim corner stays
            // hidden.
            Assert.Equal(0, first.Data.NextInCt);
            Assert.Equal("0/" + first.Data.DataMaxCount, views[0].QuestAmountText.text);
            Assert.False(views[0].RightTopClaim.activeSelf);

            // A battle completes the first quest and sends it
            first.AddCurrentValue(first.Data.DataMaxCount);
            first.SendQuestToServer();
            // The claim corner only shows once the completed quest has been sent.
            Assert.True(views[0].RightTopClaim.activeSelf);
            PlayerInfo info = mainPlayer().getPlayerInfo();
            ResourceManager resources = mainPlayer().getResourceManager();
            // Read before the claim, because the reward's resource comes from the quest's data,
            // and the counts taken next are the base for the comparisons after the claim.
            EResource reward = DailyQuests.rewardResource(first.Data);
            int crowns = info.getCrowns(), before = resources.getCurrentValue(reward);
            press(views[0].ClaimButton);
            // The confirmation only comes up when the storage cannot hold the whole reward, so it
            // is answered only when it is visible.
            if (SingletonMono<BothGUIManager>.Instance.getConfirmationDialog().isVisible())
                accept();   // the storage cannot take it all
            Assert.Equal(crowns + first.Data.CrownsAmount, info.getCrowns());
            // Compared with "greater" and not with an exact sum, because a full storage may take
            // less than the quest grants.
            Assert.True(resources.getCurrentValue(reward) > before);
            Assert.True(first.Data.Claimed);
            Assert.True(views[0].Center.activeSelf);
            // One claimed quest moves the day's counter to 1 and its bar to "1/5". Five claims
            // fill the bar.
            Assert.Equal(1, quests.QuestCounter.CurrentQuestsClaimed);
            Assert.Equal("1/5", dialog.DailyQuestCounterView.QuestBarFillerText.text);

            // Skipping the second gives a new quest and no other skip until the cool-down is over
            QuestRegisterData skipped = quests.QuestRegisters[1].Data;
            // Skip goes through the shared confirmation, which is accepted on the next line.
            views[1].Skip();
            accept();
            // A skipped slot gets a new data object, so a reference check is enough to show that
            // the quest changed. The new quest starts again at 0.
            Assert.NotSame(skipped, quests.QuestRegisters[1].Data);
            Assert.Equal(0, quests.QuestRegisters[1].Data.NextInCt);
            // SkipCt is a time in seconds that lies ahead of the server's now. Until that time
            // passes, no slot may be skipped, which is why both of the other skip buttons are
            // hidden.
            Assert.True(quests.SkipCt > SingletonMono<GlobalTimePlanner>.Instance.nowSecAsInt());
            Assert.False(views[1].SkipButton.gameObject.activeSelf);
            Assert.False(views[2].SkipButton.gameObject.activeSelf);
        }
    }

    // A battle completes the slot's quest, then its claim button is pressed
    static void completeAndClaim(DailyQuestDialog dialog, int slot)
    {
        // Shared by the two-day test. The same steps as the single claim above, applied to any
        // slot.
        QuestRegister register = mainPlayer().DailyQuests.QuestRegisters[slot];
        register.AddCurrentValue(register.Data.DataMaxCount);
        register.SendQuestToServer();
        press(dialog.DailyQuestBoardView.QuestRegisterViews[slot].ClaimButton);
        // Answers the storage overflow confirmation when it comes up, as in the first test.
        if (SingletonMono<BothGUIManager>.Instance.getConfirmationDialog().isVisible())
            accept();
        Assert.True(register.Data.Claimed);
    }

    [Fact]
    public void fiveClaimedQuestsOverTwoDaysFillTheBarWhoseGemsAreClaimedOnce()
    {
        using (TestGame game = new TestGame())
        {
            boot(game);
            DailyQuestDialog dialog = page<DailyQuestDialog>(GUIManager.EDialogs.DailyQuestDialog);
            // Claims every slot of the first day. That is not enough to fill the bar, so its gem
            // claim button stays hidden.
            for (int slot = 0; slot < DailyQuests.NUM_QUESTS; slot++)
                completeAndClaim(dialog, slot);
            Assert.False(dialog.DailyQuestCounterView.ClaimButton.gameObject.activeSelf);

            // The next day (by the server's clock) the emptied slots have new quests
            Func<double> clock = game.server.Clock;
            // Moves the server's clock 25 hours ahead, past a whole day, without touching the
            // game's own clock. The original function is kept so it can be restored.
            game.server.Clock = () => clock() + 25 * 3600;
            try
            {
                // A reload followed by the start flow makes the game fetch its quests again under
                // the shifted clock.
                SingletonMono<GameApplication>.Instance.doReload();
                Assert.True(TestGame.runStartFlow());
                DailyQuests quests = mainPlayer().DailyQuests;
                // The bar's count carries over into the new day: it still holds the 3 claims of
                // the day before, while every slot now holds an unclaimed quest.
                Assert.Equal(3, quests.QuestCounter.CurrentQuestsClaimed);
                foreach (QuestRegister register in quests.QuestRegisters)
                    Assert.False(register.Data.Claimed);
                dialog = page<DailyQuestDialog>(GUIManager.EDialogs.DailyQuestDialog);
                completeAndClaim(dialog, 0);
                // Two more claims bring the count to 5, for example 3 + 2, which fills the bar.
                completeAndClaim(dialog, 1);
                Assert.Equal("5/5", dialog.DailyQuestCounterView.QuestBarFillerText.text);

                ResourceManager resources = mainPlayer().getResourceManager();
                int gems = resources.getCurrentValue(EResource.GEMS);
                // Claiming the full bar adds exactly GemsReward gems, sets the bar back to "0/5"
                // and hides the button again, so the gems can only be claimed once per filled bar.
                press(dialog.DailyQuestCounterView.ClaimButton);
                Assert.Equal(gems + quests.QuestCounter.GemsReward, resources.getCurrentValue(EResource.GEMS));
                Assert.Equal("0/5", dialog.DailyQuestCounterView.QuestBarFillerText.text);
                Assert.False(dialog.DailyQuestCounterView.ClaimButton.gameObject.activeSelf);
            }
            finally
            {
                // Restored even when an assertion fails, so nothing after this test runs on the
                // shifted clock.
                game.server.Clock = clock;
            }
        }
    }

    //---------------------------------------------------------------------------------------------
    // Ranks

    [Fact]
    public void theRankDialogShowsTheServersTopPlayersThePlayersPlaceAndItsHonorPayoutBand()
    {
        using (TestGame game = new TestGame())
        {
            boot(game);
            Rival rival = new Rival(game, "Rival");
            // Six crowns from a claimed quest put the rival on the board. The test later checks
            // that the rival ranks above the player.
            rival.claimQuestCrowns(6);
            GUIRankDialog rank = page<GUIRankDialog>(GUIManager.EDialogs.RankDialog);

            // Top players: the server's board row by row, the player's own place in the bar below
            Transform tab = rank.transform.Find("Content/TabTopPlayers");
            GUIRankPlayerInfo own = tab.Find("Bot/PlayerRankInfo").GetComponent<GUIRankPlayerInfo>();
            // The player's own bar is filled from a server answer, so the test waits until it
            // shows the player's name before reading the board.
            Assert.True(TestGame.runUntil(() => own._playerName.text == mainPlayer().getPlayerInfo().getPlayerName()));
            // Reads the same leaderboard route the game uses, with room for 100 players, as the
            // reference the rows are compared with, row by row.
            JSONArray board = rival.get("/leaderboard/players?n=100")["players"].AsArray;
            RectTransform rows = tab.Find("Bot/Scroll").GetComponent<ScrollRect>().content;
            int place = 0, rivalPlace = 0;
            for (int i = 0; i < board.Count; i++)
            {
                GUIRankPlayerInfo row = rows.GetChild(i).GetComponent<GUIRankPlayerInfo>();
                Assert.True(row.gameObject.activeSelf);
                // Rows are numbered from 1 with a trailing dot, so row index 0 shows "1.".
                Assert.Equal((i + 1) + ".", row._position.text);
                Assert.Equal(board[i]["pn"].Value, row._playerName.text);
                Assert.Equal(board[i]["cr"].Value, row._rankAmount.text);
                // Records where the player and the rival stand on the server's board. Places are
                // 1-based, so the matching row index is one less.
                if (board[i]["pid"].Value == mainPlayer().getPlayerInfo().getPlayerID()) place = i + 1;
                if (board[i]["pid"].Value == rival.uid) rivalPlace = i + 1;
            }
            // Any row beyond the board must be an inactive row left in the list, never a shown
            // row.
            Assert.True(rows.childCount == board.Count || !rows.GetChild(board.Count).gameObject.activeSelf);
            Assert.Equal(place + ".", own._position.text);
            Assert.Equal(mainPlayer().getPlayerInfo().getCrowns().ToString(), rows.GetChild(place - 1).GetComponent<GUIRankPlayerInfo>()._rankAmount.text);
            Assert.Equal("Rival", rows.GetChild(rivalPlace - 1).GetComponent<GUIRankPlayerInfo>()._playerName.text);
            Assert.True(rivalPlace < place);

            // Top clans: the first clan's row with its badge, honor payouts, members and crowns
            rival.cmd("CreateClan", rival.uid, rival.name, "0", "0", "1", "Rival Clan", "", "0", "0", "RIV", "1", "1", "2", "0");
            JSONNode first = rival.get("/leaderboard/clans?n=1")["clans"][0];
            rank.clickTopClanTab();
            Transform clanRow = rank.transform.Find("Content/TabTopClans/Bot/Scroll").GetComponent<ScrollRect>().content.GetChild(0);
            // The clan tab loads when it is clicked, so the test waits until its first row shows
            // the position "1.".
            Assert.True(TestGame.runUntil(() => rowText(clanRow, "Position") == "1."));
            // Matched with EndsWith, so the badge's text may carry something in front of the
            // clan's name.
            Assert.EndsWith(first["cn"].Value, clanRow.Find("Clan").GetComponent<GUIClanBadge>()._clanNameText.text);
            // The first clan's honor payout is whatever the payout table gives for place 1.
            Assert.Equal(HonorPayoutModel.getHonorPayout(1).ClanHonorPayout.ToString(), rowText(clanRow, "HonorAmount1"));
            // Members are shown as the server's count over the CLAN_MAX_MEMBERS global, for
            // example "1/50" when that global is 50.
            Assert.Equal(first["m"].Value + "/" + BaseModel<GlobalsModel>.FindByName("CLAN_MAX_MEMBERS").NumberValue, rowText(clanRow, "MembersAmount"));
            Assert.Equal(first["ccr"].Value, rowText(clanRow, "RankAmount"));

            // My league: the player's crowns
            rank.clickMyLeague();
            Assert.Equal(mainPlayer().getPlayerInfo().getCrowns().ToString(), rank.transform.Find("Content/TabMyLeague/Top/CurrentCrowns/CrownText").GetComponent<TMPro.TextMeshProUGUI>().text);

            // Honor payouts: one row per payout band, the player's band marked
            rank.clickInHonorPayoutButton();
            TestGame.frames(2);
            // The payout button opens a dialog of its own. The two frames above let it fill its
            // list before it is read.
            GUIHonorPayoutDialog payouts = (GUIHonorPayoutDialog)SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.HonorPayoutDialog);
            Transform list = payouts.transform.Find("Bot/Scroll/UIList");
            HonorPayoutModel[] bands = HonorPayoutModel.getAllExcelRows();
            Assert.Equal(bands.Length, list.childCount);
            // Finds the player's band by reference in the table's rows. If getHonorPayout returned
            // an object that is not in that array, IndexOf would give -1, and every row would then
            // be expected to be white.
            int band = Array.IndexOf(bands, HonorPayoutModel.getHonorPayout(place));
            for (int i = 0; i < bands.Length; i++)
                Assert.Equal(i == band ? Color.gray : Color.white, list.GetChild(i).Find("BG").GetComponent<Image>().color);

            // The leagues dialog: a row a league level, with its name and the crowns it needs
            Transform leagues = page<GUILeaguesDialog>(GUIManager.EDialogs.LeagueDialog).transform.Find("Bot/Scroll/UIList");
            // The league table in the game data has three league levels, and the third one is
            // named "Wood League III" and needs 200 crowns.
            Assert.Equal(3, leagues.childCount);
            Assert.Equal("Wood League III", leagues.GetChild(2).Find("Name").GetComponent<TMPro.TextMeshProUGUI>().text);
            Assert.Equal("200", leagues.GetChild(2).Find("CrownAmount").GetComponent<TMPro.TextMeshProUGUI>().text);
        }
    }

    //---------------------------------------------------------------------------------------------
    // Tournament

    static string rowText(Transform row, string child)
    {
        // Transform.Find returns null for a missing child, so a wrong path ends in a
        // NullReferenceException and not in an assertion failure.
        return row.Find(child).GetComponent<TMPro.TextMeshProUGUI>().text;
    }

    [Fact]
    public void wonStarsEnterTheLeaguesTournamentWhoseBoardShowsThePlayersAndWhoseEndPaysThePlace()
    {
        using (TestGame game = new TestGame())
        using (Rival self = new Rival(game, "Chief"))
        using (Rival lancer = new Rival(game, "Lancer"))
        {
            // Both the tournament length and the clock are kept so the finally block can restore
            // them.
            long length = game.server.TournamentSec;
            System.Func<double> clock = game.server.Clock;
            // A 20-second tournament ends within the wait further down, which gives the player
            // time to join before it closes.
            game.server.TournamentSec = 20;
            // the tournaments that earlier tests of the run opened take players no longer
            game.server.Clock = () => clock() + game.server.TournamentOpenSec;
            try
            {
                // Another player of the league has opened its tournament
                int id = lancer.cmd("TournamentJoin", "409001", "2")["id"].AsInt;
                // Credentials set before boot make the game play as the "Chief" rival's account,
                // which is the name the board is expected to show.
                Prot2D.Game.Client.GameClient.setCredentials(self.token, self.uid);
                boot(game);

                // The stars of won battles enter the player
                Tournament tournament = mainPlayer().Tournament;
                Assert.Null(tournament.Current);
                // Reaching ENTER_STARS makes the game join on its own. Current then fills in once
                // the server has answered.
                tournament.AddStarsToEnterTournament(Tournament.ENTER_STARS);
                Assert.True(TestGame.runUntil(() => tournament.Current != null));
                Assert.Equal(id, tournament.Current.Id);

                // The board: the first to join leads while nobody has scored, the places' gems shown
                TournamentDialog dialog = page<TournamentDialog>(GUIManager.EDialogs.TournamentDialog);
                RectTransform rows = dialog.LeaderboardView.ScrollRect.content;
                Assert.True(TestGame.runUntil(() => rows.childCount >= 2 && rows.GetChild(1).gameObject.activeSelf));
                // Nobody has scored yet, so the order is the order of joining: the lancer first,
                // the player second.
                Assert.Equal(new[] { "#1", "Lancer" }, new[] { rowText(rows.GetChild(0), "PositionText"), rowText(rows.GetChild(0), "NameText") });
                Assert.Equal(new[] { "#2", "Chief" }, new[] { rowText(rows.GetChild(1), "PositionText"), rowText(rows.GetChild(1), "NameText") });
                // The league model whose second-place gems the board and the payout must match.
                LeaguesModel league = BaseModel<LeaguesModel>.getByTID(TID.TID_LEAGUE_WOOD, 2);
                Assert.Equal(league.TournamentGemsRewardSecond.ToString(), rowText(rows.GetChild(1), "GemsRewardText"));
                // All dialogs are closed so the end of the tournament arrives while no page is
                // open.
                SingletonMono<GUIManager>.Instance.hideAllDialogs();

                // The end: second place's gems, and the result shown first by the rank dialog's tournament tab
                ResourceManager resources = mainPlayer().getResourceManager();
                int gems = resources.getCurrentValue(EResource.GEMS);
                // Uses a longer limit than the default, covering the rest of the 20 seconds.
                Assert.True(TestGame.runUntil(() => tournament.Current == null, 60));
                // The stored Position counts from 0. Position 1 is second place, and the finish
                // dialog below shows it as "#2".
                Assert.Equal(1, tournament.History[0].Position);
                Assert.Equal(gems + league.TournamentGemsRewardSecond, resources.getCurrentValue(EResource.GEMS));
                // The finish details are pending until the rank dialog's tournament tab shows them
                // once and then clears the flag.
                Assert.True(tournament.IsAnyTournamentFinishDetails);
                GUIRankDialog rank = page<GUIRankDialog>(GUIManager.EDialogs.RankDialog);
                rank.clickTournamentTab();
                TestGame.frames(2);
                TournamentFinishDialog finish = (TournamentFinishDialog)SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.FinishTournamentDialog);
                Assert.True(finish.gameObject.activeInHierarchy);
                Assert.Equal("#2", finish.PositionText.text);
                Assert.Equal(league.TournamentGemsRewardSecond.ToString(), finish.RewardText.text);
                Assert.False(tournament.IsAnyTournamentFinishDetails);
            }
            finally
            {
                // Restores the length and the clock whether or not the test passed.
                game.server.TournamentSec = length;
                game.server.Clock = clock;
            }
        }
    }

    //---------------------------------------------------------------------------------------------
    // Showdown

    // A village of main_player.json for that player: its town hall at that level, its kind ("t") as given
    static string writeVillage(string uid, string name, int townHallLevel, TID kind)
    {
        // Template and output share the directory the game reads its game states from. The new
        // file is named after the uid, and the caller deletes it.
        string dir = System.IO.Path.Combine(Application.streamingAssetsPath, "level", "gamestates");
        JSONNode state = JSON.Parse(System.IO.File.ReadAllText(System.IO.Path.Combine(dir, "main_player.json")));
        state["pi"]["pid"] = uid;
        state["pi"]["pn"] = name;
        // The kind is written as the TID's number in text form, the way the file stores its
        // values.
        state["pi"]["t"] = ((int)kind).ToString();
        // Every building entry whose "t" is the town hall's TID gets the new level. If no entry
        // matches, the file keeps the template's levels.
        foreach (JSONNode building in state["bm"]["b"].AsArray)
            if (building["t"].AsInt == (int)TID.TID_BUILDING_TOWN_HALL)
                building["l"] = townHallLevel.ToString();
        string file = System.IO.Path.Combine(dir, uid + ".json");
        System.IO.File.WriteAllText(file, state.ToString());
        return file;
    }

    [Fact]
    public void aShowdownIsJoinedLeftAndJoinedAgainItsBoardAndBattleLogShowTheRivalsWhoAreScoutedInOrder()
    {
        using (TestGame game = new TestGame())
        using (Rival self = new Rival(game, "Chief"))
        using (Rival duke = new Rival(game, "Duke"))
        {
            string village = writeVillage(self.uid, "Chief", 3, TID.TID_BIG_MAP_NODE_PVP);
            string rivalVillage = writeVillage(duke.uid, "Duke", 3, TID.TID_SHOWDOWN_PVP);
            try
            {
                Prot2D.Game.Client.GameClient.setCredentials(self.token, self.uid);
                boot(game);
                Showdown showdown = mainPlayer().Showdown;
                Assert.True(showdown.ReachesMinTownhallLevelRequired);
                // ENTER_STARS stands in for the stars won in battles, which is enough to enter the
                // showdown. The tab shows them as "6/6".
                showdown.AddStarsToEnterShowdown(Showdown.ENTER_STARS);   // won in battles

                // The rank dialog's showdown tab: enter, then leave while it waits for players
                GUIRankDialog rank = page<GUIRankDialog>(GUIManager.EDialogs.RankDialog);
                rank.clickShowdownTab();
                GUIShowdownManagementView management = rank._tabShowdown.ShowdownManagement;
                Assert.Equal(GUIShowdownManagementView.Section.ShowdownEnter, management.GetSection);
                Assert.Equal("6/6", management.EnterShowdownView.StartsText.text);
                press(management.EnterShowdownView.StartButton);
                // The section changes after the server answers, so the test waits for it to become
                // Prestart instead of reading it at once.
                Assert.True(TestGame.runUntil(() => management.GetSection == GUIShowdownManagementView.Section.ShowdownPrestart));
                int size = ShowdownModel.FindByName("Bracket1").MaxShowdownPlayers;
                // Right after joining, the bracket holds only the player, so the count reads "1/"
                // followed by the bracket's size.
                Assert.Equal("1/" + size, management.ShowdownPreStartView.NumberPlayersText.text);
                press(management.ShowdownPreStartView.CancelButton);
                Assert.True(TestGame.runUntil(() => management.GetSection == GUIShowdownManagementView.Section.ShowdownEnter));
                // Cancelling while it waits leaves no current showdown, and the tab goes back to
                // the enter section.
                Assert.Null(showdown.Current);

                // Joined again; rivals fill it and it starts
                press(management.EnterShowdownView.StartButton);
                Assert.True(TestGame.runUntil(() => showdown.Current != null));
                duke.cmd("ShowdownJoin", "Bracket1");
                // Starting from 2, the loop adds size - 2 more players. Together with the player
                // and Duke, that makes a full bracket: with a size of 4, the loop runs for i = 2
                // and i = 3. These rivals never connect a socket, so disposing them does nothing.
                for (int i = 2; i < size; i++)
                    using (Rival other = new Rival(game, "Knight" + i))
                        other.cmd("ShowdownJoin", "Bracket1");
                Assert.True(TestGame.runUntil(() => management.GetSection == GUIShowdownManagementView.Section.ShowdownStarted, 30));

                // The rival's attack on the player leads the board and is in the battle log
                JSONClass battle = new JSONClass();
                // "di" is set to the player's uid, "s" becomes Duke's score of 2 on the board, and
                // "d" becomes the "60%" that the battle log shows.
                battle["di"] = self.uid;
                battle["s"] = "2";
                battle["d"] = "60";
                duke.cmd("EndBattle", battle.ToString());
                press(management.ShowdownStartedView.ShowdownButton);
                GUIShowdownDialog board = (GUIShowdownDialog)SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.ShowdownDialog);
                RectTransform rows = board.ShowdownLeaderboardView.ScrollRect.content;
                // Waits until the last of the bracket's rows is active, so every player is listed
                // before the first two rows are read.
                Assert.True(TestGame.runUntil(() => rows.childCount >= size && rows.GetChild(size - 1).gameObject.activeSelf));
                GUIShowdownPlayerRegisterView first = rows.GetChild(0).GetComponent<GUIShowdownPlayerRegisterView>();
                GUIShowdownPlayerRegisterView second = rows.GetChild(1).GetComponent<GUIShowdownPlayerRegisterView>();
                Assert.Equal(new[] { "1.", "Duke", "2" }, new[] { first.PositionText.text, first.NameText.text, first.ScoreText.text });
                Assert.Equal(new[] { "2.", "Chief", "0" }, new[] { second.PositionText.text, second.NameText.text, second.ScoreText.text });

                // The battle log opens as a separate dialog. The two frames let it appear before
                // its list is read.
                board.ShowdownLeaderboardView.ClickBattlesLog();
                TestGame.frames(2);
                ShowdownBattleLogDialog battles = (ShowdownBattleLogDialog)SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.ShowdownBatteLogDialog);
                RectTransform logRows = battles.ShowdownBattleLogLeaderboardView.ScrollRect.content;
                Assert.True(TestGame.runUntil(() => logRows.childCount >= 1 && logRows.GetChild(0).gameObject.activeSelf));
                GUIShowdownBattleLogRegisterView logged = logRows.GetChild(0).GetComponent<GUIShowdownBattleLogRegisterView>();
                Assert.Equal(new[] { "Duke", "Chief", "60%" }, new[] { logged.AttackerNameText.text, logged.DefenderNameText.text, logged.DestroyedText.text });

                // Attack: the rivals not attacked yet come first; the first is scouted, then attacked from its map
                SingletonMono<GUIManager>.Instance.hideAllDialogs();
                TestGame.frames(30);
                board = page<GUIShowdownDialog>(GUIManager.EDialogs.ShowdownDialog);
                Assert.True(TestGame.runUntil(() => board.ShowdownLeaderboardView.AttackButton.interactable));
                board.ShowdownLeaderboardView.ClickInAttackButton();
                SceneManager scenes = SingletonMono<SceneManager>.Instance;
                // An attack from the board first opens a scout of a rival's map. The test waits
                // for the scout scene whose player is Duke.
                Assert.True(TestGame.runUntil(() => scenes.isScout() && ((BattleMapScene)scenes.getCurScene()).playerID == duke.uid, 30));
                // The scout's interface is created with the scene, and its counter is filled
                // later, so the test waits until the counter's text is no longer empty.
                Assert.True(TestGame.runUntil(() => UnityEngine.Object.FindObjectOfType<AttackGUIManager>() != null
                    && UnityEngine.Object.FindObjectOfType<AttackGUIManager>().GUIAttackShowdown.AttackBtnCounterText.text != ""));
                GUIShowdownAttack scoutBar = UnityEngine.Object.FindObjectOfType<AttackGUIManager>().GUIAttackShowdown;
                Assert.True(scoutBar.gameObject.activeInHierarchy);
                // The counter runs over the other players only, so it is out of size - 1. Duke is
                // enemy 1.
                Assert.Equal("Enemy 1/" + (size - 1), scoutBar.AttackBtnCounterText.text);
                press(scoutBar.AttackBtn);
                // Pressing attack on the scout bar turns the scout into an attack on the same map.
                Assert.True(TestGame.runUntil(() => scenes.isAttack() && ((BattleMapScene)scenes.getCurScene()).playerID == duke.uid, 30));
            }
            finally
            {
                // Both village files are deleted whatever the result.
                System.IO.File.Delete(village);
                System.IO.File.Delete(rivalVillage);
            }
        }
    }

    //---------------------------------------------------------------------------------------------
    // Clans

    static T tab<T>(GUIDialogContent page, string path) where T : Component
    {
        // Finds a component by a path under a dialog page. A wrong path throws a
        // NullReferenceException.
        return page.transform.Find(path).GetComponent<T>();
    }

    // The member rows the clan's info tab shows, by player id
    static GUIClanUserInfo memberRow(GUIClanDialog dialog, string playerId)
    {
        // Rows are refilled whenever the clan info arrives. Inactive rows and rows without a user
        // are passed over, and null means the member is not shown yet.
        Transform rows = dialog.transform.Find("Content/TabMyClan/Bot/Scroll/Content");
        for (int i = 0; i < rows.childCount; i++)
        {
            GUIClanUserInfo row = rows.GetChild(i).GetComponent<GUIClanUserInfo>();
            if (row.gameObject.activeSelf && row.getUserInfo() != null && row.getUserInfo().id == playerId)
                return row;
        }
        return null;
    }

    // A press on a member's row opens the menu of what the player may do to him, once the last menu has gone (an
    // answer of the clan's info that comes in later closes the menu again: the player presses again)
    // (the rows are filled again by each answer, so the member's row is looked up before each press)
    static void openMenu(GUIPlayerInfoMenu menu, GUIClanDialog clans, string playerId)
    {
        // Up to five tries. Each try waits for the previous menu to be gone and looks the row up
        // again, because a refill may have replaced the rows.
        for (int tries = 0; tries < 5; tries++)
        {
            Assert.True(TestGame.runUntil(() => !menu.isVisible()));
            memberRow(clans, playerId).click();
            // A menu that does not open within the short limit just leads to the next try.
            if (!TestGame.runUntil(() => menu.isVisible() && !menu.isHidding(), 5))
                continue;
            // Twenty frames give a late clan answer time to close the menu. Only a menu that is
            // still open after them counts as open.
            TestGame.frames(20);
            if (menu.isVisible() && !menu.isHidding())
                return;
        }
        Assert.Fail("the member's menu does not stay open");
    }

    static JSONNode clanOnServer(Rival asker, string clanId)
    {
        // Asks the server directly, as the given rival, for the clan's data under "c".
        return asker.cmd("RequestClanInfo", clanId)["c"];
    }

    static int roleOnServer(Rival asker, string clanId, string playerId)
    {
        // Reads the member's role from the server's roster. A result of -1 means the player is not
        // in the clan, which the kick and leave checks use.
        foreach (JSONNode member in clanOnServer(asker, clanId)["roster"].AsArray)
            if (member["pid"].Value == playerId) return member["cro"].AsInt;
        return -1;
    }

    [Fact]
    public void aClanIsCreatedItsLeaderPromotesDemotesAndKicksOutAMemberAndChangesItsSettings()
    {
        using (TestGame game = new TestGame())
        using (Rival rival = new Rival(game, "Squire"))
        {
            boot(game);
            ResourceManager resources = mainPlayer().getResourceManager();
            // Read before the creation so the cost can be checked afterwards.
            int gold = resources.getCurrentValue(EResource.GOLD);

            // Create: from the search tab's button, a name and a free tag, for the clan's gold cost
            GUIClanDialog clans = page<GUIClanDialog>(GUIManager.EDialogs.ClanDialog);
            tab<GUISearchClanTab>(clans, "Content/TabSearchClan").clickInCreateClan();
            GUICreateClanDialog create = (GUICreateClanDialog)SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.CreateClanDialog);
            create.transform.Find("LeftContent/ClanNameInput").GetComponent<TMPro.TMP_InputField>().text = "Round Table";
            // The end-of-edit handlers are called by hand, because text set from code does not end
            // an edit in the input field.
            create.onFinishWriteClanName("Round Table");
            create.transform.Find("LeftContent/ClanTagInput").GetComponent<TMPro.TMP_InputField>().text = "RT";
            create.onFinishWriteClanTag("RT");
            TMPro.TextMeshProUGUI tagCheck = create.transform.Find("LeftContent/ClanTagCheck").GetComponent<TMPro.TextMeshProUGUI>();
            // The tag check only shows once the server has answered. Green means the tag is free.
            Assert.True(TestGame.runUntil(() => tagCheck.gameObject.activeSelf));
            Assert.Equal(Color.green, tagCheck.color);
            create.clickInCreateClan();
            ClanSys clan = mainPlayer().getClanSys();
            Assert.True(TestGame.runUntil(() => clan.hasClan()));
            string clanId = clan.getClanInfo().id;
            // Creating the clan costs exactly the CREATE_CLAN_COST global in gold.
            Assert.Equal(gold - BaseModel<GlobalsModel>.FindByName("CREATE_CLAN_COST").NumberValue, resources.getCurrentValue(EResource.GOLD));
            Assert.Equal("Round Table", clanOnServer(rival, clanId)["cn"].Value);

            // A player joins; the leader sees him in the clan's tab and promotes, demotes and kicks him out from his menu
            rival.connect();
            rival.cmd("JoinClan", clanId, rival.uid, rival.name, "0", "0", "1");
            SingletonMono<GUIManager>.Instance.hideAllDialogs();
            TestGame.frames(30);
            // The page is reopened so that it shows the clan's info tab with the new member.
            clans = page<GUIClanDialog>(GUIManager.EDialogs.ClanDialog);
            Assert.True(TestGame.runUntil(() => memberRow(clans, rival.uid) != null));
            Assert.NotNull(memberRow(clans, mainPlayer().getPlayerInfo().getPlayerID()));
            TestGame.runUntil(() => false, 0.5);   // the page's other refresh (the dialog shown again after the creation) lands first
            GUIPlayerInfoMenu menu = tab<GUIPlayerInfoMenu>(clans, "Content/TabMyClan/Bot/PlayerInfoMenu");

            openMenu(menu, clans, rival.uid);
            menu.clickInPromote();
            // Roles are read from the server. After a promotion the member's role is 1, and after
            // the demotion it is back to 0.
            Assert.True(TestGame.runUntil(() => roleOnServer(rival, clanId, rival.uid) == 1));
            openMenu(menu, clans, rival.uid);
            menu.clickInDemote();
            Assert.True(TestGame.runUntil(() => roleOnServer(rival, clanId, rival.uid) == 0));
            openMenu(menu, clans, rival.uid);
            menu.clickInKickOut();
            accept();
            // The leave event's name carries the clan's tag. The kicked player's own event must
            // name this clan.
            JSONNode kicked = rival.waitFor("LeaveClan:RT", data => data["pid"].Value == rival.uid);
            Assert.NotNull(kicked);
            Assert.Equal(clanId, kicked["ci"].Value);
            Assert.Equal(-1, roleOnServer(rival, clanId, rival.uid));

            // Settings: a new description, kept by the server
            clans.clickInClanSettings();
            // The settings page is the same create dialog content as the creation used, so its
            // fields are filled and its handlers called through the same reference.
            TestGame.frames(2);
            create.transform.Find("LeftContent/ClanDetailsInput").GetComponent<TMPro.TMP_InputField>().text = "Knights only";
            create.onFinishWriteDetails("Knights only");
            create.clickInSettingClan();
            Assert.True(TestGame.runUntil(() => clanOnServer(rival, clanId)["cd"].Value == "Knights only"));
        }
    }

    // The clan element the search tab shows for that clan
    static GUIClanInfoElement clanRow(GUIClanDialog dialog, string clanId)
    {
        // Like memberRow, but for the search tab's clan rows, and it returns null until the
        // searched clan is listed.
        Transform rows = dialog.transform.Find("Content/TabSearchClan/Bot/Scroll/Content");
        for (int i = 0; i < rows.childCount; i++)
        {
            GUIClanInfoElement row = rows.GetChild(i).GetComponent<GUIClanInfoElement>();
            if (row.gameObject.activeSelf && row.getClanInfo() != null && row.getClanInfo().id == clanId)
                return row;
        }
        return null;
    }

    [Fact]
    public void aPlayerFindsAClanJoinsItAsksForTroopsDonatesTroopsAndLeaves()
    {
        using (TestGame game = new TestGame())
        using (Rival leader = new Rival(game, "Alpha"))
        {
            // The leader creates the clan through the server before the game boots, and its id is
            // taken from the result's "ci".
            string clanId = leader.cmd("CreateClan", leader.uid, leader.name, "0", "0", "1", "Wolf Pack", "Hunters", "0", "0", "WOLF",
                "1", "1", "2", "0")["result"]["ci"].Value;
            // Connecting before the boot means the leader collects every chat event the player's
            // actions send.
            leader.connect();
            boot(game);
            string me = mainPlayer().getPlayerInfo().getPlayerID();

            // Search by name, then the clan's row opens its info with the join button
            GUIClanDialog clans = page<GUIClanDialog>(GUIManager.EDialogs.ClanDialog);
            GUISearchClanTab search = tab<GUISearchClanTab>(clans, "Content/TabSearchClan");
            clans.transform.Find("Content/TabSearchClan/Top/Data/FindClan/FindClanInput").GetComponent<TMPro.TMP_InputField>().text = "Wolf";
            // As with the clan name input, the text is set first and then the tab's handler is
            // called with it.
            search.onWriteSomething("Wolf");
            search.clickInSearch();
            Assert.True(TestGame.runUntil(() => clanRow(clans, clanId) != null));
            // A row's click shows the clan in the info tab. The join button appears because the
            // player is not a member.
            clanRow(clans, clanId).click();
            GUIClanInfoTab info = tab<GUIClanInfoTab>(clans, "Content/TabMyClan");
            Assert.True(TestGame.runUntil(() => info.getClanInfo() != null && info.getClanInfo().id == clanId));
            Assert.True(TestGame.runUntil(() => memberRow(clans, leader.uid) != null));
            Assert.True(clans.transform.Find("Content/TabMyClan/Top/Data/DescAndButtons/JoinButton").gameObject.activeSelf);

            // Join: the clan is the player's, its chat tells the members
            info.clickInJoinClan();
            ClanSys clan = mainPlayer().getClanSys();
            Assert.True(TestGame.runUntil(() => clan.hasClan()));
            Assert.Equal(clanId, clan.getClanInfo().id);
            // Joining sends a join message to the clan's chat. It must come from this player, and
            // the server must list the player with role 0.
            Assert.NotNull(leader.waitFor("ClanChatMessage", m => m["type"].AsInt == (int)TID.TID_TYPE_CHAT_MSG_CLAN_JOIN && m["playerID"].Value == me));
            Assert.Equal(0, roleOnServer(leader, clanId, me));

            // Ask the clan for troops (the support camp's button)
            Assert.True(clan.requestTroops());
            Assert.NotNull(leader.waitFor("ClanChatMessage", m => m["type"].AsInt == (int)TID.TID_TYPE_CHAT_MSG_DONATION_REQUEST && m["playerID"].Value == me));

            // Donate to the leader's request from the chat: one unit leaves the army for his village
            GUIChat chat = SingletonMono<GUIManager>.Instance.getChat();
            // Opens the donation dialog for the leader's request, as the chat row's button would.
            chat.clickInDonate(leader.name, leader.uid);
            TestGame.frames(2);
            GUIDonateTroopDialog donate = (GUIDonateTroopDialog)SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.DonateTroopDialog);
            UnitProfiles army = mainPlayer().getAttackSys().getAllProfiles();
            int units = army.getUnitCount();
            // The first unit in the army's profiles is the one donated, chosen by its tid and
            // level.
            UnitProfiles.UnitPrototypeData first = army.getPrototypeAt(0);
            donate.clickInUnit(BaseModel<UnitModel>.getByTID(first.tid, first.level));
            donate.clickInDonate();
            // One donated unit leaves the army, so its unit count drops by exactly 1.
            Assert.Equal(units - 1, mainPlayer().getAttackSys().getAllProfiles().getUnitCount());
            // Matched by the leader's uid anywhere in the event's text.
            Assert.NotNull(leader.waitFor("DebugCreateMove", m => m.ToString().Contains(leader.uid)));
            Assert.NotNull(leader.waitFor("ClanChatMessage", m => m["type"].AsInt == (int)TID.TID_TYPE_CHAT_MSG_DONATION_DONE && m["playerID"].Value == me));

            // Leave, once confirmed: the members are told
            SingletonMono<GUIManager>.Instance.hideAllDialogs();
            TestGame.frames(30);
            clans = page<GUIClanDialog>(GUIManager.EDialogs.ClanDialog);
            // The page is reopened, and the test waits until the player's own row is back before
            // leaving.
            Assert.True(TestGame.runUntil(() => memberRow(clans, me) != null));
            info.clickInLeaveClan();
            accept();
            Assert.True(TestGame.runUntil(() => !clan.hasClan()));
            // The leave event's name carries this clan's tag. After it, the roster no longer has
            // the player.
            Assert.NotNull(leader.waitFor("LeaveClan:WOLF", data => data["pid"].Value == me));
            Assert.Equal(-1, roleOnServer(leader, clanId, me));
        }
    }

    //---------------------------------------------------------------------------------------------
    // Chat

    // A chat message as the game builds it (GUIChat.getMsgAlwaysInfo + payload.text and payload.player)
    static JSONNode chatMessage(Rival from, string text)
    {
        // An empty object is parsed, and SimpleJSON creates each nested key as it is assigned, so
        // the payload objects need no separate setup.
        JSONNode message = JSON.Parse("{}");
        message["type"].AsInt = (int)TID.TID_TYPE_CHAT_MSG_NORMAL;
        // The time is in seconds with a fraction, taken from the Unix time in milliseconds.
        message["time"].AsDouble = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0;
        message["playerID"] = from.uid;
        message["playerName"] = from.name;
        message["payload"]["text"] = text;
        message["payload"]["player"]["playerID"] = from.uid;
        message["payload"]["player"]["playerName"] = from.name;
        message["payload"]["player"]["playerLevel"].AsInt = 1;
        message["payload"]["player"]["league"].AsInt = (int)TID.TID_LEAGUE_WOOD;
        message["payload"]["player"]["leaguelevel"].AsInt = 1;
        return message;
    }

    // The player's own village (main_player.json) with one attack of his in the battle log, read at the start
    static string writeVillageWithReplay(string uid, string replayId)
    {
        string dir = System.IO.Path.Combine(Application.streamingAssetsPath, "level", "gamestates");
        JSONNode state = JSON.Parse(System.IO.File.ReadAllText(System.IO.Path.Combine(dir, "main_player.json")));
        state["pi"]["pid"] = uid;
        // Seconds since the Unix epoch, the unit used for every time in the log below.
        double now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0;
        JSONNode log = JSON.Parse("{}");
        log["i"] = replayId;
        // The replay expires 7 days ahead, which is 7 * 86400 = 604800 seconds.
        log["ex"] = (now + 7 * 86400).ToString();
        log["s"] = "1";
        log["ai"]["pi"]["pid"] = uid; log["ai"]["pi"]["pn"] = "Chief"; log["ai"]["pi"]["l"] = "3"; log["ai"]["pi"]["cr"] = "120"; log["ai"]["pi"]["t"] = "70000";
        log["dgs"]["pi"]["pid"] = "666"; log["dgs"]["pi"]["pn"] = "Raider"; log["dgs"]["pi"]["l"] = "3"; log["dgs"]["pi"]["cr"] = "100"; log["dgs"]["pi"]["t"] = "70000";
        // The battle ran from 600 to 420 seconds ago, 180 seconds in all.
        log["bi"]["ts"]["st"] = (now - 600).ToString();
        log["bi"]["ts"]["ct"] = (now - 420).ToString();
        // The share row shows "0.60" as "60%".
        log["bi"]["d"] = "0.60";
        log["bi"]["s"] = "2";
        log["ai"]["pi"]["tl"] = "2";
        log["dgs"]["pi"]["tl"] = "2";
        // the players' leagues, as the shipped replays carry them
        log["ai"]["pi"]["league"] = log["dgs"]["pi"]["league"] = "409001";
        log["ai"]["pi"]["leaguelevel"] = log["dgs"]["pi"]["leaguelevel"] = "2";
        // one footman deployed: command, tid, level, cell x, cell y, army camp level, frame
        log["bi"]["sq"] = JSON.Parse("[\"1\",\"90000\",\"1\",\"10\",\"10\",\"1\",\"5\"]");
        JSONArray ry = new JSONArray();
        ry.Add(log);
        // Replaces the whole "ry" array, so the battle log holds this one attack.
        state["ry"] = ry;
        string file = System.IO.Path.Combine(dir, uid + ".json");
        System.IO.File.WriteAllText(file, state.ToString());
        return file;
    }

    // The full chat's row that shows the message that matches
    static GUIChatFullMessage chatRow(GUIChat chat, Predicate<ChatMessageInfo> shows)
    {
        // Scans the full chat's rows and returns the first active one whose message passes the
        // test, or null if none does.
        for (int i = 0; i < chat._chatFullScroll.content.childCount; i++)
        {
            GUIChatFullMessage row = chat._chatFullScroll.content.GetChild(i).GetComponent<GUIChatFullMessage>();
            if (row.gameObject.activeSelf && row.getMessage() != null && shows(row.getMessage()))
                return row;
        }
        return null;
    }

    [Fact]
    public void chatMessagesReachTheOtherPlayersOrTheClanAPlayerIsReportedAndAReplayIsShared()
    {
        using (TestGame game = new TestGame())
        using (Rival self = new Rival(game, "Chief"))
        using (Rival bard = new Rival(game, "Bard"))
        {
            // The village with the replay is written before the boot, so the battle log reads it
            // at the start.
            string village = writeVillageWithReplay(self.uid, "replay1");
            List<string> served = new List<string>();
            Action<string> log = game.server.Log;
            // The list is locked because the server's logging writes it while the test reads it
            // inside runUntil.
            game.server.Log = line => { lock (served) served.Add(line); };
            try
            {
                string clanId = bard.cmd("CreateClan", bard.uid, bard.name, "0", "0", "1", "Minstrels", "", "0", "0", "MIN",
                    "1", "1", "2", "0")["result"]["ci"].Value;
                bard.connect();
                Prot2D.Game.Client.GameClient.setCredentials(self.token, self.uid);
                boot(game);
                GUIChat chat = SingletonMono<GUIManager>.Instance.getChat();
                // Sending needs both the chat set up and the socket connected.
                Assert.True(TestGame.runUntil(() => chat._init && Prot2D.Game.Client.Socket.IsConnected));

                // Global: the player's message reaches the other player, whose answer shows in the player's full chat
                chat._textInput.text = "Hello all";
                chat.clickInSend();
                // The other player receives the message with the player's uid as the sender.
                Assert.Equal(self.uid, bard.waitFor("ChatMessage", m => m["payload"]["text"].Value == "Hello all")["playerID"].Value);
                bard.emit("ChatMessage", chatMessage(bard, "Hi Chief"));
                Assert.True(TestGame.runUntil(() => chat.getChatSys().getAllMessages().Exists(m => m.plainText == "Hi Chief")));
                chat.clickInDownArrowButton();
                // The down arrow and then the half area take the chat to its full view, where the
                // rows are read.
                chat.clickInHalfArea();
                Assert.Equal(GUIChat.EChatStatus.OPEN_FULL, chat.getChatStatus());
                GUIChatFullMessage row = chatRow(chat, m => m.plainText == "Hi Chief");
                Assert.NotNull(row);
                Assert.Equal("Hi Chief", row.transform.Find("NormalMsg/RightSize/Text").GetComponent<TMPro.TextMeshProUGUI>().text);
                // A listed word is masked in any casing (the list holds it as "qaHbeh")
                bard.emit("ChatMessage", chatMessage(bard, "Hi QAHBEH"));
                Assert.True(TestGame.runUntil(() => chatRow(chat, m => m.plainText == "Hi QAHBEH") != null));
                // The masked word is replaced by one asterisk per letter, six here, while the
                // stored plain text keeps the word.
                Assert.Equal("Hi ******", chatRow(chat, m => m.plainText == "Hi QAHBEH").transform.Find("NormalMsg/RightSize/Text").GetComponent<TMPro.TextMeshProUGUI>().text);

                // Report the other player's message
                chat.clickInReport(row.getMessage());
                accept();
                // The report has only reached the server once the server's log shows the command
                // answered with 200.
                Assert.True(TestGame.runUntil(() => { lock (served) return served.Contains("POST /cmd/ReportBadBehaviour -> 200"); }));

                // Share the attack of the battle log in the global chat
                GUIBattleLogDialog battleLog = page<GUIBattleLogDialog>(GUIManager.EDialogs.BattleLogDialog);
                battleLog.clickInAttackTab();
                battleLog.clickShare();
                // Sharing asks where to post. Its second button, pressed through the decline path,
                // stands for the global chat.
                accept(true);   // "Global"
                JSONNode shared = bard.waitFor("ChatMessage", m => m["type"].AsInt == (int)TID.TID_TYPE_CHAT_MSG_SHARE_REPLAY);
                Assert.Equal("replay1", shared["payload"]["replayID"].Value);
                // The shared payload names the enemy from the replay's defender, the "Raider"
                // written into the village.
                Assert.Equal("Raider", shared["payload"]["enemy"]["playerName"].Value);
                // the sharer's own row of it, in the full chat
                chat.clickInHalfArea();
                Assert.True(TestGame.runUntil(() => chatRow(chat, m => m.payLoad.replayID == "replay1") != null));
                Assert.Equal("60%", chatRow(chat, m => m.payLoad.replayID == "replay1").transform.Find("Replay/Percentage").GetComponent<TMPro.TextMeshProUGUI>().text);

                // Clan: joined from the clan shown in the chat, its messages go to its members only, both ways
                Assert.True(TestGame.runUntil(() => !battleLog.getDialog().isVisible()));
                chat.clickInViewClan(clanId);
                GUIClanDialog clans = (GUIClanDialog)SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.ClanDialog);
                GUIClanInfoTab info = tab<GUIClanInfoTab>(clans, "Content/TabMyClan");
                Assert.True(TestGame.runUntil(() => info.getClanInfo() != null && info.getClanInfo().id == clanId));
                info.clickInJoinClan();
                Assert.True(TestGame.runUntil(() => mainPlayer().getClanSys().hasClan()));
                chat.clickInClanChat();
                chat._textInput.text = "For the clan";
                chat.clickInSend();
                Assert.NotNull(bard.waitFor("ClanChatMessage", m => m["payload"]["text"].Value == "For the clan"));
                bard.emit("ClanChatMessage", chatMessage(bard, "Welcome"));
                Assert.True(TestGame.runUntil(() => chat.getChatSys().getAllClanMessages().Exists(m => m.plainText == "Welcome")));
                // Clan messages are kept apart from the global list, so neither clan message
                // appears there.
                Assert.False(chat.getChatSys().getAllMessages().Exists(m => m.plainText == "Welcome" || m.plainText == "For the clan"));
            }
            finally
            {
                // Restores the server's own log handler and deletes the village whatever the
                // result.
                game.server.Log = log;
                System.IO.File.Delete(village);
            }
        }
    }
}

// Another player of the server stand-in: a plain HTTP client of its routes and commands, and a WebSocket client of its
// events (the second client of the chat).
sealed class Rival : IDisposable
{
    /// <summary>
    /// A single HttpClient is shared by every Rival, and every call goes through it synchronously.
    /// </summary>
    static readonly HttpClient http = new HttpClient();
    readonly string url;
    /// <summary>
    /// Set once in the constructor from the signup answer.
    /// </summary>
    public readonly string uid, token, name;
    /// <summary>
    /// Null until connect is called, and Dispose then has nothing to abort.
    /// </summary>
    ClientWebSocket socket;
    /// <summary>
    /// Filled by the receiving task and read by waitFor, so both go through a lock on the list.
    /// </summary>
    readonly List<JSONNode> events = new List<JSONNode>();

    public Rival(TestGame game, string name)
    {
        url = game.server.Url;
        this.name = name;
        // The signup runs while uid is still null, so send adds no player headers to it.
        JSONNode answer = send(HttpMethod.Post, "/signup", "{\"name\":\"" + name + "\"}");
        uid = answer["uid"].Value;
        token = answer["token"].Value;
    }

    JSONNode send(HttpMethod method, string path, string body)
    {
        HttpRequestMessage request = new HttpRequestMessage(method, url + path);
        // Every call after the signup carries the player's id and token in its headers.
        if (uid != null)
        {
            request.Headers.Add("X-Player-Id", uid);
            request.Headers.Add("X-Token", token);
        }
        if (body != null)
            request.Content = new StringContent(body, Encoding.UTF8, "application/json");
        HttpResponseMessage response = http.Send(request);
        string text = response.Content.ReadAsStringAsync().Result;
        // A failing status fails the test, with the path, the status code and the body in the
        // message.
        Assert.True(response.IsSuccessStatusCode, path + ": " + (int)response.StatusCode + " " + text);
        return JSON.Parse(text);
    }

    public JSONNode get(string path) { return send(HttpMethod.Get, path, null); }

    // A command as the game sends it: {"a":[args]}
    public JSONNode cmd(string command, params string[] args)
    {
        // Every argument is sent as a string in the "a" array, even numbers and nested JSON.
        JSONArray a = new JSONArray();
        foreach (string arg in args) a.Add(arg);
        JSONClass body = new JSONClass();
        body["a"] = a;
        return send(HttpMethod.Post, "/cmd/" + command, body.ToString());
    }

    // Crowns as the reward of a claimed daily quest
    public void claimQuestCrowns(int crowns)
    {
        // Only the second argument changes: the crowns to credit.
        cmd("DailyQuestClaim", "0", crowns.ToString(), "gold", "0", "{\"t\":0,\"n\":0,\"cl\":1}");
    }

    //---------------------------------------------------------------------------------------------
    // Socket

    public void connect()
    {
        socket = new ClientWebSocket();
        socket.ConnectAsync(new Uri("ws" + url.Substring(4) + "/socket?uid=" + uid + "&token=" + token), CancellationToken.None).Wait();
        // The receiving loop runs on the thread pool and is not awaited, so connect returns right
        // away.
        Task.Run(receive);
    }

    async Task receive()
    {
        // A 65536-byte buffer (1 << 16). Longer messages are put together from several reads.
        byte[] buffer = new byte[1 << 16];
        while (socket.State == WebSocketState.Open)
        {
            StringBuilder text = new StringBuilder();
            WebSocketReceiveResult r;
            do
            {
                // A failing receive ends the loop without an error, for example after Dispose
                // aborts the socket.
                try { r = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None); }
                catch (Exception) { return; }
                if (r.MessageType == WebSocketMessageType.Close) return;
                text.Append(Encoding.UTF8.GetString(buffer, 0, r.Count));
            } while (!r.EndOfMessage);
            // Only complete messages are parsed, each as a whole frame holding "event" and "data".
            lock (events) events.Add(JSON.Parse(text.ToString()));
        }
    }

    public void emit(string ev, JSONNode data)
    {
        JSONClass frame = new JSONClass();
        frame["event"] = ev;
        frame["data"] = data;
        byte[] bytes = Encoding.UTF8.GetBytes(frame.ToString());
        // Sends the frame as a single text message and blocks until it is sent.
        socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
    }

    // The data of the first event of that name that passes the test, running the game's frames while waiting
    public JSONNode waitFor(string ev, Func<JSONNode, bool> test)
    {
        JSONNode found = null;
        // The whole list is scanned from the start on every frame, so an event that arrived before
        // the call also matches, and a later call can match the same event again.
        TestGame.runUntil(() =>
        {
            lock (events)
                foreach (JSONNode e in events)
                    if (e["event"].Value == ev && test(e["data"])) { found = e["data"]; return true; }
            return false;
        });
        // Null when runUntil gives up, since its result is not checked here. Callers assert on the
        // returned node.
        return found;
    }

    public void Dispose()
    {
        // Aborting the socket also ends the receiving loop. The shared HttpClient stays open.
        if (socket != null) socket.Abort();
    }
}
