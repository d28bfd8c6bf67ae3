using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine;

// Runs the game as the start program does, against the game server stand-in, for the tests. The game reads its
// server address once, so one server serves every test of the run; each game gets a new data folder (no credentials yet).
public sealed class TestGame : IDisposable
{
    static readonly GameServer.Server shared = new GameServer.Server();

    [ModuleInitializer]
    internal static void startServer()
    {
        shared.Start(0);
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", shared.Url);
    }

    public readonly GameServer.Server server = shared;
    readonly string dataDir = Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid().ToString("N"));

    public TestGame()
    {
        newProcess();
        Application.persistentDataPath = dataDir;
        Prot2D.Game.Client.GameClient.setCredentials(null, null);
    }

    // The game's plain singletons (players, managers, saved values) start empty, as after a reload.
    public static void resetPlainSingletons()
    {
        typeof(GameApplication).GetMethod("resetPlainSingletons", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, null);
    }

    // As in a new process: the answers that the last game's requests posted for its next frame never reach this game.
    static void dropPendingAnswers()
    {
        BindingFlags statics = BindingFlags.NonPublic | BindingFlags.Static;
        object queueLock = typeof(Warlanders.Networking.GameClientDispatcher).GetField("queueLock", statics).GetValue(null);
        lock (queueLock)
            ((System.Collections.IList)typeof(Warlanders.Networking.GameClientDispatcher).GetField("queue", statics).GetValue(null)).Clear();
    }

    // As in a new process: no table loaded (the next start flow loads them all).
    public static void unloadTables()
    {
        BindingFlags statics = BindingFlags.NonPublic | BindingFlags.Static;
        typeof(Prot2D.Loading.LoadCSVAssetsTask).GetField("csvLoaded", statics).SetValue(null, false);
        foreach (ExcelMaster.ExcelInfo table in new ExcelMaster().excelTypes.Values)
            foreach (string cache in new[] { "cacheSeqLevels", "cacheNonSeqLevels", "typeLevelCount", "rowsDoc" })
                table.type.GetField(cache, statics).SetValue(null, null);
    }

    public void Dispose()
    {
        EngineLoop.Reset();
        if (Directory.Exists(dataDir)) Directory.Delete(dataDir, true);
    }

    // The start program's first objects, then frames until the start flow has ended.
    public bool boot()
    {
        Program.start();
        return runStartFlow();
    }

    // A new process on this device: nothing of the last game is left but what the device keeps (credentials, saved
    // values), and the start program boots again, cold (no tables yet).
    public bool restart()
    {
        newProcess();
        unloadTables();
        return boot();
    }

    // No object, frame, pending answer or plain singleton of the last game is left.
    static void newProcess()
    {
        EngineLoop.Reset();
        dropPendingAnswers();
        resetPlainSingletons();
    }

    // What the game logs of those types (exceptions, errors) while the action runs.
    public static System.Collections.Generic.List<string> logsDuring(Action run, params LogType[] types)
    {
        System.Collections.Generic.List<string> logged = new System.Collections.Generic.List<string>();
        Application.LogCallback log = (message, stackTrace, type) => { if (Array.IndexOf(types, type) >= 0) logged.Add(message + "\n" + stackTrace); };
        Application.logMessageReceived += log;
        try { run(); }
        finally { Application.logMessageReceived -= log; }
        return logged;
    }

    // The same for a player past the tutorial (its end kept on the device): the start goes to the village. The end is
    // kept on the server too, as the tutorial keeps it, so that the server holds the village this player has.
    public bool bootPastTheTutorial()
    {
        Singleton<SaveSys>.Instance.setString(Prot2D.Loading.CheckPlayTutorialTask.TUTORIAL_FINISHED_KEY, "1");
        if (!boot()) return false;
        bool kept = false;
        Singleton<SaveSys>.Instance.setString(Prot2D.Loading.CheckPlayTutorialTask.TUTORIAL_FINISHED_KEY, "1", SaveSys.Mode.LocalAndServer, ok => kept = ok);
        return runUntil(() => kept);
    }

    // Answers come from a real server: frames run until the start flow has ended, a minute at most.
    public static bool runStartFlow()
    {
        int frame = 0;
        return runUntil(() => ++frame > 3 && GameObject.Find("StartGameFlow") == null, 60);
    }

    // Frames (with a short real pause each, for the server's answers) until done, or false after seconds.
    public static bool runUntil(Func<bool> done, double seconds = 10)
    {
        Stopwatch clock = Stopwatch.StartNew();
        while (clock.Elapsed.TotalSeconds < seconds)
        {
            EngineLoop.Step();
            if (done()) return true;
            Thread.Sleep(1);
        }
        return false;
    }

    public static void frames(int n)
    {
        for (int i = 0; i < n; i++) EngineLoop.Step();
    }
}
