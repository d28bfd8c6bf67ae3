// The start: what the host program does before and while the game runs. It creates the objects that the first scene
// ("Z.LogoScene") held and the code finds by name or type, again whenever that scene is loaded (a reload), and, when the
// game loads one of its other scenes, the objects that scene held (scenes are not written: only what the code finds by
// name, with the components it asks of them). Then it runs the engine stand-in's frame loop until the game quits or the
// frame count given on the command line is reached. The game's log goes to standard output.
using System.Diagnostics;
using System.Threading;
using Daldevo.CompactVersion;
using EvtaDor;
using Prot2D.Loading;
using UnityEngine;

public static class Program
{
    public const string FIRST_SCENE = "Z.LogoScene";

    public static int Main(string[] args)
    {
        int frames = args.Length > 0 ? int.Parse(args[0]) : int.MaxValue;
        start();
        // Frames come at the engine's pace: one each Time.deltaTime of real time.
        Stopwatch clock = Stopwatch.StartNew();
        for (int i = 0; i < frames && !EngineLoop.isQuitting; i++)
        {
            EngineLoop.Step();
            int ahead = (int)((i + 1) * EngineLoop.deltaTime * 1000 - clock.ElapsedMilliseconds);
            if (ahead > 0) Thread.Sleep(ahead);
        }
        return 0;
    }

    // Creates the first scene's objects now and after each load of that scene.
    public static StartGameFlow start()
    {
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) =>
        {
            if (scene.name == FIRST_SCENE) createFirstScene();
            else createSceneObjects(scene.name);
        };
        return createFirstScene();
    }

    static StartGameFlow createFirstScene()
    {
        if (Object.FindObjectOfType<GameInput>() == null)
        {
            new GameObject("GameInput").AddComponent<GameInput>();
        }
        GameObject flow = GameObject.Find("StartGameFlow");
        if (flow != null)
        {
            return flow.GetComponent<StartGameFlow>();
        }
        StartGameFlow startGameFlow = new GameObject("StartGameFlow").AddComponent<StartGameFlow>();
        startGameFlow.logoAndLoadingScreenCamera = new GameObject("LogoAndLoadingScreenCamera");
        startGameFlow.logoAndLoadingScreenCamera.AddComponent<Camera>();
        return startGameFlow;
    }

    // The named objects of the game's scenes.
    static void createSceneObjects(string scene)
    {
        switch (scene)
        {
            case "BattleMapScene":
                named("BuildingTargetCrossPool");
                named("SPAPool").AddComponent<SpawnProtectionArea>();
                GameObject limits = named("Limits");
                child(limits, "LimitBotLeft", new Vector3(0f, 2.2f, 0f));
                child(limits, "LimitTopRight", new Vector3(44f, 31.68f, 0f));
                limits.AddComponent<CamLimit>();
                named("GlobalAttackState").AddComponent<GlobalAttackState>();
                named("TouchOnBattleMapEntity").AddComponent<TouchOnBattleMapEntity>();
                named("TouchOnGUI").AddComponent<TouchOnGUI>();
                GameObject camera = named("Main Camera");
                camera.tag = "MainCamera";
                camera.AddComponent<Camera>().orthographic = true;
                named("MessageDispatcher").AddComponent<MessageDispatcher>();
                GameObject map = named("BattleMap");
                BattleMap battleMap = map.GetComponent<BattleMap>() ?? map.AddComponent<BattleMap>();
                battleMap.grids = new SpriteRenderer[] {
                    named("BattleMapGrid1").AddComponent<SpriteRenderer>(), named("BattleMapGrid2").AddComponent<SpriteRenderer>() };
                break;
            case "VillageScene":
                named("VillageObjects");
                break;
            case "AttackScene":
                named("AttackObjects");
                break;
            case "ReplayScene":
                named("ReplayObjects");
                break;
        }
    }

    static void child(GameObject parent, string name, Vector3 position)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        go.transform.position = position;
    }

    static GameObject named(string name)
    {
        return GameObject.Find(name) ?? new GameObject(name);
    }
}
