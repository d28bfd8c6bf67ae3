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

// The social jobs from the booted village: daily quests, ranks, tournament, showdown, clans and chat, each through the
// buttons and methods a player's press reaches, against the game server stand-in.
public class SocialTests
{
    static Player mainPlayer() { return DataPersistent.Instance.getMainPlayer(); }

    // A player past the tutorial (its end kept on the device) starts in the village.
    static void boot(TestGame game)
    {
        Singleton<SaveSys>.Instance.setString(Prot2D.Loading.CheckPlayTutorialTask.TUTORIAL_FINISHED_KEY, "1");
        Assert.True(game.boot());
    }

    static T page<T>(GUIManager.EDialogs type) where T : GUIDialogContent
    {
        Assert.True(TestGame.runUntil(() => SingletonMono<GUIManager>.Instance.getGUIDialogContent(type) != null));
        Assert.True(SingletonMono<GUIManager>.Instance.openDialog(type));
        TestGame.frames(2);
        return (T)SingletonMono<GUIManager>.Instance.getGUIDialogContent(type);
    }

    static void press(Button button)
    {
        Assert.True(button.gameObject.activeInHierarchy);
        button.onClick.Invoke();
        TestGame.frames(2);
    }

    // The accept button of the confirmation dialog the last press opened
    static void accept()
    {
        GUIConfirmationDialog dialog = SingletonMono<BothGUIManager>.Instance.getConfirmationDialog();
        Assert.True(dialog.isVisible());
        press(dialog.transform.Find("Dialog/Content/TwoButtons/ButtonAccept").GetComponent<Button>());
    }

    //---------------------------------------------------------------------------------------------
    // 29. Daily quests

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
            Assert.Equal(0, first.Data.NextInCt);
            Assert.Equal("0/" + first.Data.DataMaxCount, views[0].QuestAmountText.text);
            Assert.False(views[0].RightTopClaim.activeSelf);

            // A battle completes the first quest and sends it
            first.AddCurrentValue(first.Data.DataMaxCount);
            first.SendQuestToServer();
            Assert.True(views[0].RightTopClaim.activeSelf);
            PlayerInfo info = mainPlayer().getPlayerInfo();
            ResourceManager resources = mainPlayer().getResourceManager();
            EResource reward = DailyQuests.rewardResource(first.Data);
            int crowns = info.getCrowns(), before = resources.getCurrentValue(reward);
            press(views[0].ClaimButton);
            if (SingletonMono<BothGUIManager>.Instance.getConfirmationDialog().isVisible())
                accept();   // the storage cannot take it all
            Assert.Equal(crowns + first.Data.CrownsAmount, info.getCrowns());
            Assert.True(resources.getCurrentValue(reward) > before);
            Assert.True(first.Data.Claimed);
            Assert.True(views[0].Center.activeSelf);
            Assert.Equal(1, quests.QuestCounter.CurrentQuestsClaimed);
            Assert.Equal("1/5", dialog.DailyQuestCounterView.QuestBarFillerText.text);

            // Skipping the second gives a new quest and no other skip until the cool-down is over
            QuestRegisterData skipped = quests.QuestRegisters[1].Data;
            views[1].Skip();
            accept();
            Assert.NotSame(skipped, quests.QuestRegisters[1].Data);
            Assert.Equal(0, quests.QuestRegisters[1].Data.NextInCt);
            Assert.True(quests.SkipCt > SingletonMono<GlobalTimePlanner>.Instance.nowSecAsInt());
            Assert.False(views[1].SkipButton.gameObject.activeSelf);
            Assert.False(views[2].SkipButton.gameObject.activeSelf);
        }
    }

    // A battle completes the slot's quest, then its claim button is pressed
    static void completeAndClaim(DailyQuestDialog dialog, int slot)
    {
        QuestRegister register = mainPlayer().DailyQuests.QuestRegisters[slot];
        register.AddCurrentValue(register.Data.DataMaxCount);
        register.SendQuestToServer();
        press(dialog.DailyQuestBoardView.QuestRegisterViews[slot].ClaimButton);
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
            for (int slot = 0; slot < DailyQuests.NUM_QUESTS; slot++)
                completeAndClaim(dialog, slot);
            Assert.False(dialog.DailyQuestCounterView.ClaimButton.gameObject.activeSelf);

            // The next day (by the server's clock) the emptied slots have new quests
            Func<double> clock = game.server.Clock;
            game.server.Clock = () => clock() + 25 * 3600;
            try
            {
                SingletonMono<GameApplication>.Instance.doReload();
                Assert.True(TestGame.runStartFlow());
                DailyQuests quests = mainPlayer().DailyQuests;
                Assert.Equal(3, quests.QuestCounter.CurrentQuestsClaimed);
                foreach (QuestRegister register in quests.QuestRegisters)
                    Assert.False(register.Data.Claimed);
                dialog = page<DailyQuestDialog>(GUIManager.EDialogs.DailyQuestDialog);
                completeAndClaim(dialog, 0);
                completeAndClaim(dialog, 1);
                Assert.Equal("5/5", dialog.DailyQuestCounterView.QuestBarFillerText.text);

                ResourceManager resources = mainPlayer().getResourceManager();
                int gems = resources.getCurrentValue(EResource.GEMS);
                press(dialog.DailyQuestCounterView.ClaimButton);
                Assert.Equal(gems + quests.QuestCounter.GemsReward, resources.getCurrentValue(EResource.GEMS));
                Assert.Equal("0/5", dialog.DailyQuestCounterView.QuestBarFillerText.text);
                Assert.False(dialog.DailyQuestCounterView.ClaimButton.gameObject.activeSelf);
            }
            finally
            {
                game.server.Clock = clock;
            }
        }
    }

    //---------------------------------------------------------------------------------------------
    // 30. Ranks

    [Fact]
    public void theRankDialogShowsTheServersTopPlayersThePlayersPlaceAndItsHonorPayoutBand()
    {
        using (TestGame game = new TestGame())
        {
            boot(game);
            Rival rival = new Rival(game, "Rival");
            rival.claimQuestCrowns(6);
            GUIRankDialog rank = page<GUIRankDialog>(GUIManager.EDialogs.RankDialog);

            // Top players: the server's board row by row, the player's own place in the bar below
            Transform tab = rank.transform.Find("Content/TabTopPlayers");
            GUIRankPlayerInfo own = tab.Find("Bot/PlayerRankInfo").GetComponent<GUIRankPlayerInfo>();
            Assert.True(TestGame.runUntil(() => own._playerName.text == mainPlayer().getPlayerInfo().getPlayerName()));
            JSONArray board = rival.get("/leaderboard/players?n=100")["players"].AsArray;
            RectTransform rows = tab.Find("Bot/Scroll").GetComponent<ScrollRect>().content;
            int place = 0, rivalPlace = 0;
            for (int i = 0; i < board.Count; i++)
            {
                GUIRankPlayerInfo row = rows.GetChild(i).GetComponent<GUIRankPlayerInfo>();
                Assert.True(row.gameObject.activeSelf);
                Assert.Equal((i + 1) + ".", row._position.text);
                Assert.Equal(board[i]["pn"].Value, row._playerName.text);
                Assert.Equal(board[i]["cr"].Value, row._rankAmount.text);
                if (board[i]["pid"].Value == mainPlayer().getPlayerInfo().getPlayerID()) place = i + 1;
                if (board[i]["pid"].Value == rival.uid) rivalPlace = i + 1;
            }
            Assert.True(rows.childCount == board.Count || !rows.GetChild(board.Count).gameObject.activeSelf);
            Assert.Equal(place + ".", own._position.text);
            Assert.Equal("Rival", rows.GetChild(rivalPlace - 1).GetComponent<GUIRankPlayerInfo>()._playerName.text);
            Assert.True(rivalPlace < place);

            // My league: the player's crowns
            rank.clickMyLeague();
            Assert.Equal(mainPlayer().getPlayerInfo().getCrowns().ToString(), rank.transform.Find("Content/TabMyLeague/Top/CurrentCrowns/CrownText").GetComponent<TMPro.TextMeshProUGUI>().text);

            // Honor payouts: one row per payout band, the player's band marked
            rank.clickInHonorPayoutButton();
            TestGame.frames(2);
            GUIHonorPayoutDialog payouts = (GUIHonorPayoutDialog)SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.HonorPayoutDialog);
            Transform list = payouts.transform.Find("Bot/Scroll/UIList");
            HonorPayoutModel[] bands = HonorPayoutModel.getAllExcelRows();
            Assert.Equal(bands.Length, list.childCount);
            int band = Array.IndexOf(bands, HonorPayoutModel.getHonorPayout(place));
            for (int i = 0; i < bands.Length; i++)
                Assert.Equal(i == band ? Color.gray : Color.white, list.GetChild(i).Find("BG").GetComponent<Image>().color);
        }
    }

    //---------------------------------------------------------------------------------------------
    // 33. Clans

    static T tab<T>(GUIDialogContent page, string path) where T : Component
    {
        return page.transform.Find(path).GetComponent<T>();
    }

    // The member rows the clan's info tab shows, by player id
    static GUIClanUserInfo memberRow(GUIClanDialog dialog, string playerId)
    {
        Transform rows = dialog.transform.Find("Content/TabMyClan/Bot/Scroll/Content");
        for (int i = 0; i < rows.childCount; i++)
        {
            GUIClanUserInfo row = rows.GetChild(i).GetComponent<GUIClanUserInfo>();
            if (row.gameObject.activeSelf && row.getUserInfo() != null && row.getUserInfo().id == playerId)
                return row;
        }
        return null;
    }

    // A press on a member's row opens the menu of what the player may do to him (once the last menu has gone)
    static void openMenu(GUIPlayerInfoMenu menu, GUIClanUserInfo row)
    {
        Assert.True(TestGame.runUntil(() => !menu.isVisible()));
        row.click();
        Assert.True(TestGame.runUntil(() => menu.isVisible() && !menu.isHidding()));
    }

    static JSONNode clanOnServer(Rival asker, string clanId)
    {
        return asker.cmd("RequestClanInfo", clanId)["c"];
    }

    static int roleOnServer(Rival asker, string clanId, string playerId)
    {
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
            int gold = resources.getCurrentValue(EResource.GOLD);

            // Create: from the search tab's button, a name and a free tag, for the clan's gold cost
            GUIClanDialog clans = page<GUIClanDialog>(GUIManager.EDialogs.ClanDialog);
            tab<GUISearchClanTab>(clans, "Content/TabSearchClan").clickInCreateClan();
            GUICreateClanDialog create = (GUICreateClanDialog)SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.CreateClanDialog);
            create.transform.Find("LeftContent/ClanNameInput").GetComponent<TMPro.TMP_InputField>().text = "Round Table";
            create.onFinishWriteClanName("Round Table");
            create.transform.Find("LeftContent/ClanTagInput").GetComponent<TMPro.TMP_InputField>().text = "RT";
            create.onFinishWriteClanTag("RT");
            TMPro.TextMeshProUGUI tagCheck = create.transform.Find("LeftContent/ClanTagCheck").GetComponent<TMPro.TextMeshProUGUI>();
            Assert.True(TestGame.runUntil(() => tagCheck.gameObject.activeSelf));
            Assert.Equal(Color.green, tagCheck.color);
            create.clickInCreateClan();
            ClanSys clan = mainPlayer().getClanSys();
            Assert.True(TestGame.runUntil(() => clan.hasClan()));
            string clanId = clan.getClanInfo().id;
            Assert.Equal(gold - BaseModel<GlobalsModel>.FindByName("CREATE_CLAN_COST").NumberValue, resources.getCurrentValue(EResource.GOLD));
            Assert.Equal("Round Table", clanOnServer(rival, clanId)["cn"].Value);

            // A player joins; the leader sees him in the clan's tab and promotes, demotes and kicks him out from his menu
            rival.connect();
            rival.cmd("JoinClan", clanId, rival.uid, rival.name, "0", "0", "1");
            SingletonMono<GUIManager>.Instance.hideAllDialogs();
            TestGame.frames(30);
            clans = page<GUIClanDialog>(GUIManager.EDialogs.ClanDialog);
            Assert.True(TestGame.runUntil(() => memberRow(clans, rival.uid) != null));
            Assert.NotNull(memberRow(clans, mainPlayer().getPlayerInfo().getPlayerID()));
            GUIPlayerInfoMenu menu = tab<GUIPlayerInfoMenu>(clans, "Content/TabMyClan/Bot/PlayerInfoMenu");

            openMenu(menu, memberRow(clans, rival.uid));
            menu.clickInPromote();
            Assert.True(TestGame.runUntil(() => roleOnServer(rival, clanId, rival.uid) == 1));
            openMenu(menu, memberRow(clans, rival.uid));
            menu.clickInDemote();
            Assert.True(TestGame.runUntil(() => roleOnServer(rival, clanId, rival.uid) == 0));
            openMenu(menu, memberRow(clans, rival.uid));
            menu.clickInKickOut();
            accept();
            JSONNode kicked = rival.waitFor("LeaveClan:RT", data => data["pid"].Value == rival.uid);
            Assert.NotNull(kicked);
            Assert.Equal(clanId, kicked["ci"].Value);
            Assert.Equal(-1, roleOnServer(rival, clanId, rival.uid));

            // Settings: a new description, kept by the server
            clans.clickInClanSettings();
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
            string clanId = leader.cmd("CreateClan", leader.uid, leader.name, "0", "0", "1", "Wolf Pack", "Hunters", "0", "0", "WOLF",
                "1", "1", "2", "0")["result"]["ci"].Value;
            leader.connect();
            boot(game);
            string me = mainPlayer().getPlayerInfo().getPlayerID();

            // Search by name, then the clan's row opens its info with the join button
            GUIClanDialog clans = page<GUIClanDialog>(GUIManager.EDialogs.ClanDialog);
            GUISearchClanTab search = tab<GUISearchClanTab>(clans, "Content/TabSearchClan");
            clans.transform.Find("Content/TabSearchClan/Top/Data/FindClan/FindClanInput").GetComponent<TMPro.TMP_InputField>().text = "Wolf";
            search.onWriteSomething("Wolf");
            search.clickInSearch();
            Assert.True(TestGame.runUntil(() => clanRow(clans, clanId) != null));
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
            Assert.NotNull(leader.waitFor("ClanChatMessage", m => m["type"].AsInt == (int)TID.TID_TYPE_CHAT_MSG_CLAN_JOIN && m["playerID"].Value == me));
            Assert.Equal(0, roleOnServer(leader, clanId, me));

            // Ask the clan for troops (the support camp's button)
            Assert.True(clan.requestTroops());
            Assert.NotNull(leader.waitFor("ClanChatMessage", m => m["type"].AsInt == (int)TID.TID_TYPE_CHAT_MSG_DONATION_REQUEST && m["playerID"].Value == me));

            // Donate to the leader's request from the chat: one unit leaves the army for his village
            GUIChat chat = SingletonMono<GUIManager>.Instance.getChat();
            chat.clickInDonate(leader.name, leader.uid);
            TestGame.frames(2);
            GUIDonateTroopDialog donate = (GUIDonateTroopDialog)SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.DonateTroopDialog);
            UnitProfiles army = mainPlayer().getAttackSys().getAllProfiles();
            int units = army.getUnitCount();
            UnitProfiles.UnitPrototypeData first = army.getPrototypeAt(0);
            donate.clickInUnit(BaseModel<UnitModel>.getByTID(first.tid, first.level));
            donate.clickInDonate();
            Assert.Equal(units - 1, mainPlayer().getAttackSys().getAllProfiles().getUnitCount());
            Assert.NotNull(leader.waitFor("DebugCreateMove", m => m.ToString().Contains(leader.uid)));
            Assert.NotNull(leader.waitFor("ClanChatMessage", m => m["type"].AsInt == (int)TID.TID_TYPE_CHAT_MSG_DONATION_DONE && m["playerID"].Value == me));

            // Leave, once confirmed: the members are told
            SingletonMono<GUIManager>.Instance.hideAllDialogs();
            TestGame.frames(30);
            clans = page<GUIClanDialog>(GUIManager.EDialogs.ClanDialog);
            Assert.True(TestGame.runUntil(() => memberRow(clans, me) != null));
            info.clickInLeaveClan();
            accept();
            Assert.True(TestGame.runUntil(() => !clan.hasClan()));
            Assert.NotNull(leader.waitFor("LeaveClan:WOLF", data => data["pid"].Value == me));
            Assert.Equal(-1, roleOnServer(leader, clanId, me));
        }
    }
}

// Another player of the server stand-in: a plain HTTP client of its routes and commands, and a WebSocket client of its
// events (the second client of the chat).
sealed class Rival : IDisposable
{
    static readonly HttpClient http = new HttpClient();
    readonly string url;
    public readonly string uid, token, name;
    ClientWebSocket socket;
    readonly List<JSONNode> events = new List<JSONNode>();

    public Rival(TestGame game, string name)
    {
        url = game.server.Url;
        this.name = name;
        JSONNode answer = send(HttpMethod.Post, "/signup", "{\"name\":\"" + name + "\"}");
        uid = answer["uid"].Value;
        token = answer["token"].Value;
    }

    JSONNode send(HttpMethod method, string path, string body)
    {
        HttpRequestMessage request = new HttpRequestMessage(method, url + path);
        if (uid != null)
        {
            request.Headers.Add("X-Player-Id", uid);
            request.Headers.Add("X-Token", token);
        }
        if (body != null)
            request.Content = new StringContent(body, Encoding.UTF8, "application/json");
        HttpResponseMessage response = http.Send(request);
        string text = response.Content.ReadAsStringAsync().Result;
        Assert.True(response.IsSuccessStatusCode, path + ": " + (int)response.StatusCode + " " + text);
        return JSON.Parse(text);
    }

    public JSONNode get(string path) { return send(HttpMethod.Get, path, null); }

    // A command as the game sends it: {"a":[args]}
    public JSONNode cmd(string command, params string[] args)
    {
        JSONArray a = new JSONArray();
        foreach (string arg in args) a.Add(arg);
        JSONClass body = new JSONClass();
        body["a"] = a;
        return send(HttpMethod.Post, "/cmd/" + command, body.ToString());
    }

    // Crowns as the reward of a claimed daily quest
    public void claimQuestCrowns(int crowns)
    {
        cmd("DailyQuestClaim", "0", crowns.ToString(), "gold", "0", "{\"t\":0,\"n\":0,\"cl\":1}");
    }

    //---------------------------------------------------------------------------------------------
    // Socket

    public void connect()
    {
        socket = new ClientWebSocket();
        socket.ConnectAsync(new Uri("ws" + url.Substring(4) + "/socket?uid=" + uid + "&token=" + token), CancellationToken.None).Wait();
        Task.Run(receive);
    }

    async Task receive()
    {
        byte[] buffer = new byte[1 << 16];
        while (socket.State == WebSocketState.Open)
        {
            StringBuilder text = new StringBuilder();
            WebSocketReceiveResult r;
            do
            {
                try { r = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None); }
                catch (Exception) { return; }
                if (r.MessageType == WebSocketMessageType.Close) return;
                text.Append(Encoding.UTF8.GetString(buffer, 0, r.Count));
            } while (!r.EndOfMessage);
            lock (events) events.Add(JSON.Parse(text.ToString()));
        }
    }

    public void emit(string ev, JSONNode data)
    {
        JSONClass frame = new JSONClass();
        frame["event"] = ev;
        frame["data"] = data;
        byte[] bytes = Encoding.UTF8.GetBytes(frame.ToString());
        socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
    }

    // The data of the first event of that name that passes the test, running the game's frames while waiting
    public JSONNode waitFor(string ev, Func<JSONNode, bool> test)
    {
        JSONNode found = null;
        TestGame.runUntil(() =>
        {
            lock (events)
                foreach (JSONNode e in events)
                    if (e["event"].Value == ev && test(e["data"])) { found = e["data"]; return true; }
            return false;
        });
        return found;
    }

    public void Dispose()
    {
        if (socket != null) socket.Abort();
    }
}
