using System.Collections.Generic;
using Daldevo.CompactVersion;
using EvtaDor.BanditCampaign;
using Prot2D.Replay;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// Battles from the booted village (tutorial done): the bandit camp attacked from the campaign's attack button,
// units and a spell dragged from the attack bar onto the map, the battle run frame by frame (60 a second, the simulation's
// steps on the same frame clock) to its end; the end-battle button; the attack HUD's pieces (the camp's hint, the mana
// counter, the item boxes, the scout's troop list); and the rules the battle rests on.
// The bandit camp (level/gamestates/0.json): town hall, gold storage, gold mine, cannon, three walls.
public class BattleTests
{
    static readonly Point ARCHERS_CELL = new Point(36, 110);   // west of the camp, outside its protected area

    static Player me() { return DataPersistent.Instance.getMainPlayer(); }

    static BattleController battle()
    {
        BattleMap map = SingletonMono<BattleMap>.Instance;
        return map == null || map.getAttackManager() == null ? null : map.getAttackManager().getBattleController();
    }

    static ViewAttackButtons attackBar()
    {
        GameObject bar = GameObject.Find("ViewAttackUnitsButtons");
        return bar == null ? null : bar.GetComponent<ViewAttackButtons>();
    }

    static Building defenderBuilding(TID tid)
    {
        return DataPersistent.Instance.getDefender().getEntitties().getBuildingByTID(tid);
    }

    // Boots a player who has played the tutorial (its end is kept on the device).
    static void boot(TestGame game)
    {
        Assert.True(game.bootPastTheTutorial());
        Assert.False(GameInfo.Instance.playingTutorial);
    }

    // The attack button of the campaign's selected node (PVE dialog): the bandit camp loads, its pre-battle starts and
    // the attack bar shows one button a unit, hero or spell of the army.
    static void attackBanditCamp()
    {
        GUIManager gui = SingletonMono<GUIManager>.Instance;
        Assert.True(TestGame.runUntil(() => gui.getGUIDialogContent(GUIManager.EDialogs.PreAttackDialog) != null));
        Assert.True(gui.openDialog(GUIManager.EDialogs.PreAttackDialog));
        TestGame.frames(2);
        Transform dialog = gui.getGUIDialogContent(GUIManager.EDialogs.PreAttackDialog).transform;
        dialog.Find("CampaignScene/BanditCampaign/BanditNodeGUIPrefabSelectedPrefab/AttackButton").GetComponent<UIButton>().onClick.Invoke();
        Assert.True(TestGame.runUntil(() => battle() != null && battle().getBattleState() == BattleController.BattleState.PreBattle
            && attackBar() != null && attackBar().Buttons != null, 30));
        Assert.True(SingletonMono<SceneManager>.Instance.isAttack());
        Assert.Equal(3, attackBar().Buttons.Length);   // the army camp's archers, the hero, the earthquake
    }

    // A finger drags an attack-bar button from the bar onto the map and lifts it over that cell.
    static void drag(int button, Point cell)
    {
        AttackItemButton item = attackBar().Buttons[button];
        PointerEventData finger = new PointerEventData(null) { pointerId = 0, position = new Vector2(100f, 20f) };
        item.OnBeginDrag(finger);
        finger.position = Camera.main.WorldToScreenPoint(cell.gridSpaceToWorldSpace(Constants.BATTLE_MAP_GRID_SPACE));
        item.OnDrag(finger);
        TestGame.frames(1);
        item.OnEndDrag(finger);
    }

    // Frames until the battle has ended, at most the given seconds of game time.
    static void runToEnd(int seconds)
    {
        for (int i = 0; i < seconds * 60 && !battle().isBattleEnded(); i++)
            TestGame.frames(1);
        Assert.True(battle().isBattleEnded());
    }

    static List<string> recordRequests(TestGame game)
    {
        List<string> requests = new List<string>();
        game.server.Log = line => { lock (requests) requests.Add(line); };
        return requests;
    }

    static bool sent(List<string> requests, string cmd)
    {
        lock (requests) return requests.Contains("POST /cmd/" + cmd + " -> 200");
    }

    static GameObject hud(string path) { return GameObject.Find("AttackObjects/AttackGUI/" + path); }

    // An object of the attack scene, shown or hidden
    static Transform attackObjects(string path) { return GameObject.Find("AttackObjects").transform.Find(path); }

    static string text(string path) { return attackObjects(path).GetComponent<TextMeshProUGUI>().text; }

    // The multiplayer button of the attack dialog: an opponent is found and the battle waits for the first drag
    static void attackAnOpponent()
    {
        GUIManager gui = SingletonMono<GUIManager>.Instance;
        Assert.True(TestGame.runUntil(() => gui.getGUIDialogContent(GUIManager.EDialogs.PreAttackDialog) != null));
        Assert.True(gui.openDialog(GUIManager.EDialogs.PreAttackDialog));
        TestGame.frames(2);
        gui.getGUIDialogContent(GUIManager.EDialogs.PreAttackDialog).transform.Find("CampaignScene").GetComponent<CampaignScene>().clickInMultiplayer();
        waitForTheOpponent();
    }

    static void waitForTheOpponent()
    {
        Assert.True(TestGame.runUntil(() => SingletonMono<SceneManager>.Instance.isAttack() && battle() != null
            && battle().getBattleState() == BattleController.BattleState.PreBattle && attackBar() != null && attackBar().Buttons != null, 30));
    }

    // An attack's end shows its crowns first; their OK opens what comes next (the promotion, or the end dialog)
    static GUIElement pressCrownsOk()
    {
        GUIElement crowns = SingletonMono<BothGUIManager>.Instance.getOtherGUIByName("GUIAfterBattleCrownsDialog");
        Assert.True(TestGame.runUntil(() => crowns.isVisible(), 3));
        crowns.transform.Find("Dialog/Content/OkButton").GetComponent<Button>().onClick.Invoke();
        return crowns;
    }

    //---------------------------------------------------------------------------------------------
    // Attack a bandit-campaign node

    [Fact]
    public void theBanditCampFallsToDraggedArchersAndAnEarthquakeWithThreeStarsKeptAndItsLootTaken()
    {
        using (TestGame game = new TestGame())
        {
            List<string> requests = recordRequests(game);
            boot(game);
            BanditNode node = me().getBanditCampaign().getBanditGraphSelection().getSelected();
            Assert.Equal(0, node.getStars());
            int gold = me().getResourceManager().getCurrentValue(EResource.GOLD);
            attackBanditCamp();
            BattleInfo info = battle().getBattleInfo();
            Assert.Equal(990, info.getReward(EResource.GOLD, BattleInfo.ETypeReward.total));   // storage 800, mine 180, hall 10

            // The archers (20 and their captain) land where the finger lifted, and the battle starts
            drag(0, ARCHERS_CELL);
            Assert.True(battle().isBattleStarted());
            Assert.Equal(21, me().getEntitties().getNumUnits());
            Assert.True(attackBar().Buttons[0].atkItem.hasSpawn());
            Assert.True(me().getEntitties().getUnits().TrueForAll(u => u.getCell().dist(ARCHERS_CELL) <= 3));

            // The earthquake on the town hall shakes 60 hit points off it and the gold storage next to it; the storage
            // gives 2 gold a hit point (800 gold, 400 hit points)
            Building hall = defenderBuilding(TID.TID_BUILDING_TOWN_HALL), storage = defenderBuilding(TID.TID_BUILDING_GOLD_STORAGE);
            drag(2, hall.getCell() + new Point(2, 2));
            for (int i = 0; i < 240 && hall.getHitPoints() == 1500; i++)
                TestGame.frames(1);
            Assert.Equal(1440, hall.getHitPoints());
            Assert.Equal(340, storage.getHitPoints());
            Assert.Equal(120, info.getReward(EResource.GOLD, BattleInfo.ETypeReward.cur));
            Assert.Equal(300, defenderBuilding(TID.TID_BUILDING_GOLD_MINE).getHitPoints());

            // The archers go for the storage, the cannon, the hall and the mine; the cannon shoots some of them
            runToEnd(180);
            Assert.Equal(BattleController.BattleState.BattleEnded_DidStart, battle().getBattleState());
            Assert.Equal(1f, info.getCurPercentageDestroyed());
            Assert.Equal(3, info.getCurStars());
            Assert.True(info.isVictory());
            Assert.Equal(990, info.getReward(EResource.GOLD, BattleInfo.ETypeReward.cur));
            Assert.True(me().getEntitties().getNumUnits() < 21);
            Assert.True(DataPersistent.Instance.getDefender().getEntitties().getBuildings().TrueForAll(
                b => b.buildingModel.TID == TID.TID_BUILDING_WALL ? b.getHitPoints() == 300 : b.getHitPoints() == 0));

            // The HUD counts it (its home button, a scout's, hides in an attack); the end dialog shows it a second later
            Assert.False(hud("HomeButton").GetComponent<Button>().enabled);
            Assert.Equal("100%", hud("StarCounter").GetComponent<StarsCounter>().pcDestroyedText.text);
            for (int i = 1; i <= 3; i++)
                Assert.True(hud("StarCounter/Stars/Star0" + i).activeSelf);
            pressCrownsOk();
            Assert.True(TestGame.runUntil(() => hud("EndDialog") != null, 3));
            Assert.Equal("100%", hud("EndDialog/Dialog/Percentage").GetComponent<TextMeshProUGUI>().text);
            Assert.Equal("990", hud("EndDialog/Dialog/Loot/Gold/Text").GetComponent<TextMeshProUGUI>().text);

            // The node keeps its stars and what is left to steal (sent to the server); the loot is the player's
            Assert.Equal(3, node.getStars());
            Assert.Equal(3, me().getBanditCampaign().getStars());
            Assert.Equal(gold + 990, me().getResourceManager().getCurrentValue(EResource.GOLD));
            Assert.True(TestGame.runUntil(() => sent(requests, "BanditCampaign") && sent(requests, "EndBattle")));
            game.server.Log = null;

            // Home from the end dialog (the earthquake's effect cleared with the map): the village loads, its clock goes on
            double now = SingletonMono<GlobalTimePlanner>.Instance.nowSec();
            hud("EndDialog/Dialog/Buttons/HomeButton").GetComponent<Button>().onClick.Invoke();
            Assert.True(TestGame.runUntil(() => SingletonMono<SceneManager>.Instance.isVillage() && me().getEntitties().getBuildings().Count == 18, 30));
            Assert.True(SingletonMono<GlobalTimePlanner>.Instance.nowSec() >= now);
        }
    }

    //---------------------------------------------------------------------------------------------
    // End a battle by hand

    [Fact]
    public void theEndBattleButtonAsksOnceThenEndsTheBattleWithWhatWasDestroyed()
    {
        using (TestGame game = new TestGame())
        {
            List<string> requests = recordRequests(game);
            boot(game);
            attackBanditCamp();
            Assert.Null(GameObject.Find("EndBattleButton"));   // shown once the battle has started
            drag(0, ARCHERS_CELL);
            BattleInfo info = battle().getBattleInfo();
            Assert.True(TestGame.runUntil(() => info.getCurPercentageDestroyed() > 0f, 30));   // the gold storage falls
            Assert.Equal(0.25f, info.getCurPercentageDestroyed());

            GameObject endButton = GameObject.Find("EndBattleButton");
            Assert.NotNull(endButton);
            endButton.GetComponent<Button>().onClick.Invoke();
            TestGame.frames(30);
            Assert.Equal("Are You Sure?", endButton.GetComponentInChildren<TextMeshProUGUI>().text);
            Assert.False(battle().isBattleEnded());

            endButton.GetComponent<Button>().onClick.Invoke();
            Assert.False(endButton.GetComponent<Button>().interactable);
            TestGame.frames(10);
            Assert.Equal(BattleController.BattleState.BattleEnded_DidStart, battle().getBattleState());
            Assert.Equal(0.25f, info.getCurPercentageDestroyed());
            Assert.Equal(0, info.getCurStars());
            Assert.Equal(800, info.getReward(EResource.GOLD, BattleInfo.ETypeReward.cur));
            pressCrownsOk();
            Assert.True(TestGame.runUntil(() => hud("EndDialog") != null, 3));
            Assert.Equal("25%", hud("EndDialog/Dialog/Percentage").GetComponent<TextMeshProUGUI>().text);

            // No star, but the gold taken is kept on the node
            BanditNode node = me().getBanditCampaign().getBanditGraphSelection().getSelected();
            Assert.Equal(0, node.getStars());
            Assert.True(TestGame.runUntil(() => sent(requests, "BanditCampaign") && sent(requests, "EndBattle")));
            game.server.Log = null;
        }
    }

    //---------------------------------------------------------------------------------------------
    // Replay a recorded battle; mark replays seen

    // Replay 1001 (replays/1001.json, listed in the village's game state) is the battle of the first test as another
    // player ("Chief", id 1000000) recorded it: archers at (36, 110), the earthquake at (74, 94), both at battle frame 0.
    // Not the player's own attack, it is listed with the defenses.
    [Fact]
    public void theBattleLogMarksItsReplaysSeenAndReplaysTheRecordedBattleToTheSameEndAtEachSpeed()
    {
        using (TestGame game = new TestGame())
        {
            List<string> requests = recordRequests(game);
            boot(game);
            ReplayLog log;
            Assert.True(me().getReplaySys().findReplay("1001", out log));
            Assert.Equal(ReplayLog.State.NotSeen, log.getState());
            Assert.False(log.isAttackReplay());

            // The battle log opens on the defense tab, which marks every replay not seen as seen (the server is told), and
            // shows its last battle; the view-replay button plays it
            GUIManager gui = SingletonMono<GUIManager>.Instance;
            Assert.True(TestGame.runUntil(() => gui.getGUIDialogContent(GUIManager.EDialogs.BattleLogDialog) != null));
            Assert.True(gui.openDialog(GUIManager.EDialogs.BattleLogDialog));
            TestGame.frames(2);
            GUIBattleLogDialog dialog = (GUIBattleLogDialog)gui.getGUIDialogContent(GUIManager.EDialogs.BattleLogDialog);
            Assert.Equal(ReplayLog.State.Seen, log.getState());
            Assert.True(TestGame.runUntil(() => sent(requests, "SetReplaysState")));

            Transform data = dialog.transform.Find("Common/RightContaint/Data");
            Assert.Equal("Chief", data.Find("PlayerName").GetComponent<TextMeshProUGUI>().text);
            Assert.Equal("100%", data.Find("DamageBg/DamagePercentage").GetComponent<TextMeshProUGUI>().text);
            Assert.Equal("990", data.Find("Resources/GoldAmount").GetComponent<TextMeshProUGUI>().text);
            Assert.True(data.Find("ButtonViewReplay").gameObject.activeSelf);
            dialog.clickViewReplay();
            Assert.True(TestGame.runUntil(() => SingletonMono<SceneManager>.Instance.isReplay() && battle() != null
                && battle().getBattleState() == BattleController.BattleState.PreBattle && GameObject.Find("SpeedButton") != null, 30));
            Media media = DataPersistent.Instance.getMedia();
            Assert.IsType<MediaReplay>(media);
            Assert.Equal(2, battle().getAttackItems().getNumItems());   // what the battle deployed

            // The speed button goes x1, x2, x4 and round again
            Button speed = GameObject.Find("SpeedButton").GetComponent<Button>();
            TextMeshProUGUI speedText = GameObject.Find("SpeedButton").transform.GetChild(0).GetComponent<TextMeshProUGUI>();
            Assert.Equal(1f, media.getForwardSpeed());
            speed.onClick.Invoke();
            Assert.Equal(2f, media.getForwardSpeed());
            Assert.Equal("Speed X2", speedText.text);
            speed.onClick.Invoke();
            Assert.Equal(4f, media.getForwardSpeed());
            speed.onClick.Invoke();
            Assert.Equal(1f, media.getForwardSpeed());
            Assert.Equal("Speed X1", speedText.text);

            // After the 5 s before the battle, the deploys come back at their frames: the archers and the earthquake
            Assert.True(TestGame.runUntil(() => battle().isBattleStarted() && me().getEntitties().getNumUnits() == 21, 10));
            Building hall = defenderBuilding(TID.TID_BUILDING_TOWN_HALL);
            Assert.True(TestGame.runUntil(() => hall.getHitPoints() < 1500, 10));
            Assert.Equal(1440, hall.getHitPoints());

            // At x4 the battle runs four frames of its own a frame
            speed.onClick.Invoke();
            speed.onClick.Invoke();
            Assert.Equal(4f, media.getForwardSpeed());
            int frame = battle().getBattleFrame();
            TestGame.frames(10);
            Assert.Equal(frame + 40, battle().getBattleFrame());

            // It ends as the battle did
            runToEnd(60);
            BattleInfo info = battle().getBattleInfo();
            Assert.Equal(log.getStars(), info.getCurStars());
            Assert.Equal(3, info.getCurStars());
            Assert.Equal(1f, info.getCurPercentageDestroyed());
            Assert.Equal(log.getGold(), info.getReward(EResource.GOLD, BattleInfo.ETypeReward.cur));
            Assert.Equal(990, log.getGold());
            Assert.True(TestGame.runUntil(() => GameObject.Find("ReplayObjects/AttackGUI/EndDialog") != null, 3));
            Assert.True(GameObject.Find("ReplayObjects/AttackGUI/EndDialog/Dialog/Buttons/ReplayButton").activeSelf);

            // A replay changes nothing: no battle result is sent; home goes back to the village
            Assert.Equal(0, me().getBanditCampaign().getStars());
            Assert.False(sent(requests, "EndBattle"));
            game.server.Log = null;
            GameObject.Find("ReplayObjects/AttackGUI/EndDialog/Dialog/Buttons/HomeButton").GetComponent<Button>().onClick.Invoke();
            Assert.True(TestGame.runUntil(() => SingletonMono<SceneManager>.Instance.isVillage() && me().getEntitties().getBuildings().Count == 18, 30));
        }
    }

    //---------------------------------------------------------------------------------------------
    // Attack another player

    // The multiplayer button of the PVE dialog looks for an opponent (GetAttackGameState): the server serves the nearest
    // player in crowns within the match-making range of the player's points (120 +- 40 for a town hall at level 2) - every
    // account starts with the crowns of its village, 120. The base served is that player's village (the new player's
    // village of the rival made here, or an earlier test's), with its resources to loot; it is attacked; the battle costs
    // an attack energy; the result goes to the server; the crowns won or lost and the loot (with the league's bonus for
    // stars) are the player's.
    [Fact]
    public void anOpponentFoundThroughTheServerIsAttackedAndTheCrownsAndLootAreAdded()
    {
        using (TestGame game = new TestGame())
        {
            List<string> requests = recordRequests(game);
            new Rival(game, "Opponent");
            boot(game);
            int crowns = me().getPlayerInfo().getCrowns(), gold = me().getResourceManager().getCurrentValue(EResource.GOLD);
            EvtaDor.Chests.QualityChest daily = me().getSingleChestController().getQualityChest(ChestSequenceQuality.dailyChest);
            int chestStars = daily.getValue();
            Assert.Equal(5, me().getEnergySystem().getCurrent());

            attackAnOpponent();
            Assert.True(sent(requests, "GetAttackGameState"));

            // The base attacked is the one served
            SimpleJSON.JSONNode served = me().getFindOpponent().getLastOpponentGameState();
            Player opponent = DataPersistent.Instance.getDefender();
            Assert.Equal(me().getFindOpponent().getLastOpponentID(), opponent.getPlayerInfo().getPlayerID());
            Assert.Equal(served["pi"]["pn"].Value, opponent.getPlayerInfo().getPlayerName());
            Assert.InRange(served["pi"]["cr"].AsInt, 80, 160);
            Assert.True(opponent.getPlayerInfo().getTID().isPVP());
            Assert.Equal(served["bm"]["b"].Count, opponent.getEntitties().getBuildings().Count);
            Assert.True(served["bm"]["b"].Count >= 16);
            Assert.NotNull(opponent.getEntitties().getBuildingByTID(TID.TID_BUILDING_TOWN_HALL));
            Assert.True(battle().getBattleInfo().getReward(EResource.GOLD, BattleInfo.ETypeReward.total) > 0);
            Assert.True(TestGame.runUntil(() => sent(requests, "StartScout")));

            // The first drag starts the battle, which costs an attack energy; it ends (all down, or by hand)
            drag(0, ARCHERS_CELL);
            Assert.True(TestGame.runUntil(() => sent(requests, "DeductEnergy") && me().getEnergySystem().getCurrent() < 5));
            for (int i = 0; i < 60 * 60 && !battle().isBattleEnded(); i++)
                TestGame.frames(1);
            if (!battle().isBattleEnded())
                SingletonMono<AttackGUIManager>.Instance.clickInEndBattleHUD();
            BattleInfo info = battle().getBattleInfo();
            int stars = info.getCurStars();

            // The stars fill the daily star chest; the crowns that the stakes give for them, the loot and the league's bonus
            Assert.Equal(System.Math.Min(chestStars + stars, EvtaDor.Chests.ChestsController.TRIGGER_VALUE), daily.getValue());
            Assert.Equal(stars > 0, info.getAtkCrownsDiff() > 0);
            Assert.Equal(crowns + info.getAtkCrownsDiff(), me().getPlayerInfo().getCrowns());
            LeaguesModel league = BaseModel<LeaguesModel>.getByTID(me().getPlayerInfo().getLeague(), me().getPlayerInfo().getLeagueLevel());
            int bonus = (int)(league.BattleBonusGold * (stars / 3f));
            Assert.Equal(bonus, info.getReward(EResource.GOLD, BattleInfo.ETypeReward.extra));
            Assert.Equal(gold + info.getReward(EResource.GOLD, BattleInfo.ETypeReward.cur) + bonus, me().getResourceManager().getCurrentValue(EResource.GOLD));
            Assert.True(TestGame.runUntil(() => sent(requests, "EndBattle")));
            pressCrownsOk();
            Assert.True(TestGame.runUntil(() => hud("EndDialog") != null, 3));
            Assert.Equal((info.getAtkCrownsDiff() > 0 ? "+" : "") + info.getAtkCrownsDiff(),
                hud("EndDialog/Dialog/Crowns/Text").GetComponent<TextMeshProUGUI>().text);
            game.server.Log = null;
        }
    }

    // An attack lost at the lowest crowns of the player's league level: its crowns, then the demotion to the level
    // below, then the end dialog; the player is in that level now, so the next attack lost shows no demotion again.
    [Fact]
    public void anAttackLostUnderTheLeagueLevelsCrownsShowsTheDemotionBeforeTheEndDialog()
    {
        using (TestGame game = new TestGame())
        {
            new Rival(game, "Opponent");   // one for each attack: the game skips the opponents it has seen
            new Rival(game, "Next");
            boot(game);
            me().getPlayerInfo().setCrowns(100);   // Wood League II starts at 100
            attackAnOpponent();
            drag(0, ARCHERS_CELL);
            Assert.True(TestGame.runUntil(() => battle().isBattleStarted()));
            SingletonMono<AttackGUIManager>.Instance.clickInEndBattleHUD();
            Assert.True(TestGame.runUntil(() => battle().isBattleEnded()));
            Assert.Equal(0, battle().getBattleInfo().getCurStars());
            Assert.True(me().getPlayerInfo().getCrowns() < 100);

            pressCrownsOk();
            GUIElement promotion = SingletonMono<BothGUIManager>.Instance.getOtherGUIByName("PromotionDialogOLD");
            Assert.True(TestGame.runUntil(() => promotion.isVisible(), 3));
            Assert.Null(hud("EndDialog"));
            Assert.Equal("Demoted", promotion.transform.Find("Dialog/Content/SimpleScreen/HeaderText").GetComponent<TextMeshProUGUI>().text);
            Assert.Equal("Wood League I", promotion.transform.Find("Dialog/Content/SimpleScreen/LeagueNameText").GetComponent<TextMeshProUGUI>().text);
            promotion.transform.Find("Dialog/Content/OkButton").GetComponent<Button>().onClick.Invoke();
            Assert.True(TestGame.runUntil(() => hud("EndDialog") != null, 3));
            Assert.Equal(TID.TID_LEAGUE_WOOD, me().getPlayerInfo().getLeague());
            Assert.Equal(1, me().getPlayerInfo().getLeagueLevel());

            int crowns = me().getPlayerInfo().getCrowns();
            hud("EndDialog/Dialog/Buttons/BattleAgainButton").GetComponent<Button>().onClick.Invoke();
            waitForTheOpponent();
            drag(0, ARCHERS_CELL);
            Assert.True(TestGame.runUntil(() => battle().isBattleStarted()));
            SingletonMono<AttackGUIManager>.Instance.clickInEndBattleHUD();
            Assert.True(TestGame.runUntil(() => battle().isBattleEnded()));
            Assert.True(me().getPlayerInfo().getCrowns() < crowns);
            pressCrownsOk();
            Assert.True(TestGame.runUntil(() => hud("EndDialog") != null, 3));
            Assert.False(promotion.isVisible());
        }
    }

    //---------------------------------------------------------------------------------------------
    // Attack energy

    // Five attacks' energy spent, the multiplayer button asks to recharge instead of looking for an opponent; the
    // recharge button costs ATTACK_ENERGY_GEM_COST (10) gems a missing unit: the energy is full at once, and the search
    // for an opponent is sent. (The server keeps the game's clock, which runs on frame time.)
    [Fact]
    public void withNoEnergyLeftTheMultiplayerButtonAsksToRechargeAndTheGemsPaidRefillItForTheAttack()
    {
        using (TestGame game = new TestGame())
        {
            System.Func<double> realClock = game.server.Clock;
            try
            {
                List<string> requests = recordRequests(game);
                boot(game);
                GlobalTimePlanner clock = SingletonMono<GlobalTimePlanner>.Instance;
                game.server.Clock = () => clock.nowSec();
                EnergySystem energy = me().getEnergySystem();
                for (int spent = 1; spent <= 5; spent++)
                {
                    energy.spentEnergy();
                    Assert.True(TestGame.runUntil(() => energy.bDataReceived));
                    Assert.Equal(5 - spent, energy.getCurrent());
                }

                GUIManager gui = SingletonMono<GUIManager>.Instance;
                Assert.True(TestGame.runUntil(() => gui.getGUIDialogContent(GUIManager.EDialogs.PreAttackDialog) != null));
                Assert.True(gui.openDialog(GUIManager.EDialogs.PreAttackDialog));
                TestGame.frames(2);
                gui.getGUIDialogContent(GUIManager.EDialogs.PreAttackDialog).transform.Find("CampaignScene").GetComponent<CampaignScene>().clickInMultiplayer();
                TestGame.frames(20);
                GUIElement recharge = SingletonMono<BothGUIManager>.Instance.getOtherGUIByName("RechargeEnergyDialog");
                Assert.True(recharge.gameObject.activeSelf);
                Assert.Equal("50", recharge.transform.Find("ImageBg/Button/Text").GetComponent<TextMeshProUGUI>().text);
                Assert.False(sent(requests, "GetAttackGameState"));

                int gems = me().getResourceManager().getCurrentValue(EResource.GEMS);
                recharge.transform.Find("ImageBg/Button").GetComponent<Button>().onClick.Invoke();
                Assert.Equal(5, energy.getCurrent());
                Assert.Equal(gems - 50, me().getResourceManager().getCurrentValue(EResource.GEMS));
                Assert.True(TestGame.runUntil(() => sent(requests, "RefillEnergy")));
                Assert.True(TestGame.runUntil(() => { lock (requests) return requests.Exists(r => r.StartsWith("POST /cmd/GetAttackGameState")); }));
                Assert.True(TestGame.runUntil(() => !recharge.gameObject.activeSelf));
            }
            finally
            {
                game.server.Clock = realClock;
                game.server.Log = null;
            }
        }
    }

    // An attack energy spent comes back once its time (the server's 1800 s a unit) has gone by, one unit after the other;
    // the server counts them back too (the next spend leaves one less than full).
    [Fact]
    public void theEnergySpentComesBackOneUnitEachRechargeTime()
    {
        using (TestGame game = new TestGame())
        {
            System.Func<double> realClock = game.server.Clock;
            try
            {
                boot(game);
                GlobalTimePlanner clock = SingletonMono<GlobalTimePlanner>.Instance;
                game.server.Clock = () => clock.nowSec();
                EnergySystem energy = me().getEnergySystem();
                energy.spentEnergy();
                Assert.True(TestGame.runUntil(() => energy.bDataReceived));
                energy.spentEnergy();
                Assert.True(TestGame.runUntil(() => energy.bDataReceived));
                Assert.Equal(3, energy.getCurrent());

                clock.startWithServerTimeSec(clock.nowSec() + 1790);
                TestGame.frames(60);
                Assert.Equal(3, energy.getCurrent());
                TestGame.frames(11 * 60);
                Assert.Equal(4, energy.getCurrent());
                clock.startWithServerTimeSec(clock.nowSec() + 1800);
                TestGame.frames(60);
                Assert.Equal(5, energy.getCurrent());
                Assert.True(energy.isFull());

                energy.spentEnergy();
                Assert.True(TestGame.runUntil(() => energy.bDataReceived));
                Assert.Equal(4, energy.getCurrent());
            }
            finally
            {
                game.server.Clock = realClock;
            }
        }
    }

    //---------------------------------------------------------------------------------------------
    // Scout a base

    // A player of the ranks is scouted from the top-players tab: his base (the main-player base, as every account's)
    // shows without the attack bar, the star counter or a clock that runs; the home button goes back
    [Fact]
    public void aPlayerOfTheRanksIsScoutedWithNoBattleAndTheHomeButtonGoesBack()
    {
        using (TestGame game = new TestGame())
        {
            Rival rival = new Rival(game, "Scouted");
            boot(game);
            GUIRankTabTopPlayers tab = clickTopPlayersRow(rival);
            tab.Scout();

            Assert.True(TestGame.runUntil(() => SingletonMono<SceneManager>.Instance.isScout() && battle() != null
                && battle().getBattleState() == BattleController.BattleState.PreBattle, 30));
            Player scouted = DataPersistent.Instance.getDefender();
            Assert.NotSame(me(), scouted);
            Assert.Equal(18, scouted.getEntitties().getBuildings().Count);
            TestGame.frames(120);
            Assert.False(battle().isBattleStarted());
            Assert.Equal(BattleController.BattleState.PreBattle, battle().getBattleState());
            Assert.Null(GameObject.Find("ViewAttackUnitsButtons"));
            Assert.Null(GameObject.Find("EndBattleButton"));
            Assert.Null(hud("StarCounter"));
            Assert.Equal(0, me().getEntitties().getNumUnits());

            // the player's own troops (his attack units: 10 guardians of level 2, 5 archers) and spells (the earthquake, its
            // mana cost), the last first, and his mana; the battle's pieces hide
            Transform list = attackObjects("ScoutUnitsButtons");
            Assert.True(list.gameObject.activeSelf);
            SpawnUnitButton[] troops = list.Find("SquadsScroll/Squads").GetComponentsInChildren<SpawnUnitButton>();
            Assert.Equal(new[] { "X5", "X10" }, System.Array.ConvertAll(troops, b => b.transform.Find("Text").GetComponent<TextMeshProUGUI>().text));
            Assert.Equal(new[] { "1", "2" }, System.Array.ConvertAll(troops, b => b.transform.Find("LevelText").GetComponent<TextMeshProUGUI>().text));
            SpawnSpellButton spell = Assert.Single(list.Find("Spells").GetComponentsInChildren<SpawnSpellButton>());
            Assert.Equal("2", spell.transform.Find("Text").GetComponent<TextMeshProUGUI>().text);
            Assert.Equal("1", spell.transform.Find("LevelText").GetComponent<TextMeshProUGUI>().text);
            Assert.False(attackObjects("AttackGUI/AttackHints").gameObject.activeSelf);
            Assert.True(attackObjects("AttackGUI/ManaCounter").gameObject.activeSelf);
            Assert.Equal(me().getResourceManager().getCurrentValue(EResource.MANA) + "/" + me().getResourceManager().getMaxValue(EResource.MANA), text("AttackGUI/ManaCounter/Text"));
            Assert.False(attackObjects("AttackItemBoxes").gameObject.activeSelf);

            Assert.True(hud("HomeButton").GetComponent<Button>().enabled);
            hud("HomeButton").GetComponent<Button>().onClick.Invoke();
            Assert.True(TestGame.runUntil(() => SingletonMono<SceneManager>.Instance.isVillage()
                && DataPersistent.Instance.getMainPlayer().getEntitties().getBuildings().Count == 18, 30));
        }
    }

    // The scout button of the menu that a row of the top players opens scouts that row's player
    [Fact]
    public void theScoutButtonOfARowOfTheRanksScoutsItsPlayer()
    {
        using (TestGame game = new TestGame())
        {
            Rival rival = new Rival(game, "ScoutedByButton");
            boot(game);
            GUIRankTabTopPlayers tab = clickTopPlayersRow(rival);
            SceneManager scenes = SingletonMono<SceneManager>.Instance;
            Assert.True(TestGame.runUntil(() => !scenes.getTransition().isTransitionOn()));
            tab.clickInScoutButton();
            Assert.True(TestGame.runUntil(() => scenes.isScout() && ((BattleMapScene)scenes.getCurScene()).playerID == rival.uid, 30));
        }
    }

    // Opens the ranks on the top-players tab and clicks the rival's row, which opens its menu
    static GUIRankTabTopPlayers clickTopPlayersRow(Rival rival)
    {
        GUIManager gui = SingletonMono<GUIManager>.Instance;
        Assert.True(TestGame.runUntil(() => gui.getGUIDialogContent(GUIManager.EDialogs.RankDialog) != null));
        Assert.True(gui.openDialog(GUIManager.EDialogs.RankDialog));
        Transform tab = gui.getGUIDialogContent(GUIManager.EDialogs.RankDialog).transform.Find("Content/TabTopPlayers");
        GUIRankPlayerInfo entry = null;
        Assert.True(TestGame.runUntil(() =>
        {
            foreach (GUIRankPlayerInfo info in tab.Find("Bot/Scroll/Content").GetComponentsInChildren<GUIRankPlayerInfo>())
                if (info._playerName.text == rival.name) entry = info;
            return entry != null;
        }));
        entry.GetComponent<Button>().onClick.Invoke();
        return tab.GetComponent<GUIRankTabTopPlayers>();
    }

    // The attack HUD's pieces made by the start program: the camp's hint (it fades once the battle starts), the battle's mana
    // counter, and the boxes that a tap on an attack bar item shows to switch it for another.
    [Fact]
    public void theCampsHintFadesAsTheBattleStartsTheManaCounterShowsTheBattlesManaAndTheArchersAreSwitchedForGuardians()
    {
        using (TestGame game = new TestGame())
        {
            List<string> requests = recordRequests(game);
            boot(game);
            attackBanditCamp();

            // the camp's hint (npcs.csv), and the mana that the battle has: the player's (the earthquake is equipped)
            Assert.True(attackObjects("AttackGUI/AttackHints").gameObject.activeInHierarchy);
            Assert.Equal("Hint", text("AttackGUI/AttackHints/HintText/HintHeader"));
            Assert.Equal("Destroy the cannon first.", text("AttackGUI/AttackHints/HintText"));
            ResourceManager resources = me().getResourceManager();
            Assert.True(attackObjects("AttackGUI/ManaCounter").gameObject.activeInHierarchy);
            Assert.True(resources.getCurrentValue(EResource.MANA) > 0);
            Assert.Equal(resources.getCurrentValue(EResource.MANA) + "/" + resources.getMaxValue(EResource.MANA), text("AttackGUI/ManaCounter/Text"));
            Assert.False(attackObjects("AttackGUI/SpawnHints").gameObject.activeSelf);   // from level 3 on, no spawn hint
            Assert.False(attackObjects("ScoutUnitsButtons").gameObject.activeSelf);

            // a tap on the archers (their switch icon shows) opens the boxes: the guardians (level 2, 20 of them fill the camp)
            AttackItemButton archers = attackBar().Buttons[0];
            Assert.Equal(TID.TID_ARCHER, archers.atkItem.getTID());
            Assert.True(archers.SwitchIcon.activeSelf);
            Transform boxes = attackObjects("AttackItemBoxes");
            Assert.False(boxes.gameObject.activeSelf);
            archers.OnPointerClick(new PointerEventData(null));
            Assert.True(boxes.gameObject.activeSelf);
            List<Transform> shown = new List<Transform>();
            foreach (Transform box in boxes.Find("ContentList"))
                if (box.gameObject.activeSelf) shown.Add(box);
            Assert.Single(shown);
            Assert.Equal("x20", shown[0].Find("Text").GetComponent<TextMeshProUGUI>().text);
            Assert.Equal("2", shown[0].Find("Bg/LevelText").GetComponent<TextMeshProUGUI>().text);

            // the guardians' box: the item is theirs, the boxes close, the army camp keeps them (sent to the server)
            shown[0].Find("WhiteImage").GetComponent<Button>().onClick.Invoke();
            Assert.Equal(TID.TID_FOOTMAN, archers.atkItem.getTID());
            Assert.Equal(2, archers.atkItem.getLevel());
            Assert.Equal("x20", archers.AmountText.text);
            Assert.False(boxes.gameObject.activeSelf);
            Assert.True(TestGame.runUntil(() => sent(requests, "ChangeDefenseArmyTid")));
            game.server.Log = null;

            // the guardians dragged onto the map start the battle; the hint fades out from ATTACK_HINT_DELAYED_TIME (2.5 s) on
            drag(0, ARCHERS_CELL);
            Assert.True(battle().isBattleStarted());
            Assert.True(me().getEntitties().getUnits().TrueForAll(u => u.unitModel.TID == TID.TID_FOOTMAN));
            CanvasGroup hint = attackObjects("AttackGUI/AttackHints").GetComponent<CanvasGroup>();
            TestGame.frames(120);
            Assert.Equal(1f, hint.alpha);
            TestGame.frames(180);
            Assert.Equal(0f, hint.alpha);
        }
    }

    //---------------------------------------------------------------------------------------------
    // Heroes and spells on units

    // The hero's button lands the hero (a plain unit in this version, after the captain that leads every squad, a paladin
    // too) where the finger lifts. Its ability button comes next to its button: a tap while the hero attacks rallies the units near its
    // target (PaladinRally: speed +20%, damage +30%). The paladins fight as units: the cannon hurts them, the camp falls.
    [Fact]
    public void theHeroLandsFromTheBarItsAbilityButtonRalliesThePaladinsAndTheyTakeTheCamp()
    {
        using (TestGame game = new TestGame())
        {
            boot(game);
            attackBanditCamp();
            drag(1, ARCHERS_CELL);
            UnitItem item = (UnitItem)attackBar().Buttons[1].atkItem;
            List<Unit> paladins = me().getEntitties().getUnits();
            Assert.Equal(2, paladins.Count);
            Assert.True(paladins.TrueForAll(u => u.unitModel.TID == TID.TID_PALADIN && u.getHitPoints() == 500));
            Unit hero = item.Hero;
            Assert.Contains(hero, paladins);
            Assert.False(hero.getPathPlanner().captain);

            Transform abilityButton = null;
            Assert.True(TestGame.runUntil(() => (abilityButton = attackBar().Buttons[1].transform.parent.Find("AbilityButton1")) != null, 3));
            Assert.True(TestGame.runUntil(() => hero.isAttacking(), 20));
            abilityButton.GetComponent<AttackItemAbilityButton>().button.onClick.Invoke();
            Assert.True(item.abilityAplied);
            Assert.True(TestGame.runUntil(() => paladins.TrueForAll(u => u.getWeaponSys().getCurrentWeapon().getDamage() == 39), 5));
            Assert.True(paladins.TrueForAll(u => Mathf.Approximately(u.affectPropsApplier.ap.speed, 0.66f)));

            runToEnd(180);
            Assert.Equal(1f, battle().getBattleInfo().getCurPercentageDestroyed());
            Assert.Equal(3, battle().getBattleInfo().getCurStars());
            Assert.Equal(2, me().getEntitties().getNumUnits());
            Assert.True(paladins.Exists(u => u.getHitPoints() < 500));
        }
    }

    // Heal (researched, and put in the earthquake's slot) dragged onto an archer that a cannon ball has hurt: it touches
    // the attacker's units in its circle once a second for its 5 seconds, 20 hit points each time, up to their full 25.
    // The blows in between are healed; after the fifth touch a blow stays.
    [Fact]
    public void aHealDraggedOntoAHurtArcherHealsItOnceASecondWhileItLasts()
    {
        using (TestGame game = new TestGame())
        {
            boot(game);
            me().getResearchInfo().setLevel(TID.TID_SPELL_HEAL, 1);
            me().getSpellEquipped().equipSpell(TID.TID_SPELL_HEAL, 0, false);
            attackBanditCamp();
            Assert.Equal(TID.TID_SPELL_HEAL, attackBar().Buttons[2].atkItem.getTID());

            drag(0, ARCHERS_CELL);
            Unit hurt = null;
            Assert.True(TestGame.runUntil(() => (hurt = me().getEntitties().getUnits().Find(u => u.getHitPoints() < 25)) != null, 20));
            Assert.Equal(16, hurt.getHitPoints());
            drag(2, hurt.getCell());
            Assert.True(TestGame.runUntil(() => hurt.getHitPoints() == 25, 1));

            // Frames (a second is 60) at which its hit points rise, over the next 7 seconds
            List<int> healed = new List<int>();
            int hp = hurt.getHitPoints();
            for (int frame = 1; frame <= 7 * 60 && hurt.getHitPoints() > 0; frame++)
            {
                TestGame.frames(1);
                if (hurt.getHitPoints() > hp)
                    healed.Add(frame);
                hp = hurt.getHitPoints();
            }
            Assert.True(healed.Count >= 2);
            for (int i = 1; i < healed.Count; i++)
                Assert.InRange(healed[i] - healed[i - 1], 58, 5 * 60);
            Assert.True(healed[healed.Count - 1] < 5 * 60);
            Assert.True(hp < 25);
        }
    }

    //---------------------------------------------------------------------------------------------
    // The rules

    // A star for half the buildings (walls aside) destroyed, another for all, and one for the town hall
    [Fact]
    public void starsComeAtHalfAndAllDestroyedAndForTheTownHall()
    {
        BattleInfo info = new BattleInfo(3, 30, 180);
        StarsController stars = new StarsController(info);
        Assert.Equal(0, stars.checkStars(25f));
        Assert.Equal(0, stars.checkStars(49.4f));
        Assert.Equal(1, stars.checkStars(50f));
        Assert.Equal(1, info.getCurStars());
        stars.addStar(1);   // the town hall
        Assert.Equal(0, stars.checkStars(75f));
        Assert.Equal(2, info.getCurStars());
        Assert.Equal(1, stars.checkStars(100f));
        Assert.Equal(3, info.getCurStars());
    }

    // Archers dropped north of the camp's wall go round it to get the buildings in range: the camp falls, the walls stand
    [Fact]
    public void archersWalkAroundTheWallToTheCamp()
    {
        using (TestGame game = new TestGame())
        {
            boot(game);
            attackBanditCamp();
            Point north = new Point(70, 146);
            drag(0, north);
            Assert.Equal(21, me().getEntitties().getNumUnits());
            runToEnd(180);
            Assert.Equal(1f, battle().getBattleInfo().getCurPercentageDestroyed());
            List<Building> walls = DataPersistent.Instance.getDefender().getEntitties().getBuildings().FindAll(
                b => b.buildingModel.TID == TID.TID_BUILDING_WALL);
            Assert.Equal(3, walls.Count);
            Assert.True(walls.TrueForAll(w => w.getHitPoints() == 300));
        }
    }
}
