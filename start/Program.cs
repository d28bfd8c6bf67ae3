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

    static bool listening;

    // Creates the first scene's objects now and after each load of that scene (the scene event is listened to once, however
    // many times the game is started in this process).
    public static StartGameFlow start()
    {
        if (!listening)
        {
            listening = true;
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) =>
            {
                if (scene.name == FIRST_SCENE) createFirstScene();
                else createSceneObjects(scene.name);
            };
        }
        return createFirstScene();
    }

    static StartGameFlow createFirstScene()
    {
        if (Object.FindObjectOfType<GameInput>() == null)
        {
            new GameObject("GameInput").AddComponent<GameInput>();
        }
        // The touch controller sits beside the game input: it listens for the map loads from its first frame on, before
        // the loading screen turns input off (a map load turns it on again and starts its delegates).
        if (Object.FindObjectOfType<TouchController>() == null)
        {
            new GameObject("TouchController").AddComponent<TouchController>();
        }
        // The guides' manager, which starts them when the village has loaded (a check every half second)
        if (Object.FindObjectOfType<UserHelperManager>() == null)
        {
            GameObject helpers = new GameObject("UserHelperManager");
            helpers.SetActive(false);
            helpers.AddComponent<UserHelperManager>()._frequency = 0.5f;
            helpers.SetActive(true);
        }
        // The message queues of the chat, the attack and the GUI messages, made by the first scene's AddMessageQueues
        // (they live as long as the message queue does)
        if (Object.FindObjectOfType<MessageQueue>() == null)
        {
            new GameObject("AddMessageQueues").AddComponent<AddMessageQueues>();
        }
        ambientEffect();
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

    // The ambient music (village, pre-battle, battle): in place before the game loads, since it waits for that load
    static void ambientEffect()
    {
        if (Object.FindObjectOfType<AmbientEffect>() == null)
        {
            new GameObject("AmbientEffect").AddComponent<AmbientEffect>();
        }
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
                // the camera's limits: the corners of the map's diamond (Constants: 160 x 180 tiles from (0, 16.94))
                child(limits, "LimitBotLeft", new Vector3(0f, 16.94f, 0f));
                child(limits, "LimitTopRight", new Vector3(46.75f, 44.78f, 0f));
                limits.AddComponent<CamLimit>();
                named("GlobalAttackState").AddComponent<GlobalAttackState>();
                // the touch delegates are the touch controller's children: it starts them when a map has loaded
                TouchController touchController = SingletonMono<TouchController>.Instance;
                TouchOnGUI touchOnGUI = named("TouchOnGUI").AddComponent<TouchOnGUI>();
                touchOnGUI._priority = TouchController.Priority.GUI;
                touchOnGUI._always = true;
                touchOnGUI.transform.SetParent(touchController.transform);
                TouchOnBattleMapEntity touchOnEntity = named("TouchOnBattleMapEntity").AddComponent<TouchOnBattleMapEntity>();
                touchOnEntity._priority = TouchController.Priority.BUILDING;
                touchOnEntity._always = true;
                touchOnEntity.transform.SetParent(touchController.transform);
                // the camera over the middle of the map; it pans and zooms within the limits (its values are in place
                // before it wakes, as a scene's are)
                GameObject camera = named("Main Camera");
                camera.SetActive(false);
                camera.tag = "MainCamera";
                camera.transform.position = new Vector3(23.4f, 30.9f, -10f);
                Camera mainCamera = camera.AddComponent<Camera>();
                mainCamera.orthographic = true;
                mainCamera.orthographicSize = 8f;
                TouchCameraController cameraController = camera.AddComponent<TouchCameraController>();
                cameraController._priority = TouchController.Priority.CAMERA;
                cameraController._always = true;
                cameraController._sensibilityMovement = 0.01f;
                cameraController._zoomMod = 1f;
                cameraController._maxZoom = 4f;                 // nearest (orthographic size)
                cameraController._minZoomVillage = 12f;         // farthest
                cameraController._minZoomBigMap = 12f;
                cameraController._timeToDetectTouchInVillage = cameraController._timeToDetectTouchInBattle = 0.1f;
                cameraController._distanceToDetechTouchInVillage = cameraController._distanceToDetechTouchInBattle = 0.2f;
                cameraController._distanceToSwipe2FingerInVillage = cameraController._distanceToSwipe2FingerInBattle = 0.2f;
                cameraController._distanceToZoomInVillage = cameraController._distanceToZoomInBattle = 0.05f;
                touchController._cameraObject = cameraController;
                camera.SetActive(true);
                named("MessageDispatcher").AddComponent<MessageDispatcher>();
                GameObject map = named("BattleMap");
                // the pools the battle map's factories put the entities in (found by path when the map wakes)
                Transform pools = map.transform.Find("SwapActive/Pools") ?? childAt(childAt(map.transform, "SwapActive").transform, "Pools").transform;
                foreach (string pool in new[] { "UnitsPool", "EnvPool", "TrapsPool", "BuildingsPool", "FloatingElementPool" })
                    if (pools.Find(pool) == null) childAt(pools, pool);
                BattleMap battleMap = map.GetComponent<BattleMap>() ?? map.AddComponent<BattleMap>();
                battleMap.grids = new SpriteRenderer[] {
                    named("BattleMapGrid1").AddComponent<SpriteRenderer>(), named("BattleMapGrid2").AddComponent<SpriteRenderer>() };
                break;
            case "StartScene":
                // The GUI shared by the village and the battles, with the arrows of the player's guides (hidden until a guide
                // shows one); the scenes' transition, whose clouds it listens to, is in place by then
                if (Object.FindObjectOfType<BothGUIManager>() == null)
                {
                    GameObject both = new GameObject("BothGUIManager");
                    both.SetActive(false);
                    BothGUIManager bothGUI = both.AddComponent<BothGUIManager>();
                    bothGUI._arrowWorld = guideArrow(both, "ArrowWorld");
                    bothGUI._arrowWorldResearch = guideArrow(both, "ArrowWorldResearch");
                    bothGUI._arrowScreenResearch = guideArrow(both, "ArrowScreenResearch");
                    bothGUI._arrowScreenSpellHouse = guideArrow(both, "ArrowScreenSpellHouse");
                    bothGUI._arrowScreenFirstQuest = guideArrow(both, "ArrowScreenFirstQuest");
                    bothGUI._handSpell = guideArrow(both, "HandSpell");
                    both.SetActive(true);
                }
                // The under-attack wait's dialog (its countdown text, header and retry button); it wakes once the tables are loaded
                GameObject underAttack = named("UnderAttackDialog");
                underAttack.AddComponent<CanvasGroup>();
                uiChild(uiChild(underAttack, "Contents"), "RemainingText").AddComponent<TMPro.TextMeshProUGUI>();
                uiChild(uiChild(underAttack, "Headers"), "Text").AddComponent<TMPro.TextMeshProUGUI>();
                UnityEngine.UI.Button retry = uiChild(underAttack, "RetryButton").AddComponent<UnityEngine.UI.Button>();
                GUIUnderAttackDialog underAttackDialog = underAttack.AddComponent<GUIUnderAttackDialog>();
                retry.onClick.AddListener(underAttackDialog.clickInRetry);
                break;
            case "VillageScene":
                villageScene(named("VillageObjects"));
                break;
            case "AttackScene":
                attackScene(named("AttackObjects"), false);
                break;
            case "ReplayScene":
                attackScene(named("ReplayObjects"), true);
                break;
        }
    }

    // The village scene's HUD pieces that the game finds by name (the tutorial shows them and points at them): the shop
    // button, which opens the shop, the attack button, which opens the PVE dialog (the bandit campaign, the multiplayer
    // search), the experience badge with the player's level and the counters of the player's resources; the chat, the edit
    // mode, the HUD's buttons of their own classes (clan, achievements, cards, settings, special offer, card shop), each
    // shown by its class, the star chest's panel, the crowns counter and the battle log button.
    static void villageScene(GameObject objects)
    {
        GameObject hud = uiChild(objects, "VillageHUD");
        UnityEngine.UI.Button shopButton = uiChild(hud, "ShopButton").AddComponent<UnityEngine.UI.Button>();
        shopButton.onClick.AddListener(() => GUIManager.Instance.showShop(null));
        UnityEngine.UI.Button attackButton = uiChild(hud, "AttackButton").AddComponent<UnityEngine.UI.Button>();
        attackButton.onClick.AddListener(() => GUIManager.Instance.openDialog(GUIManager.EDialogs.PreAttackDialog));
        GameObject expCounter = uiChild(hud, "ExpCounter");
        uiChild(expCounter, "Text").AddComponent<TMPro.TextMeshProUGUI>();
        uiChild(expCounter, "ExpText").AddComponent<TMPro.TextMeshProUGUI>();
        uiChild(expCounter, "Bar").AddComponent<UnityEngine.UI.Image>();
        expCounter.AddComponent<PlayerExpCounter>();
        villageCounters(hud);

        // the chat (global and clan): two scrolls of reused rows, the half-open one with the last messages and the full
        // one that shows a message a row as it scrolls; it wakes once its rows are in place
        GameObject chatObject = blank(hud, "Chat");
        chatObject.SetActive(false);
        GUIChat chat = chatObject.AddComponent<GUIChat>();
        chatRows(chat._chatSmallScroll, "SimpleMessage", 8).ForEach(row => row.AddComponent<GUIChatSimpleMessage>());
        chatRows(chat._chatFullScroll, "FullMessage", 10).ForEach(row => row.AddComponent<GUIChatFullMessage>());
        chat._chatFullScroll._downOrRightToTopOrLeft = true;
        chat._chatFullScroll.OnNewIndexEvent.AddListener(chat.moveScroll);
        chatObject.SetActive(true);

        // the edit mode of the village (its button shows from the level LEVEL_REQUIRED_TO_EDIT_MODE on): the scroll that holds
        // what is taken off the map, the buttons that keep the new layout or drop it, and a wall's accept or decline
        GameObject editButton = uiChild(hud, "LevelEditorButton");
        GUILevelEditorButton levelEditorButton = editButton.AddComponent<GUILevelEditorButton>();
        levelEditorButton._whereActive = new System.Collections.Generic.List<EScene> { EScene.Village };
        editButton.AddComponent<UnityEngine.UI.Button>().onClick.AddListener(levelEditorButton.onClick);
        GameObject editor = uiChild(hud, "LevelEditor");
        blank(editor, "LevelEditorScroll").AddComponent<GUILevelEditorScroll>();
        uiChild(editor, "SaveButton").AddComponent<UnityEngine.UI.Button>().onClick.AddListener(() => LevelEditorManager.Instance.saveEdit());
        uiChild(editor, "CancelButton").AddComponent<UnityEngine.UI.Button>().onClick.AddListener(() => LevelEditorManager.Instance.cancelEdit());
        levelEditorConfirmationWall(editor);

        // the buttons that show in the village only (and where their class says so: from a level, with a badge), each pressed
        // into its handler or, for a class without one, the dialog it stands for
        hudButton<GUIClanButton>(hud, "ClanButton", b => b.onClick());
        hudButton<GUIAchievementButton>(hud, "AchievementsButton", b => GUIManager.Instance.openDialog(GUIManager.EDialogs.AchievementDialog));
        starChest(hud);
        hudButton<GUICardsButton>(hud, "CardsButton", b => b.onClick());
        hudButton<GUISettingButton>(hud, "SettingsButton", b => GUIManager.Instance.openDialog(GUIManager.EDialogs.SettingsDialog));
        hudButton<GUIOfferButton>(hud, "OfferButton", b => b.onClickInOfferButton());
        hudButton<GUISceneActivationCardShopButton>(hud, "CardShopButton", b => GUIManager.Instance.openDialog(GUIManager.EDialogs.CardShopDialog));
        crownsCounter(hud);
        battleLogButton(hud);
    }

    // The crowns counter (from the multiplayer attack's level): pressed, the leagues; its ranking button, the rank dialog
    static void crownsCounter(GameObject hud)
    {
        GUICrownCounter counter = hudButton<GUISceneActivationCrownCounter>(hud, "CrownsCounter", b => b.GetComponent<GUICrownCounter>().clickInInfo()).gameObject.AddComponent<GUICrownCounter>();
        counter.transform.Find("RankingButton").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(counter.clickInRankingButton);
    }

    // The battle log button (shown while the player has replays) and its badge, which the battle log's page sets
    static void battleLogButton(GameObject hud)
    {
        Transform button = hudButton<GUISceneActivationBattleLog>(hud, "BattleLogButton", b => GUIManager.Instance.openDialog(GUIManager.EDialogs.BattleLogDialog)).transform;
        GUIBattleLogDialog page = GUIManager.Instance._dialogManager.transform.Find("Dialogs/Contents/" + GUIManager.EDialogs.BattleLogDialog).GetComponent<GUIBattleLogDialog>();
        page._buttonNotificationBadge = button.Find("NotificationBadge").gameObject;
        page._buttonNotificationBadgeText = button.Find("NotificationBadge/NotificationBadgeText").GetComponent<TMPro.TextMeshProUGUI>();
    }

    // The edit mode's accept and decline of a wall taken from the scroll, hidden until then (the edit mode finds it when it starts)
    static void levelEditorConfirmationWall(GameObject editor)
    {
        GameObject go = blank(editor, "LevelEditorConfirmationWall");
        go.SetActive(false);
        GUILevelEditorConfirmationWall confirmation = go.AddComponent<GUILevelEditorConfirmationWall>();
        confirmation._acceptImage = go.transform.Find("AcceptButton").GetComponent<UnityEngine.UI.Image>();
        go.transform.Find("AcceptButton").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(confirmation.clickInAccept);
        go.transform.Find("DeclineButton").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(confirmation.clickInDecline);
    }

    // A HUD button of its own class on a blank (its badge, texts and star slots are found as the class asks for them)
    static T hudButton<T>(GameObject hud, string name, System.Action<T> click) where T : GUISceneActivation
    {
        GameObject go = blank(hud, name);
        T button = go.AddComponent<T>();
        button._whereActive = new System.Collections.Generic.List<EScene> { EScene.Village };
        go.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => click(button));
        return button;
    }

    // The star chest's panel (ChestsControllerGUI, which reads the player's chest at each load of the main player): the
    // daily chest's five stars in their row over the bar and, once all are in, the claim button instead, which opens the
    // chest; the cool-down's time; a press on the panel shows the chest's info. The chest data has one quality, the daily
    // chest (index 0): the lists of the other qualities' chests stay empty.
    static void starChest(GameObject hud)
    {
        GameObject go = blank(hud, "ChestButton");
        EvtaDor.Chests.ChestsControllerGUI panel = go.AddComponent<EvtaDor.Chests.ChestsControllerGUI>();
        panel.stars = new UnityEngine.UI.Image[EvtaDor.Chests.ChestsController.TRIGGER_VALUE];
        for (int i = 0; i < panel.stars.Length; i++)
            panel.stars[i] = go.transform.Find("Stars/Stars0" + (i + 1) + "BG/Stars0" + (i + 1)).GetComponent<UnityEngine.UI.Image>();
        panel.starsGroupGo = new[] { go.transform.Find("Stars").gameObject };
        panel.bgBarImage = new[] { go.transform.Find("BarBG").GetComponent<UnityEngine.UI.Image>() };
        panel.claimBtns = new[] { go.transform.Find("ClaimButton").gameObject };
        panel.claimBtns[0].GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => panel.claim(0));
        panel.coldDownTimeText = go.transform.Find("ColdDownTimeText").GetComponent<TMPro.TextMeshProUGUI>();
        go.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(panel.clickInInfo);
    }

    // The village counters, each following its resource from the main player's load on: gold, gems, stones (shown once the
    // player can store them), mana (shown, with its background, once a spell is researched), the attack energy, the
    // population of the army, the builders (free/all, with the shortcut to the shop's builder offer and its badge) and the
    // shield's time
    static void villageCounters(GameObject hud)
    {
        resourceCounter<ResourceCounter>(hud, "GoldCounter", EResource.GOLD);
        resourceCounter<ResourceCounter>(hud, "GemsCounter", EResource.GEMS);
        resourceCounter<ResourceCounter>(hud, "StonesCounter", EResource.STONES).gameObject.AddComponent<GUISceneActivationStonesCounter>()._whereActive =
            new System.Collections.Generic.List<EScene> { EScene.Village };
        uiChild(hud, "BackgroundMana");
        resourceCounter<ResourceCounter>(hud, "ManaCounter", EResource.MANA).gameObject.AddComponent<GUISceneActivationManaCounter>()._whereActive =
            new System.Collections.Generic.List<EScene> { EScene.Village };
        resourceCounter<ResourceCounter>(hud, "EnergyCounter", EResource.ENERGY);
        resourceCounter<ResourceCounter>(hud, "PoblationCounter", EResource.POBLATION);
        GUIBuilderCounter builders = resourceCounter<GUIBuilderCounter>(hud, "BuilderCounter", EResource.BUILDER, "AddBuilderSignal", "NotificationBadge");
        builders.transform.Find("AddBuilderSignal").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(builders.clickInAddBuilder);
        GameObject shield = blank(hud, "ShieldCounter");
        uiChild(shield, "Text").AddComponent<TMPro.TextMeshProUGUI>();
        shield.AddComponent<GUIShieldCounter>();
    }

    // A counter of one resource on a blank (its text and bar are found as the class asks; the parts that it searches for
    // are in place, and its resource set, before it wakes)
    static T resourceCounter<T>(GameObject hud, string name, EResource resource, params string[] parts) where T : ResourceCounter
    {
        GameObject go = blank(hud, name);
        go.SetActive(false);
        foreach (string part in parts)
            go.transform.Find(part);
        T counter = go.AddComponent<T>();
        counter._resource = resource;
        go.SetActive(true);
        return counter;
    }

    static System.Collections.Generic.List<GameObject> chatRows(UIInfiniteScroll scroll, string name, int count)
    {
        scroll.vertical = true;
        scroll.horizontal = false;
        scroll.content = scroll.transform.Find("Content").gameObject.GetComponent<RectTransform>() ?? scroll.transform.Find("Content").gameObject.AddComponent<RectTransform>();
        System.Collections.Generic.List<GameObject> rows = new System.Collections.Generic.List<GameObject>();
        for (int i = 0; i < count; i++)
            rows.Add(blank(scroll.content.gameObject, name + i));
        return rows;
    }

    // The attack scene (a scout loads it too; the replay scene is the same HUD with the speed button and no end-battle
    // button): the attack bar (one button a unit, hero or spell) and the HUD that AttackGUIManager finds by name when it wakes
    // (end-battle button, pre-battle and battle texts), its home button, star counter and end dialog, and the HUD pieces of
    // their own classes (attackHudPieces). Their inner widgets are blanks.
    static void attackScene(GameObject root, bool replay)
    {
        blank(root, "ViewAttackUnitsButtons").AddComponent<ViewAttackButtons>();

        GameObject hud = blank(root, "AttackGUI");
        GameObject endButton = hud.transform.Find("EndBattleButton").gameObject;
        EndBattleButton endBattleButton = endButton.AddComponent<EndBattleButton>();
        endButton.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(endBattleButton.click);
        hud.transform.Find("PreBattle");
        hud.transform.Find("Battle");
        string[] counters = { "LeftGroup/GoldCounter", "LeftGroup/StoneCounter", "RightGroup/GoldCounterEnemy", "RightGroup/StoneCounterEnemy" };
        for (int i = 0; i < counters.Length; i++)
        {
            BattleResourceCounter counter = hud.transform.Find("HUD/Counters/" + counters[i]).gameObject.AddComponent<BattleResourceCounter>();
            counter._resource = i % 2 == 0 ? EResource.GOLD : EResource.STONES;
        }
        AttackGUIManager attackGUIManager = hud.AddComponent<AttackGUIManager>();
        attackGUIManager.isReplay = replay;
        // the HUD's own home button (a scout's way back; a plain UI button, which the manager hides by disabling it), made
        // before the end dialog so that the manager's Search meets it first
        uiChild(hud, "HomeButton").AddComponent<UnityEngine.UI.Button>().onClick.AddListener(attackGUIManager.goHome);
        // the showdown's scout bar (rival n of m, next, previous, attack) follows the maps loaded in this scene
        attackGUIManager.GUIAttackShowdown.isAttackScene = !replay;
        if (replay)
        {
            hud.transform.Find("SpeedButton/Text");
            hud.transform.Find("SpeedButton").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(attackGUIManager.clickInSpeed);
        }

        StarsCounter starsCounter = hud.transform.Find("StarCounter").gameObject.AddComponent<StarsCounter>();
        starsCounter._stars = new UnityEngine.UI.Image[3];
        for (int i = 0; i < starsCounter._stars.Length; i++)
        {
            starsCounter._stars[i] = hud.transform.Find("StarCounter/Stars/Star0" + (i + 1)).GetComponent<UnityEngine.UI.Image>();
        }
        // the end dialog's buttons: home, battle again (an attack) and replay (a replay)
        EndDialog endDialog = hud.transform.Find("EndDialog").gameObject.AddComponent<EndDialog>();
        hud.transform.Find("EndDialog/Dialog/Buttons/HomeButton").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(endDialog.clickInHome);
        hud.transform.Find("EndDialog/Dialog/Buttons/BattleAgainButton").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(endDialog.clickInBattleAgain);
        hud.transform.Find("EndDialog/Dialog/Buttons/ReplayButton").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(endDialog.clickInReplay);
        attackHudPieces(root, hud);
    }

    // The HUD pieces of their own classes, each hiding where it has no part: hints, mana counter, item boxes, scout's troop list
    static void attackHudPieces(GameObject root, GameObject hud)
    {
        blank(hud, "AttackHints").AddComponent<AttackHints>();
        blank(hud, "SpawnHints").AddComponent<SpawnHints>();
        blank(hud, "ManaCounter").AddComponent<BattleManaCounter>();
        blank(root, "AttackItemBoxes").AddComponent<AttackItemBoxes>();
        blank(root, "ScoutUnitsButtons").AddComponent<ScoutUnitsButtonsManager>();
    }

    // A scene object whose inner objects are not written: like a missing prefab, it answers Find and GetComponent with blanks.
    static GameObject blank(GameObject parent, string name)
    {
        GameObject go = Object.Instantiate(Resources.Load<GameObject>(name));
        go.name = name;
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    static GameObject guideArrow(GameObject parent, string name)
    {
        GameObject arrow = new GameObject(name);
        arrow.transform.SetParent(parent.transform, false);
        arrow.AddComponent<GUIArrow>();
        return arrow;
    }

    static GameObject uiChild(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.AddComponent<RectTransform>();
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    static GameObject childAt(Transform parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return go;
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
