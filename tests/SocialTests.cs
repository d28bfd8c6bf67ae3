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
