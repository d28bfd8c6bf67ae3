using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.IO;
using UnityEngine;
using Xunit;

// The start flow against the game server stand-in: first start signs up, the next logs in with the kept credentials,
// and both build the player's village from its game state.
public class BootTests : IDisposable
{
    readonly GameServer.Server server = new GameServer.Server();
    readonly string dataDir = Path.Combine(Path.GetTempPath(), "boot-" + Guid.NewGuid().ToString("N"));

    public BootTests()
    {
        server.Start(0);
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.Url);
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
        EngineLoop.Reset();
    }

    public void Dispose()
    {
        EngineLoop.Reset();
        server.Stop();
        if (Directory.Exists(dataDir)) Directory.Delete(dataDir, true);
    }

    // Answers come from a real server: frames run until the start flow has ended, a minute at most.
    static bool runStartFlow()
    {
        Stopwatch clock = Stopwatch.StartNew();
        for (int frame = 0; clock.Elapsed.TotalSeconds < 60; frame++)
        {
            EngineLoop.Step();
            if (frame > 2 && GameObject.Find("StartGameFlow") == null) return true;
            Thread.Sleep(1);
        }
        return false;
    }

    [Fact]
    public void firstStartSignsUpTheNextLogsInAndBothBuildTheVillage()
    {
        Assert.False(Prot2D.Game.Client.hasCredentials());
        Program.start();
        Assert.True(runStartFlow());
        Assert.True(Prot2D.Game.Client.hasCredentials());
        checkVillage();

        // The game starts again (a reload): the kept credentials log in, no new account.
        string uid = Prot2D.Game.Client.GameClient.getID();
        SingletonMono<GameApplication>.Instance.doReload();
        Assert.True(runStartFlow());
        Assert.Equal(uid, Prot2D.Game.Client.GameClient.getID());
        checkVillage();
    }

    // The village of main_player.json: its buildings with their levels, its resources in the storages.
    static void checkVillage()
    {
        Player player = DataPersistent.Instance.getMainPlayer();
        List<Building> buildings = player.getEntitties().getBuildings();
        Assert.Equal(17, buildings.Count);
        Building townHall = buildings.Find(b => b.buildingModel.TID == TID.TID_BUILDING_TOWN_HALL);
        Assert.Equal(2, townHall.buildingModel.Level);
        Assert.Equal(5, buildings.FindAll(b => b.buildingModel.TID == TID.TID_BUILDING_WALL).Count);
        Assert.Equal(500, player.getResourceManager().getCurrentValue(EResource.GEMS));
        Assert.Equal(2000, player.getResourceManager().getCurrentValue(EResource.GOLD));
        Assert.True(SingletonMono<SceneManager>.Instance.getCurScene().isVillage());
    }
}
