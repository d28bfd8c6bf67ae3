/*
 * Drives a booted village through the nested Village helper, which presses buttons, enqueues taps
 * and drags, advances frames and keeps every line the test server logs, so that each test can
 * check both the game's state and the commands the server answered with 200. Each test creates its
 * own Village inside a using block, so every test starts from a fresh boot and ends by disposing
 * that game. Building buttons appear only for the selected entity, so a helper selects before it
 * looks for a button, and each confirmation is accepted only after the press that opens it. Costs
 * are checked as exact resource counts worked from the starting gold and gems.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The village's building work from the booted village (main_player.json: 2000 gold, 500 gems, two builders in the town
// hall), pressed where a player presses: the shop, the building buttons, the dialogs and their confirmations.
public class VillageBuildTests
{
    //---------------------------------------------------------------------------------------------
    // A new building from the shop

    [Fact]
    public void aBuildingBoughtInTheShopIsPlacedBuiltByABuilderAndGetsItsIdFromTheServer()
    {
        using (Village v = new Village())
        {
            BattleMapGameEntity storage = v.placeFromShop("Resource", TID.TID_BUILDING_GOLD_STORAGE);
            // Before the accept press, the building from the shop is only pre-created and can
            // still be moved.
            Assert.True(storage.getController().isPreCreating());
            Assert.True(storage.getController().canBuild());

            // press asserts the accept button is active, enabled and interactable before invoking
            // it.
            v.press(v.constructionButton("ConstructionAcceptSprite"));

            Assert.True(storage.getController().isCreating());
            // The storage's price is taken at the accept press: 2000 - 1700 = 300 gold.
            Assert.Equal(1700, v.current(EResource.GOLD));
            Assert.Equal(1, v.current(EResource.BUILDER));
            Assert.True(v.waitFor("BuyBuilding"));
            // The entity's ID is above zero only once the server has answered, so this waits for
            // it.
            Assert.True(TestGame.runUntil(() => storage.getID() > 0));
            Assert.Same(storage, EntityManager.Instance.getEntityFromID(storage.getID()));
            Assert.Equal(2, BuildingManager.Instance.getAmountBuilt(TID.TID_BUILDING_GOLD_STORAGE));
        }
    }

    // The rule of the placing: a new building on another one cannot be accepted
    [Fact]
    public void aNewBuildingDraggedOntoAnotherCannotBeAcceptedUntilItStandsOnFreeGround()
    {
        using (Village v = new Village())
        {
            BattleMapGameEntity storage = v.placeFromShop("Resource", TID.TID_BUILDING_GOLD_STORAGE);
            Building hall = v.building(TID.TID_BUILDING_TOWN_HALL);
            // The cell the shop chose, on which canBuild was just true.
            Point free = storage.cell;
            Button accept = v.constructionButton("ConstructionAcceptSprite");

            // drag moves in grid cells of 4 small cells, so the small-cell difference is divided
            // by 4; a difference of (-20, 8) becomes a drag of (-5, 2).
            v.drag(storage, (hall.cell.x - free.x) / 4, (hall.cell.y - free.y) / 4);
            Assert.Equal(hall.cell, storage.cell);
            Assert.False(storage.getController().canBuild());
            // The accept button follows canBuild, so it cannot be pressed while the storage
            // overlaps the town hall.
            Assert.False(accept.interactable);

            // The reverse drag brings it back; gold still at 2000 shows placing alone takes
            // nothing.
            v.drag(storage, (free.x - hall.cell.x) / 4, (free.y - hall.cell.y) / 4);
            Assert.Equal(free, storage.cell);
            Assert.True(storage.getController().canBuild());
            Assert.True(accept.interactable);
            Assert.Equal(2000, v.current(EResource.GOLD));
        }
    }

    //---------------------------------------------------------------------------------------------
    // Upgrade, finish now, cancel

    [Fact]
    public void anUpgradeTakesTheCostAndABuilderAndFinishingItNowForGemsLevelsTheBuildingUp()
    {
        using (Village v = new Village())
        {
            Building cannon = v.building(TID.TID_BUILDING_CANNON);
            // upgrade presses the cannon's upgrade button, then the button in the upgrade dialog.
            v.upgrade(cannon);

            Assert.True(cannon.getController().isUpgrading());
            // The cannon's upgrade takes 1000 of the 2000 gold.
            Assert.Equal(1000, v.current(EResource.GOLD));
            Assert.Equal(1, v.current(EResource.BUILDER));
            Assert.True(v.waitFor("UpgradeBuilding"));

            // The gem price is read before the press, while the upgrade is still running.
            int gems = cannon.getController().getCostToFinishNow();
            int xp = v.current(EResource.EXPERIENCE);
            Assert.True(gems > 0);
            v.pressBuildingButton(cannon, GUIBuildingButtonsManager.TYPE_BUTTON.FINISH_NOW);
            v.acceptConfirmation();

            Assert.False(cannon.getController().isUpgrading());
            Assert.Equal(2, cannon.buildingModel.Level);
            // Exactly the price read earlier is taken from the 500 gems.
            Assert.Equal(500 - gems, v.current(EResource.GEMS));
            Assert.Equal(2, v.current(EResource.BUILDER));
            Assert.Equal(xp + cannon.buildingModel.ConstructionXP, v.current(EResource.EXPERIENCE));
            Assert.True(v.waitFor("FinishNowBuilding"));
        }
    }

    // The upgrade's time runs out while its finish-now button shows (the button reads the price every second)
    [Fact]
    public void anUpgradeEndingWhileItsFinishNowButtonShowsLevelsTheBuildingUpWithoutAnError()
    {
        using (Village v = new Village())
        {
            Building cannon = v.building(TID.TID_BUILDING_CANNON);
            v.upgrade(cannon);
            // Waits up to 3 for the finish-now button to return once the upgrade dialog has
            // closed.
            Assert.True(TestGame.runUntil(() => v.buildingButton(GUIBuildingButtonsManager.TYPE_BUTTON.FINISH_NOW) != null, 3));
            // in frames of 0.6875 s the building's timer ticks every other frame: the time runs out between two ticks
            List<string> errors = TestGame.logsDuring(() => v.runClock(0.6875f, () => !cannon.getController().isUpgrading()), LogType.Exception);

            // Only logs of type Exception are collected, so the test fails on an exception thrown
            // while the timer ends.
            Assert.Equal(2, cannon.buildingModel.Level);
            Assert.Empty(errors);
        }
    }

    [Fact]
    public void aCancelledUpgradeGivesTheCostAndTheBuilderBack()
    {
        using (Village v = new Village())
        {
            Building storage = v.building(TID.TID_BUILDING_STONE_STORAGE);
            v.upgrade(storage);
            // The stone storage's upgrade also costs 1000 gold.
            Assert.Equal(1000, v.current(EResource.GOLD));
            Assert.True(v.waitFor("UpgradeBuilding"));

            v.pressBuildingButton(storage, GUIBuildingButtonsManager.TYPE_BUTTON.CANCEL);
            v.acceptConfirmation();

            Assert.False(storage.getController().isUpgrading());
            Assert.Equal(1, storage.buildingModel.Level);
            // Cancelling returns the whole 1000 and the builder, and the level stays at 1.
            Assert.Equal(2000, v.current(EResource.GOLD));
            Assert.Equal(2, v.current(EResource.BUILDER));
            Assert.True(v.waitFor("CancelConstruction"));
        }
    }

    //---------------------------------------------------------------------------------------------
    // Walls

    // The row of five walls, west to east
    static List<Building> wallRow(Village v)
    {
        List<Building> walls = v.player.getEntitties().getBuildings().FindAll(b => b.buildingModel.TID == TID.TID_BUILDING_WALL);
        // Sorting by x puts the westmost wall at index 0 and the middle one at index 2.
        walls.Sort((a, b) => a.cell.x.CompareTo(b.cell.x));
        return walls;
    }

    // A tap on a wall (the middle one), then "expand" until the row is selected
    static MultipleWallsSelection selectRow(Village v, List<Building> walls, int tapped = 2)
    {
        v.select(walls[tapped]);
        MultipleWallsSelection selection = null;
        do
        {
            // Each press widens the selection; the loop stops at five walls or when no unselected
            // neighbour is left.
            v.press(v.buildingButton(GUIBuildingButtonsManager.TYPE_BUTTON.EXPAND_WALL_SELECTION).GetComponent<Button>());
            selection = TouchController.Instance.getTouchOnBattleMapEntity().getWallsSelection();
        } while (selection.getWallsSelected().Count < 5 && selection.hasNeighboursUnselected());
        // A row that stops growing before five walls fails here.
        Assert.Equal(5, selection.getWallsSelected().Count);
        return selection;
    }

    [Fact]
    public void aSelectedRowOfWallsIsUpgradedAtOnceForTheSumOfTheirCosts()
    {
        using (Village v = new Village())
        {
            List<Building> walls = wallRow(v);
            selectRow(v, walls);
            int xp = v.current(EResource.EXPERIENCE);

            v.press(v.buildingButton(GUIBuildingButtonsManager.TYPE_BUTTON.UPGRADE).GetComponent<Button>());
            // The confirmation names the sum: five walls at 200 gold each.
            Assert.Equal("Upgrade the selected walls for 1000 Gold?", v.confirmation().transform.Find("Dialog/Content/Text/Text").GetComponent<TMPro.TextMeshProUGUI>().text);
            v.acceptConfirmation();

            Assert.True(walls.TrueForAll(w => w.buildingModel.Level == 2));
            // 2000 - 5 * 200 = 1000 gold left.
            Assert.Equal(2000 - 5 * 200, v.current(EResource.GOLD));
            // Each wall gives 2 experience, 10 in all.
            Assert.Equal(xp + 5 * 2, v.current(EResource.EXPERIENCE));
            // Both builders stay free: the walls level up at once, without a builder.
            Assert.Equal(2, v.current(EResource.BUILDER));
            Assert.True(v.waitFor("UpgradeMultipleBuildings"));
        }
    }

    [Fact]
    public void aSelectedRowOfWallsTurnsAroundItsFirstWallAndTheServerGetsTheNewPlaces()
    {
        using (Village v = new Village())
        {
            List<Building> walls = wallRow(v);
            // The middle wall's cell, read before the turn.
            Point pivot = walls[2].cell;
            selectRow(v, walls);

            v.press(v.buildingButton(GUIBuildingButtonsManager.TYPE_BUTTON.ROTATE_WALL_SELECTION).GetComponent<Button>());
            // A tap on empty ground lets go of the turned row.
            v.tapGround(new Point(140, 60));

            for (int i = 0; i < walls.Count; i++)
            {
                // The row now runs along y, 4 small cells apart: wall 0 ends at pivot.y + 8, wall
                // 2 on the pivot, wall 4 at pivot.y - 8.
                Assert.Equal(new Point(pivot.x, pivot.y - (i - 2) * 4), walls[i].cell);
            }
            // Letting go also leaves no building selected.
            Assert.Null(TouchController.Instance.getTouchOnBattleMapEntity().getBuildingSelect());
            Assert.True(v.waitFor("MoveBuilding"));
        }
    }

    // Turned around its end wall the row would stand on the research lab: let go, each wall goes back to its place
    [Fact]
    public void aRowOfWallsThatCannotTurnThereGoesBackWallForWall()
    {
        using (Village v = new Village())
        {
            List<Building> walls = wallRow(v);
            List<Point> from = walls.ConvertAll(w => w.cell);
            // tapped = 0 selects from the west end wall, so the turn happens around that one.
            selectRow(v, walls, 0);

            v.press(v.buildingButton(GUIBuildingButtonsManager.TYPE_BUTTON.ROTATE_WALL_SELECTION).GetComponent<Button>());
            // The turned row overlaps the research lab, so its end wall cannot be built there.
            Assert.False(walls[0].getController().canBuild());
            v.tapGround(new Point(140, 60));

            for (int i = 0; i < walls.Count; i++)
            {
                // Each wall is back on the cell recorded before the selection.
                Assert.Equal(from[i], walls[i].cell);
            }
        }
    }

    //---------------------------------------------------------------------------------------------
    // Move a building or a trap by drag

    [Fact]
    public void aSelectedBuildingOrTrapDraggedToAFreePlaceStaysThereAndTheServerGetsIt()
    {
        using (Village v = new Village())
        {
            Building station = v.building(TID.TID_BUILDING_ATTACK_STATION);
            Point from = station.cell;
            v.select(station);

            // A drag of -3 grid cells is -12 small cells on y.
            v.drag(station, 0, -3);

            Assert.Equal(new Point(from.x, from.y - 12), station.cell);
            // The map finds the station at its new blocking center.
            Assert.Same(station, SingletonMono<BattleMap>.Instance.getBuildingAtCell(station.getBlockingCenterCell()));
            // The cell offset (6, 10) from the old cell holds no building after the move.
            Assert.Null(SingletonMono<BattleMap>.Instance.getBuildingAtCell(new Point(from.x + 6, from.y + 10)));
            Assert.True(v.waitFor("CMD_NEW_BUILDING"));

            // a trap the same way
            Trap trap = v.player.getEntitties().getTraps()[0];
            Point trapFrom = trap.cell;
            v.select(trap);
            v.drag(trap, 2, 0);
            // 2 grid cells is 8 small cells on x.
            Assert.Equal(new Point(trapFrom.x + 8, trapFrom.y), trap.cell);
            Assert.True(v.waitFor("CMD_NEW_TRAP"));
        }
    }

    // The rule of the moving: a building dropped on another goes back to its place when let go, and nothing is sent
    [Fact]
    public void aBuildingDroppedOnAnotherGoesBackToItsPlaceWhenLetGoAndNothingIsSent()
    {
        using (Village v = new Village())
        {
            Building station = v.building(TID.TID_BUILDING_ATTACK_STATION);
            Building hall = v.building(TID.TID_BUILDING_TOWN_HALL);
            Point from = station.cell;
            v.select(station);

            v.drag(station, (hall.cell.x - from.x) / 4, (hall.cell.y - from.y) / 4);
            // Dropped over the town hall, the station cannot be built there.
            Assert.False(station.getController().canBuild());

            // Letting go on empty ground puts it back on its old cell.
            v.tapGround(new Point(140, 60));
            Assert.Equal(from, station.cell);
            Assert.True(station.getController().canBuild());
            Assert.Same(station, SingletonMono<BattleMap>.Instance.getBuildingAtCell(station.getBlockingCenterCell()));
            // Thirty frames give any send the time to show up before served, which does not wait,
            // is read.
            TestGame.frames(30);
            Assert.False(v.served("POST /cmd/CMD_NEW_BUILDING -> 200"));
        }
    }

    //---------------------------------------------------------------------------------------------
    // Remove an obstacle

    [Fact]
    public void anObstacleIsClearedByABuilderForItsCostAndIsGoneWhenFinished()
    {
        using (Village v = new Village())
        {
            EnvironmentEntity tree = v.player.getEntitties().getEnv().Find(e => e.envModel.TID == TID.TID_ENV_TREE_SMALL_1);
            v.pressBuildingButton(tree, GUIBuildingButtonsManager.TYPE_BUTTON.REMOVE);

            Assert.True(tree.getController().isRemoving());
            // Clearing the small tree costs 100 gold and a builder.
            Assert.Equal(1900, v.current(EResource.GOLD));
            Assert.Equal(1, v.current(EResource.BUILDER));
            Assert.True(v.waitFor("ClearObstacle"));

            // under five minutes left, finishing now costs nothing
            v.pressBuildingButton(tree, GUIBuildingButtonsManager.TYPE_BUTTON.FINISH_NOW);
            v.acceptConfirmation();

            Assert.DoesNotContain(tree, v.player.getEntitties().getEnv());
            // Gems stay at 500 after the finish.
            Assert.Equal(500, v.current(EResource.GEMS));
            Assert.Equal(2, v.current(EResource.BUILDER));
            Assert.True(v.waitFor("FinishNowClearing"));
        }
    }

    //---------------------------------------------------------------------------------------------
    // Repair the town hall

    [Fact]
    public void aTownHallThatLostALifeIsRepairedForItsRepairCost()
    {
        using (Village v = new Village())
        {
            TownHall hall = (TownHall)v.building(TID.TID_BUILDING_TOWN_HALL);
            // Losing a life makes the hall need repair.
            hall.loseLife();
            Assert.False(hall.isFullLifes());

            // what the town hall's repair button opens
            Assert.True(GUIManager.Instance.openDialog(GUIManager.EDialogs.RepairDialog, hall.getCommonModel(), hall));
            // Five frames for the repair dialog to show before its button is pressed.
            TestGame.frames(5);
            v.press(GUIManager.Instance.getGUIDialogContent(GUIManager.EDialogs.RepairDialog).transform.Find("Bot/Button").GetComponent<Button>());

            Assert.True(hall.getController().isRepairing());
            // The repair costs 200 gold and takes a builder.
            Assert.Equal(2000 - 200, v.current(EResource.GOLD));
            Assert.Equal(1, v.current(EResource.BUILDER));

            v.pressBuildingButton(hall, GUIBuildingButtonsManager.TYPE_BUTTON.FINISH_NOW);
            v.acceptConfirmation();

            Assert.False(hall.getController().isRepairing());
            Assert.True(hall.isFullLifes());
            Assert.Equal(2, v.current(EResource.BUILDER));
        }
    }

    //---------------------------------------------------------------------------------------------
    // Short of resources or builders

    [Fact]
    public void theGoldMissingForAnUpgradeIsBoughtWithGemsAndTheUpgradeGoesOnInOneCompoundCommand()
    {
        using (Village v = new Village())
        {
            Building hall = v.building(TID.TID_BUILDING_TOWN_HALL);
            // The gem price of the 2000 gold that is lacking, for an upgrade that costs 4000.
            int gems = ResourceManager.gemsForResource(EResource.GOLD, 4000 - 2000);
            Assert.True(gems > 0);

            v.upgrade(hall);
            // Nothing starts until the gem purchase is confirmed.
            Assert.False(hall.getController().isUpgrading());
            v.acceptConfirmation();

            Assert.True(hall.getController().isUpgrading());
            // All 2000 gold goes into the upgrade together with the bought gold.
            Assert.Equal(0, v.current(EResource.GOLD));
            Assert.Equal(500 - gems, v.current(EResource.GEMS));
            Assert.True(v.waitFor("CompoundCommand"));
            // The upgrade is not sent alone; it travels inside the compound command.
            Assert.False(v.served("POST /cmd/UpgradeBuilding -> 200"));
        }
    }

    [Fact]
    public void withEveryBuilderBusyTheShortestWorkIsFinishedForGemsAndTheUpgradeGoesOn()
    {
        using (Village v = new Village())
        {
            EnvironmentEntity tree, stone;
            busyEveryBuilder(v, out tree, out stone);
            // The tree is the shortest work, and its finish-now price is what the busy builders'
            // dialog charges.
            int gems = tree.getController().getCostToFinishNow();

            Building cannon = v.building(TID.TID_BUILDING_CANNON);
            v.upgrade(cannon);
            Assert.False(cannon.getController().isUpgrading());
            v.acceptConfirmation();

            Assert.DoesNotContain(tree, v.player.getEntitties().getEnv());
            Assert.True(stone.getController().isRemoving());
            Assert.True(cannon.getController().isUpgrading());
            Assert.Equal(500 - gems, v.current(EResource.GEMS));
            // 250 for the stone, 100 for the tree and 1000 for the cannon.
            Assert.Equal(2000 - 250 - 100 - 1000, v.current(EResource.GOLD));
            // The builder freed by finishing the tree goes straight to the cannon.
            Assert.Equal(0, v.current(EResource.BUILDER));
            Assert.True(v.waitFor("FinishNowClearing"));
            Assert.True(v.waitFor("UpgradeBuilding"));
        }
    }

    // Both builders start clearing: the big stone, then the small tree (the shortest work)
    static void busyEveryBuilder(Village v, out EnvironmentEntity tree, out EnvironmentEntity stone)
    {
        tree = v.player.getEntitties().getEnv().Find(e => e.envModel.TID == TID.TID_ENV_TREE_SMALL_1);
        stone = v.player.getEntitties().getEnv().Find(e => e.envModel.TID == TID.TID_ENV_STONE_BIG_1);
        // The stone starts first; the tree after it.
        v.pressBuildingButton(stone, GUIBuildingButtonsManager.TYPE_BUTTON.REMOVE);
        v.pressBuildingButton(tree, GUIBuildingButtonsManager.TYPE_BUTTON.REMOVE);
        // With both builders clearing, none is left.
        Assert.Equal(0, v.current(EResource.BUILDER));
    }

    // With every builder busy, a selected row of walls is upgraded once the busy builders' dialog finishes the shortest work
    [Fact]
    public void withEveryBuilderBusyASelectedRowOfWallsFinishesTheShortestWorkForGemsAndIsUpgraded()
    {
        using (Village v = new Village())
        {
            EnvironmentEntity tree, stone;
            busyEveryBuilder(v, out tree, out stone);
            int gems = tree.getController().getCostToFinishNow();

            List<Building> walls = wallRow(v);
            selectRow(v, walls);
            v.press(v.buildingButton(GUIBuildingButtonsManager.TYPE_BUTTON.UPGRADE).GetComponent<Button>());
            // Both confirmations are accepted, one after the other.
            v.acceptConfirmation();
            v.acceptConfirmation();

            Assert.DoesNotContain(tree, v.player.getEntitties().getEnv());
            Assert.True(walls.TrueForAll(w => w.buildingModel.Level == 2));
            Assert.Equal(500 - gems, v.current(EResource.GEMS));
            // 250 + 100 for the clearing and 5 * 200 for the walls.
            Assert.Equal(2000 - 250 - 100 - 5 * 200, v.current(EResource.GOLD));
            Assert.True(v.waitFor("UpgradeMultipleBuildings"));
        }
    }

    //---------------------------------------------------------------------------------------------
    // The village driven from a test: boot, presses, and the server's log of commands

    sealed class Village : IDisposable
    {
        readonly TestGame game = new TestGame();
        /// <summary>
        /// Lines the test server logs for each request; every read and write of it takes the same
        /// lock.
        /// </summary>
        readonly List<string> serverLog = new List<string>();

        public Village()
        {
            // The server writes through this callback under the lock that waitFor and served also
            // take.
            game.server.Log = line => { lock (serverLog) serverLog.Add(line); };
            Assert.True(game.bootPastTheTutorial());
            // Waits for the shop, upgrade and repair dialogs to exist, since the helpers look them
            // up.
            Assert.True(TestGame.runUntil(() => GUIManager.Instance._dialogManager.hasDialog(GUIManager.EDialogs.ShopDialog)
                && GUIManager.Instance._dialogManager.hasDialog(GUIManager.EDialogs.UpgradeDataDialog)
                && GUIManager.Instance._dialogManager.hasDialog(GUIManager.EDialogs.RepairDialog)));
            // A few more frames for the village to settle before the test starts.
            TestGame.frames(10);
        }

        public void Dispose()
        {
            // the answers on their way are checked by this game
            TestGame.runUntil(() => false, 0.3);
            game.Dispose();
        }

        /// <summary>
        /// Read anew on each use, so it follows the current main player.
        /// </summary>
        public Player player { get { return DataPersistent.Instance.getMainPlayer(); } }

        public int current(EResource res)
        {
            return player.getResourceManager().getCurrentValue(res);
        }

        public Building building(TID tid)
        {
            // The first building of that type, or null if there is none.
            return player.getEntitties().getBuildings().Find(b => b.buildingModel.TID == tid);
        }

        // The server answered the command (200)
        public bool waitFor(string cmd)
        {
            // The exact line the server logs for a command it answered with 200.
            string line = "POST /cmd/" + cmd + " -> 200";
            // False if runUntil reaches its limit before the line appears.
            return TestGame.runUntil(() => { lock (serverLog) return serverLog.Contains(line); });
        }

        public bool served(string line)
        {
            // Unlike waitFor, this checks once without running frames.
            lock (serverLog) return serverLog.Contains(line);
        }

        // A tap on empty ground at that cell
        public void tapGround(Point cell)
        {
            // Cell to world position on the battle map grid, then to the screen; six frames let
            // the tap be handled.
            Input.enqueueTap(Camera.main.WorldToScreenPoint(GridExtensions.gridSpaceToWorldSpace(cell, Constants.BATTLE_MAP_GRID_SPACE)));
            TestGame.frames(6);
        }

        public void press(Button button)
        {
            // Checks first, since invoking onClick directly would skip a hidden or
            // non-interactable button, and failing here names it.
            Assert.True(button.gameObject.activeInHierarchy && button.enabled && button.interactable, button.name + " is not pressable");
            button.onClick.Invoke();
            // Two frames let the click's effects run.
            TestGame.frames(2);
        }

        // Shop -> category -> the element of that building
        public BattleMapGameEntity placeFromShop(string category, TID tid)
        {
            GUIManager.Instance.showShop(category);
            TestGame.frames(20);
            GUIShopDialog dialog = GUIManager.Instance.getGUIDialogContent<GUIShopDialog>(GUIManager.EDialogs.ShopDialog);
            // The shop element whose data has that TID.
            GUIShopElement element = Array.Find(dialog.GetComponentsInChildren<GUIShopElement>(), e => e.getData().getTID() == tid);
            press(element.GetComponent<UIButton>());
            // the shop closes and the camera glides to the new building
            Vector3 last = Camera.main.transform.position;
            int still = 0;
            // The result is not asserted: after 5 the loop ends even if the camera still moves.
            TestGame.runUntil(() =>
            {
                Vector3 now = Camera.main.transform.position;
                // The camera counts as still in a frame when it moved less than 1e-4 units; any
                // move resets the count.
                still = (now - last).sqrMagnitude < 1e-8f ? still + 1 : 0;
                last = now;
                // Refreshes the pop-up state before isSomePopUpOpen reads it.
                GUIManager.Instance.checkSomePopUpOpen();
                // Five still frames in a row with no pop-up open.
                return still >= 5 && !GUIManager.Instance.isSomePopUpOpen();
            }, 5);
            // The building the shop just put on the map.
            return BuildingManager.Instance.getCurrentBuilding();
        }

        public Button constructionButton(string name)
        {
            return GUIManager.Instance._sharedConstruction.transform.Find(name).GetComponent<Button>();
        }

        // Runs the game's clock in frames of that many seconds until done
        public void runClock(float seconds, Func<bool> done)
        {
            // The old frame length is kept to be restored.
            float frame = EngineLoop.deltaTime;
            EngineLoop.deltaTime = seconds;
            // Fails when done is not reached within 60.
            try { Assert.True(TestGame.runUntil(done, 60)); }
            finally { EngineLoop.deltaTime = frame; }
        }

        public Vector2 screenPoint(BattleMapGameEntity entity)
        {
            return Camera.main.WorldToScreenPoint(entity.getBlockingCenter());
        }

        // A tap on the entity selects it and shows its buttons (a tap on the selected one leaves it)
        public void select(BattleMapGameEntity entity)
        {
            // An already selected entity is left alone, since another tap would change the
            // selection.
            if (TouchController.Instance.getTouchOnBattleMapEntity().getBuildingSelect() == entity)
            {
                return;
            }
            Input.enqueueTap(screenPoint(entity));
            TestGame.frames(6);
            // Fails with the entity's name when the tap selected something else.
            Assert.True(TouchController.Instance.getTouchOnBattleMapEntity().getBuildingSelect() == entity, entity.name + " is not selected");
        }

        // A drag of the selected entity by whole cells of the grid it moves on (4 small cells), then release
        public void drag(BattleMapGameEntity entity, int dx, int dy)
        {
            Vector2 from = screenPoint(entity);
            // The difference of two grid-to-world conversions is the world offset of (dx, dy)
            // cells, whatever the grid's origin.
            Vector2 step = GridExtensions.gridSpaceToWorldSpace(new Point(dx, dy), Constants.BATTLE_MAP_HRCHY_GRID_SPACE)
                - GridExtensions.gridSpaceToWorldSpace(new Point(0, 0), Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
            Vector3 center = entity.getBlockingCenter();
            // Only x and y move; the center's z stays.
            Vector3 world = new Vector3(center.x + step.x, center.y + step.y, center.z);
            // The drag runs from the entity's screen point to the shifted one in 10 steps; 20
            // frames let it finish.
            Input.enqueueDrag(from, Camera.main.WorldToScreenPoint(world), 10);
            TestGame.frames(20);
        }

        public GUIBuildingButton buildingButton(GUIBuildingButtonsManager.TYPE_BUTTON type)
        {
            GUIBuildingButtonsManager manager = GUIManager.Instance.getGUIBuildingButtons();
            // Null when no button of that type is shown.
            return Array.Find(manager.GetComponentsInChildren<GUIBuildingButton>(), b => b.getTypeButton() == type);
        }

        public void pressBuildingButton(BattleMapGameEntity entity, GUIBuildingButtonsManager.TYPE_BUTTON type)
        {
            select(entity);
            // the buttons come back once a dialog opened from them has closed
            GUIBuildingButton button = null;
            // The lambda stores the found button; waits up to 3 for it.
            TestGame.runUntil(() => (button = buildingButton(type)) != null, 3);
            // Fails with the type and the entity's name when the button never shows.
            Assert.True(button != null, type + " is not shown for " + entity.name);
            press(button.GetComponent<Button>());
        }

        // Upgrade button -> upgrade dialog -> its upgrade button
        public void upgrade(BattleMapGameEntity entity)
        {
            pressBuildingButton(entity, GUIBuildingButtonsManager.TYPE_BUTTON.UPGRADE);
            GUIUpgradeDataDialog dialog = GUIManager.Instance.getGUIDialogContent<GUIUpgradeDataDialog>(GUIManager.EDialogs.UpgradeDataDialog);
            // The upgrade dialog must be open before its footer button is pressed.
            Assert.True(dialog.gameObject.activeInHierarchy);
            press(dialog.transform.Find("Footer/Button").GetComponent<Button>());
        }

        public GUIConfirmationDialog confirmation()
        {
            // Waits for the dialog to be visible and not hiding, so a closing dialog is never
            // pressed.
            Assert.True(TestGame.runUntil(() => BothGUIManager.Instance.getConfirmationDialog().isVisible() && !BothGUIManager.Instance.getConfirmationDialog().isHiding(), 3));
            return BothGUIManager.Instance.getConfirmationDialog();
        }

        // The dialog's accept: the gem button of a one-button dialog, else "accept"
        public void acceptConfirmation()
        {
            GUIConfirmationDialog dialog = confirmation();
            Transform one = dialog.transform.Find("Dialog/Content/OneButton");
            // With the one-button layout active, its button is pressed; otherwise the accept of
            // the two-button layout.
            press((one.gameObject.activeSelf ? one.Find("Button") : dialog.transform.Find("Dialog/Content/TwoButtons/ButtonAccept")).GetComponent<Button>());
        }
    }
}


