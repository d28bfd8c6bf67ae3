/*
 * Each test runs its own GameServer.Server over real HTTP, signs up through it and loads
 * main_player.json as the main player. It then sends commands and steps EngineLoop until their
 * answers have been handled. The server's Log callback records every request line, and
 * commandsSeen narrows these to command posts, so a test can tell which commands went out and how
 * they were bundled. Dispose stops the server and clears the URL and credentials, so the next test
 * signs up again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Prot2D.Game;
using Prot2D.Loading;
using SimpleJSON;
using UnityEngine;
using Warlanders.Networking;
using Xunit;

// Client.sendCmd through the game server stand-in (real HTTP) to CMDCheck or the callback, in a later frame.
public class ClientTests : IDisposable
{
    readonly GameServer.Server server = new GameServer.Server();
    /// <summary>
    /// This list is filled from the server's Log callback, which may run off the test thread, so
    /// every access takes the list's lock.
    /// </summary>
    readonly List<string> requests = new List<string>();

    /// <summary>
    /// Runs once, before the first test. Every table that ExcelMaster lists is parsed by calling
    /// its type's static workWithData with the CSV text from StreamingAssets and the table's
    /// containsComas flag, so model lookups work without a boot.
    /// </summary>
    static ClientTests()
    {
        foreach (KeyValuePair<string, ExcelMaster.ExcelInfo> table in new ExcelMaster().excelTypes)
            table.Value.type.GetMethod("workWithData").Invoke(null, new object[] {
                File.ReadAllText(Path.Combine(Application.streamingAssetsPath, LoadCSVAssetsTask.getCSVPath(table.Key))),
                table.Value.containsComas });
    }

    public ClientTests()
    {
        EngineLoop.Reset();
        // the game's plain singletons start empty, as after a reload; its message dispatcher (a scene object, which the
        // energy's recharge timer uses) has started
        TestGame.resetPlainSingletons();
        MessageDispatcher dispatcher = SingletonMono<MessageDispatcher>.Instance;
        EngineLoop.Step();
        server.Log = line => { lock (requests) requests.Add(line); };
        server.Start(0);
        URL.setServer(server.Url);
        // Sign-up has to be answered before the saved state is loaded. Its callback comes in a
        // later frame, so until steps frames until it arrives.
        ClientAction signUp = null;
        Client.startingPVPLevel(1, a => signUp = a);
        until(() => signUp != null);
        Assert.True(signUp.success());
        string state = File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "level/gamestates/main_player.json"));
        Singleton<DataPersistent>.Instance.setPlayer(new Player(JSON.Parse(state), DataPersistent.MAIN_PLAYER));
        GlobalTimePlanner clock = SingletonMono<GlobalTimePlanner>.Instance;
        server.Clock = () => clock.nowSec(); // the game's clock runs on frame time
    }

    public void Dispose()
    {
        server.Stop();
        URL.setServer(null);
        Client.GameClient.setCredentials(null, null);
    }

    /// <summary>
    /// Steps at most 1000 frames, sleeping 5 ms after each so the server's answer can arrive. The
    /// condition is checked once more after the loop, so one still false at the end fails the test.
    /// </summary>
    static void until(Func<bool> done)
    {
        for (int i = 0; i < 1000 && !done(); i++)
        {
            EngineLoop.Step();
            System.Threading.Thread.Sleep(5);
        }
        Assert.True(done());
    }

    static Trap trap(int clientId)
    {
        Trap t = new GameObject("trap").AddComponent<Trap>();
        t.init(clientId, null);
        return t;
    }

    /// <summary>
    /// Keeps only the request lines for /cmd/ posts, each as the server logged it with its status,
    /// for example "POST /cmd/BuyTrap -&gt; 200".
    /// </summary>
    string[] commandsSeen()
    {
        // (the loaded player sends its heroes as SetHero)
        lock (requests) return requests.FindAll(r => r.StartsWith("POST /cmd/") && !r.StartsWith("POST /cmd/SetHero ")).ToArray();
    }

    [Fact]
    public void theOwnersCheckGivesTheBoughtTrapTheServersId()
    {
        // The negative number is the trap's client id until the owner's check swaps in the
        // server's id. The id is unchanged right after sendCmd, because the answer is handled only
        // in a later frame.
        Trap spikes = trap(-7);
        Client.sendCmd(CMD.BuyTrap, spikes, "210007", "10", "12", "0");
        Assert.Equal(-7, spikes.getID());
        until(() => spikes.getID() != -7);
        Assert.Same(spikes, Singleton<EntityManager>.Instance.getEntityFromID(spikes.getID()));
    }

    [Fact]
    public void aCallbackGetsTheAnswerAfterTheCheckHasUsedIt()
    {
        ResourceManager resources = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager();
        Assert.Equal(5, resources.getCurrentValue(EResource.ENERGY));
        ClientAction answer = null;
        int energySeen = -1;
        // The callback reads the energy when it runs. Seeing 4 (5 less one), equal to the answer's
        // e.v, shows that the check applied the answer first.
        Client.sendCmd(CMD.DeductEnergy, a => { answer = a; energySeen = resources.getCurrentValue(EResource.ENERGY); });
        until(() => answer != null);
        Assert.True(answer.success());
        Assert.Equal(JSON.Parse(answer.Response.Result)["e"]["v"].AsInt, energySeen);
        Assert.Equal(4, energySeen);
    }

    [Fact]
    public void twoCompoundCommandsTravelTogetherAndEachAnswerReachesItsOwnCheck()
    {
        Trap first = trap(-8), second = trap(-9);
        // The first compound command is held. The second sends both in one CompoundCommand post,
        // and the server gives consecutive ids in send order.
        Client.compoundCommand(CMD.BuyTrap, first, "210007", "10", "12", "0");
        Assert.True(Client.isWaitingForCompound());
        Client.compoundCommand(CMD.BuyTrap, second, "210007", "14", "12", "0");
        Assert.False(Client.isWaitingForCompound());
        until(() => first.getID() > 0 && second.getID() > 0);
        Assert.Equal(first.getID() + 1, second.getID());
        Assert.Equal(new[] { "POST /cmd/CompoundCommand -> 200" }, commandsSeen());
    }

    [Fact]
    public void aCompoundCommandLeftAloneGoesByItselfNextFrame()
    {
        Trap spikes = trap(-10);
        Client.compoundCommand(CMD.BuyTrap, spikes, "210007", "10", "12", "0");
        EngineLoop.Step();
        Assert.False(Client.isWaitingForCompound());
        until(() => spikes.getID() > 0);
        Assert.Equal(new[] { "POST /cmd/BuyTrap -> 200" }, commandsSeen());
    }

    [Fact]
    public void gameStatesAndReplaysAreReadFromFilesNotAskedOfTheServer()
    {
        ClientAction state = null, replay = null;
        Client.sendCmd(CMD.GetPlayerGameState, a => state = a, "main_player");
        Client.sendCmd(CMD.GetReplay, a => replay = a, "no-such-replay");
        until(() => state != null && replay != null);
        Assert.Equal("Chief", JSON.Parse(state.Response.Result)["pi"]["pn"].Value);
        Assert.True(replay.notFound());
        Assert.Empty(commandsSeen());
    }

    [Fact]
    public void a412OpensTheReloadDialog()
    {
        // The server answers this sale with 412. OK on the dialog sets the static reLoading flag,
        // which is cleared again so that later tests start without it.
        Client.sendCmd(CMD.SellBuilding, "4242");
        ModalPanel dialog = SingletonMono<ModalPanel>.Instance;
        until(() => dialog.isOpen());
        Assert.Equal("Out of sync", dialog._title.text);
        Assert.Equal("Reload", dialog._okButtonText.text);
        dialog._okButton.onClick.Invoke();
        Assert.True(GameApplication.reLoading);
        GameApplication.reLoading = false;
    }
}
