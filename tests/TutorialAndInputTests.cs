using System;
using System.Net.Http;
using System.Text;
using Prot2D.Game;
using Prot2D.Loading;
using SimpleJSON;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The new player's tutorial, the user helpers, touch input on the village and the under-attack wait at log-in, each run
// from the booted game through what a player presses.
public class TutorialAndInputTests
{
    //--- the tutorial

    // A new account plays every step of the tutorial on the new player's village (level/gamestates/starting_tutorial.json:
    // a town hall at level 1, no gold mine, one army camp): the introduction; the attack on the campaign's first bandit
    // camp from the village's attack button, with its units dragged onto the map, then home; the gold mine, the archer
    // tower and the second army camp through the shop; the town hall at level 2 from its upgrade button, finished with
    // gems; its name (FinishTutorial to the server) and the closing words. The end is kept: the next start plays no
    // tutorial and loads the main-player base.
    [Fact]
    public void aNewPlayerPlaysEveryStepOfTheTutorialOnItsOwnVillageAndItEndsForGood()
    {
        using (TestGame game = new TestGame())
        {
            Assert.True(game.boot());
            TutorialManager tutorial = SingletonMono<TutorialManager>.Instance;
            Assert.True(SingletonMono<GameInfo>.Instance.playingTutorial);
            Assert.Equal(1, SingletonMono<BattleMap>.Instance.getBuildingByTID(TID.TID_BUILDING_TOWN_HALL).buildingModel.Level);
            Button background = tutorial.transform.Find("Tutorial/GUI/BackgroundClick").GetComponent<Button>();

            // the introduction: three screens
            for (int i = 0; i < 3; i++)
            {
                Assert.True(TestGame.runUntil(() => background.gameObject.activeInHierarchy));
                Assert.Equal(TutorialManager.TutorialSteps.startingTutorial_phase, tutorial.getCurrentState());
                press(background);
            }

            // the attack: the attack button opens the campaign, its first camp is attacked, a unit dragged in, then home
            Assert.True(TestGame.runUntil(() => tutorial.getCurrentState() == TutorialManager.TutorialSteps.attack_phase && background.gameObject.activeInHierarchy));
            Assert.Null(GameObject.Find("CrownsCounter")); // the step hides the village HUD's crowns counter too
            press(background);
            press(GameObject.Find("AttackButton").GetComponent<Button>());
            Transform campaign = SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.PreAttackDialog).transform.Find("CampaignScene");
            Assert.True(campaign.gameObject.activeInHierarchy);
            campaign.Find("BanditCampaign/BanditNodeGUIPrefabSelectedPrefab/AttackButton").GetComponent<UIButton>().onClick.Invoke();
            Daldevo.CompactVersion.ViewAttackButtons bar = null;
            Assert.True(TestGame.runUntil(() => SingletonMono<SceneManager>.Instance.isAttack()
                && (bar = GameObject.Find("ViewAttackUnitsButtons")?.GetComponent<Daldevo.CompactVersion.ViewAttackButtons>()) != null && bar.Buttons != null, 30));
            Daldevo.CompactVersion.AttackItemButton archers = bar.Buttons[0];
            UnityEngine.EventSystems.PointerEventData finger = new UnityEngine.EventSystems.PointerEventData(null) { pointerId = 0, position = new Vector2(100f, 20f) };
            archers.OnBeginDrag(finger);
            finger.position = Camera.main.WorldToScreenPoint(new Point(36, 110).gridSpaceToWorldSpace(Constants.BATTLE_MAP_GRID_SPACE));
            archers.OnDrag(finger);
            TestGame.frames(1);
            archers.OnEndDrag(finger);
            TestGame.frames(60);
            SingletonMono<AttackGUIManager>.Instance.clickInEndBattleHUD();
            TestGame.frames(120);
            SingletonMono<AttackGUIManager>.Instance.goHome();

            // the gold mine, the archer tower and the second army camp, each through the shop and built in its time
            build(tutorial, TutorialManager.TutorialSteps.buildGoldMine_phase, "ResourceCategory", TID.TID_BUILDING_GOLD_MINE);
            build(tutorial, TutorialManager.TutorialSteps.buildArcherTower_phase, "DefenseCategory", TID.TID_BUILDING_SHORT_RANGE_TOWER);
            build(tutorial, TutorialManager.TutorialSteps.buildArmyCamp_phase, "ArmyCategory", TID.TID_BUILDING_ARMY_CAMP);

            // the town hall: its instruction and arrow; selected, its upgrade button, the dialog's upgrade, finished now with gems
            Assert.True(TestGame.runUntil(() => tutorial.getCurrentState() == TutorialManager.TutorialSteps.upgradeTownHall_phase));
            TestGame.frames(10);
            Building hall = SingletonMono<BattleMap>.Instance.getBuildingByTID(TID.TID_BUILDING_TOWN_HALL);
            Assert.Equal("Tap the Town Hall and upgrade it.", tutorial.transform.Find("Tutorial/GUI/TextBox/Text").GetComponent<TextMeshProUGUI>().text);
            Assert.True(tutorial.transform.Find("Tutorial/World/Arrow").GetComponent<TutorialGUIArrowScreen>().isVisible());
            Input.enqueueTap(Camera.main.WorldToScreenPoint(hall.getBlockingCenter()));
            TestGame.frames(6);
            press(buildingButton(GUIBuildingButtonsManager.TYPE_BUTTON.UPGRADE));
            press(SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.UpgradeDataDialog).transform.Find("Footer/Button").GetComponent<Button>());
            Assert.True(hall.getController().isUpgrading());
            TestGame.frames(10);
            press(buildingButton(GUIBuildingButtonsManager.TYPE_BUTTON.FINISH_NOW));
            GUIConfirmationDialog gems = BothGUIManager.Instance.getConfirmationDialog();
            Assert.True(TestGame.runUntil(() => gems.isVisible() && !gems.isHiding(), 3));
            Transform one = gems.transform.Find("Dialog/Content/OneButton");
            press((one.gameObject.activeSelf ? one.Find("Button") : gems.transform.Find("Dialog/Content/TwoButtons/ButtonAccept")).GetComponent<Button>());
            Assert.True(TestGame.runUntil(() => hall.buildingModel.Level == 2));
            Assert.True(TestGame.runUntil(() => background.gameObject.activeInHierarchy));
            press(background);

            // the name, then the closing words
            Assert.True(TestGame.runUntil(() => tutorial.getCurrentState() == TutorialManager.TutorialSteps.enterName_phase));
            TestGame.frames(10);
            press(background);
            TutorialSetNameDialog nameDialog = tutorial.getSetNameDialog();
            Assert.True(TestGame.runUntil(() => nameDialog.gameObject.activeSelf));
            nameDialog._text.text = "Ragnhild";
            press(nameDialog.transform.Find("DoneButton").GetComponent<Button>());
            Assert.True(TestGame.runUntil(() => tutorial.getCurrentState() == TutorialManager.TutorialSteps.tutorialEnd_phase));
            Assert.Equal("Ragnhild", Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerName());
            TestGame.frames(10);
            press(background);
            Assert.True(TestGame.runUntil(() => tutorial.isFinished()));
            Assert.False(SingletonMono<GameInfo>.Instance.playingTutorial);
            Assert.True(TestGame.runUntil(() => Singleton<SaveSys>.Instance.getString(CheckPlayTutorialTask.TUTORIAL_FINISHED_KEY, "0", SaveSys.Mode.Local) == "1"));

            // the server took the name; the next start plays no tutorial, on the main-player base
            string uid = Client.GameClient.getID();
            JSONArray board = JSONNode.Parse(new HttpClient().GetStringAsync(game.server.Url + "/leaderboard/players?n=1000").Result)["players"].AsArray;
            string named = null;
            foreach (JSONNode row in board) if (row["pid"].Value == uid) named = row["pn"].Value;
            Assert.Equal("Ragnhild", named);
            SingletonMono<GameApplication>.Instance.doReload();
            Assert.True(TestGame.runStartFlow());
            TestGame.frames(10);
            Assert.Null(SingletonMono<TutorialManager>.InstanceNoNCreating);
            Assert.False(SingletonMono<GameInfo>.Instance.playingTutorial);
            Assert.Equal(2, SingletonMono<BattleMap>.Instance.getBuildingByTID(TID.TID_BUILDING_TOWN_HALL).buildingModel.Level);
        }
    }

    // A build step: the shop button, the building's category, its element, its place accepted, then its build time
    static void build(TutorialManager tutorial, TutorialManager.TutorialSteps step, string category, TID tid)
    {
        Assert.True(TestGame.runUntil(() => tutorial.getCurrentState() == step));
        TestGame.frames(10);
        press(GameObject.Find("ShopButton").GetComponent<Button>());
        GUIShop shop = SingletonMono<GUIManager>.Instance.getGUIDialogContent<GUIShop>(GUIManager.EDialogs.Shop);
        press(shop.transform.Search(category).GetComponent<Button>());
        GUIShopDialog page = SingletonMono<GUIManager>.Instance.getGUIDialogContent<GUIShopDialog>(GUIManager.EDialogs.ShopDialog);
        GUIShopElement element = Array.Find(page.GetComponentsInChildren<GUIShopElement>(), e => e.getData().getTID() == tid);
        press(element.GetComponent<UIButton>());
        TestGame.frames(60);
        BattleMapGameEntity building = Singleton<BuildingManager>.Instance.getCurrentBuilding();
        Assert.Equal(tid, building.getCommonModel().getTID());
        press(SingletonMono<GUIManager>.Instance._sharedConstruction.transform.Find("ConstructionAcceptSprite").GetComponent<Button>());
        Assert.True(building.getController().isCreating());
        for (int i = 0; i < 180 && tutorial.getCurrentState() == step; i++) TestGame.frames(60);
        Assert.False(building.getController().isCreating());
        Assert.NotEqual(step, tutorial.getCurrentState());
    }

    static Button buildingButton(GUIBuildingButtonsManager.TYPE_BUTTON type)
    {
        GUIBuildingButton button = null;
        Assert.True(TestGame.runUntil(() => (button = Array.Find(SingletonMono<GUIManager>.Instance.getGUIBuildingButtons().GetComponentsInChildren<GUIBuildingButton>(),
            b => b.getTypeButton() == type)) != null, 3), type + " is not shown");
        return button.GetComponent<Button>();
    }

    static void press(Button button)
    {
        Assert.True(button.gameObject.activeInHierarchy && button.interactable, button.name + " cannot be pressed");
        button.onClick.Invoke();
        TestGame.frames(3);
    }

    //--- camera and touch

    // A finger dragged over the village moves the camera the other way, by as much of the map as the finger went over;
    // two fingers spreading apart zoom in.
    [Fact]
    public void aDragPansTheCameraAndASpreadOfTwoFingersZoomsIn()
    {
        using (TestGame game = new TestGame())
        {
            Assert.True(game.bootPastTheTutorial());
            Camera camera = Camera.main;
            Vector3 start = camera.transform.position;
            float size = camera.orthographicSize;
            Vector2 middle = new Vector2(Screen.width / 2, Screen.height / 2);

            Input.enqueueDrag(middle, middle + new Vector2(180f, 0f), 20);
            TestGame.frames(40);
            float worldDragged = 180f * size * 2f / Screen.height;
            Assert.InRange(start.x - camera.transform.position.x, worldDragged * 0.75f, worldDragged);
            Assert.Equal(start.y, camera.transform.position.y, 3);
            Assert.Equal(TouchController.TouchState.NONE, SingletonMono<TouchController>.Instance.getState());

            Input.enqueueTouches(new Touch(0, middle - new Vector2(60f, 0f), TouchPhase.Began), new Touch(1, middle + new Vector2(60f, 0f), TouchPhase.Began));
            for (int i = 1; i <= 10; i++)
                Input.enqueueTouches(new Touch(0, middle - new Vector2(60f + 6f * i, 0f), TouchPhase.Moved), new Touch(1, middle + new Vector2(60f + 6f * i, 0f), TouchPhase.Moved));
            TestGame.frames(12);
            Assert.InRange(camera.orthographicSize, size * 0.55f, size * 0.9f);
        }
    }

    // A tap or a mouse click on a building selects it (the GUI takes it as the current building, for its buttons); one on
    // open ground lets it go.
    [Fact]
    public void aTapOrAClickOnABuildingSelectsItAndOneOnTheGroundUnselectsIt()
    {
        using (TestGame game = new TestGame())
        {
            Assert.True(game.bootPastTheTutorial());
            Building cannon = SingletonMono<BattleMap>.Instance.getBuildingByTID(TID.TID_BUILDING_CANNON);
            TouchOnBattleMapEntity touch = SingletonMono<TouchController>.Instance.getTouchOnBattleMapEntity();

            Input.enqueueTap(screenPoint(cannon.getBlockingCenter()));
            TestGame.frames(4);
            Assert.Same(cannon, touch.getBuildingSelect());
            Assert.True(cannon.getController().isSelected());
            Assert.Same(cannon, SingletonMono<GUIManager>.Instance.getCurrentEntity());

            Input.enqueueTap(screenPoint(new Vector2(12f, 30f)));
            TestGame.frames(4);
            Assert.Null(touch.getBuildingSelect());
            Assert.False(cannon.getController().isSelected());

            // With a mouse, a click does the same
            Input.enqueueClick(screenPoint(cannon.getBlockingCenter()));
            TestGame.frames(4);
            Assert.Same(cannon, touch.getBuildingSelect());
            Input.enqueueClick(screenPoint(new Vector2(12f, 30f)));
            TestGame.frames(4);
            Assert.Null(touch.getBuildingSelect());
        }
    }

    static Vector2 screenPoint(Vector2 world)
    {
        Vector3 p = Camera.main.WorldToScreenPoint(world);
        Assert.InRange(p.x, 0f, Screen.width);
        Assert.InRange(p.y, 0f, Screen.height);
        return new Vector2(p.x, p.y);
    }

    //--- under attack at log-in

    // Another player finds this village as an opponent: the server keeps it under attack for the battle's time. The next
    // start, cold (no tables yet, as in a new process), waits it out with the dialog counting down, then starts again and
    // gets to the village.
    [Fact]
    public void aVillageUnderAttackWaitsTheAttackOutThenReloads()
    {
        using (TestGame game = new TestGame())
        {
            Func<double> realClock = game.server.Clock;
            try
            {
                double now = Math.Floor(realClock());
                game.server.Clock = () => now;
                Assert.True(game.bootPastTheTutorial());
                string uid = Client.GameClient.getID();

                // the raider asks for opponents (skipping those already seen) until this village comes up
                Raider raider = new Raider(game.server.Url);
                JSONArray seen = new JSONArray();
                JSONNode opponent;
                do
                {
                    JSONClass ask = JSONNode.Parse("{\"dpmin\":0,\"dpmax\":1000000,\"ci\":\"\",\"o\":\"0\"}").AsObject;
                    ask["oppIds"] = seen;
                    opponent = raider.command("GetAttackGameState", ask.ToString());
                    seen.Add(opponent["pi"]["pid"].Value);
                } while (opponent["pi"]["pid"].Value != uid);

                now += game.server.AttackSec - 5;
                TestGame.unloadTables();
                SingletonMono<GameApplication>.Instance.doReload();
                // the first wait (the one that starts cold) shows the dialog
                Task wait = null;
                Assert.True(TestGame.runUntil(() => GameObject.Find("StartGameFlow") != null
                    && (wait = GameObject.Find("StartGameFlow").GetComponent<StartGameFlow>().GetTaskById(TaskID.UnderAttackTask)) != null && wait.isDoing()));
                StartGameFlow flow = GameObject.Find("StartGameFlow").GetComponent<StartGameFlow>();
                GUIUnderAttackDialog dialog = UnityEngine.Object.FindObjectOfType<GUIUnderAttackDialog>();
                Assert.True(dialog.gameObject.activeSelf);
                Assert.Equal(now + 5, flow.underAttackCt);
                TMP_Text remaining = dialog.transform.Find("Contents/RemainingText").GetComponent<TMP_Text>();
                TestGame.frames(2);
                string first = remaining.text;
                TestGame.frames(120);
                Assert.NotEqual(first, remaining.text);
                Assert.Equal(Task.State.Doing, flow.GetTaskById(TaskID.UnderAttackTask).state);

                now += 10;
                Assert.True(TestGame.runUntil(() => GameObject.Find("StartGameFlow") == null, 60));
                Assert.True(SingletonMono<SceneManager>.Instance.getCurScene().isVillage());
                Assert.Equal(18, Singleton<DataPersistent>.Instance.getMainPlayer().getEntitties().getBuildings().Count);
            }
            finally
            {
                game.server.Clock = realClock;
            }
        }
    }

    // Another account, speaking to the server as its client does.
    sealed class Raider
    {
        readonly HttpClient http = new HttpClient();
        readonly string url;

        public Raider(string url)
        {
            this.url = url;
            JSONNode credentials = post("/signup", "{\"name\":\"Raider\"}");
            http.DefaultRequestHeaders.Add("X-Player-Id", credentials["uid"].Value);
            http.DefaultRequestHeaders.Add("X-Token", credentials["token"].Value);
        }

        public JSONNode command(string cmd, params string[] args)
        {
            JSONArray a = new JSONArray();
            foreach (string arg in args) a.Add(arg);
            JSONClass body = new JSONClass();
            body["a"] = a;
            return post("/cmd/" + cmd, body.ToString());
        }

        JSONNode post(string route, string body)
        {
            HttpResponseMessage answer = http.PostAsync(url + route, new StringContent(body, Encoding.UTF8, "application/json")).Result;
            string text = answer.Content.ReadAsStringAsync().Result;
            Assert.True(answer.IsSuccessStatusCode, route + ": " + text);
            return JSONNode.Parse(text);
        }
    }
}
