using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// The map editor, from the booted village (main_player.json, a level-3 player past the tutorial): the village's
// edit mode (LevelEditorManager), pressed where a player presses: its button on the village HUD, the building buttons, the
// editor's scroll, a wall's accept or decline, and its save and cancel buttons. The developers' editor for bandit maps (BattleMapEditor with GUIDebugSaveMapWin) is
// not reachable from the game: nothing creates it or turns it on, and its save window destroys itself when it wakes.
public class MapEditorTests
{
    [Fact]
    public void aBuildingTakenOffTheMapIntoTheEditorsScrollAndPutBackElsewhereIsSavedWhereItNowStands()
    {
        List<string> served = new List<string>();
        using (TestGame game = new TestGame())
        {
            game.server.Log = line => { lock (served) served.Add(line); };
            Assert.True(game.bootPastTheTutorial());
            Assert.True(TestGame.runUntil(() => GUIManager.Instance._dialogManager.hasDialog(GUIManager.EDialogs.ShopDialog)));
            TestGame.frames(10);
            Player player = DataPersistent.Instance.getMainPlayer();
            Transform hud = GameObject.Find("VillageObjects/VillageHUD").transform;

            // the edit mode opens from level 5 on (globals LEVEL_REQUIRED_TO_EDIT_MODE): its button shows at the level-up
            Button editButton = hud.Find("LevelEditorButton").GetComponent<Button>();
            Assert.False(editButton.gameObject.activeSelf);
            player.levelUp();
            player.levelUp();
            Assert.True(editButton.gameObject.activeSelf);
            press(editButton);
            Assert.True(LevelEditorManager.isInEditMode());

            // the gold storage goes off the map into the scroll, and a pull out of the scroll puts it on free ground
            Building storage = player.getEntitties().getBuildings().Find(b => b.buildingModel.TID == TID.TID_BUILDING_GOLD_STORAGE);
            Point from = storage.cell;
            Point center = storage.getBlockingCenterCell();
            takeOff(storage);
            Assert.Null(SingletonMono<BattleMap>.Instance.getBuildingAtCell(center));
            Assert.False(LevelEditorManager.Instance.canSave());
            GUILevelEditorScroll scroll = hud.Find("LevelEditor/LevelEditorScroll").GetComponent<GUILevelEditorScroll>();
            pullOut(scroll.getGUILevelEditorScrollElement(storage));

            Assert.True(storage.gameObject.activeSelf);
            Assert.NotEqual(from, storage.cell);
            Assert.Same(storage, SingletonMono<BattleMap>.Instance.getBuildingAtCell(storage.getBlockingCenterCell()));
            Assert.False(scroll.haveScrollElements());
            Assert.True(LevelEditorManager.Instance.canSave());

            // saved: the edit mode ends and the server keeps the new place
            Point placed = storage.cell;
            press(hud.Find("LevelEditor/SaveButton").GetComponent<Button>());
            Assert.False(LevelEditorManager.isInEditMode());
            Assert.True(TestGame.runUntil(() => { lock (served) return served.Contains("POST /cmd/MoveBuilding -> 200"); }));
            TestGame.frames(5);
            Assert.Equal(placed, storage.cell);
            Assert.Same(storage, SingletonMono<BattleMap>.Instance.getBuildingAtCell(storage.getBlockingCenterCell()));
            game.server.Log = null;
        }
    }

    // The edit mode's accept and decline of a wall taken from the scroll (GUILevelEditorConfirmationWall), from its second edit
    // on too
    [Fact]
    public void aWallOutOfTheEditorsScrollWaitsForAcceptOrDecline()
    {
        using (TestGame game = new TestGame())
        {
            Assert.True(game.bootPastTheTutorial());
            Assert.True(TestGame.runUntil(() => GUIManager.Instance._dialogManager.hasDialog(GUIManager.EDialogs.ShopDialog)));
            TestGame.frames(30);
            Transform hud = GameObject.Find("VillageObjects/VillageHUD").transform;
            GUILevelEditorScroll scroll = hud.Find("LevelEditor/LevelEditorScroll").GetComponent<GUILevelEditorScroll>();

            // the edit mode (from level 5 on) hides the wall's confirmation until a wall comes out of the scroll
            Player player = DataPersistent.Instance.getMainPlayer();
            player.levelUp();
            player.levelUp();
            Transform confirmation = hud.Find("LevelEditor/LevelEditorConfirmationWall");
            press(hud.Find("LevelEditorButton").GetComponent<Button>());
            Assert.False(confirmation.gameObject.activeSelf);
            Building wall = player.getEntitties().getBuildings().Find(b => b.buildingModel.TID == TID.TID_BUILDING_WALL);
            Point from = wall.cell;
            takeOff(wall);
            pullOut(scroll.getGUILevelEditorScrollElement(wall));
            Assert.True(confirmation.gameObject.activeSelf);
            Assert.True(wall.gameObject.activeSelf);
            Assert.False(onTheGrid(wall));
            Assert.False(LevelEditorManager.Instance.canSave());
            Assert.Equal(Color.white, confirmation.Find("AcceptButton").GetComponent<Image>().color);

            // accepted, it stands on the grid where it came out, and the layout can be saved
            press(confirmation.Find("AcceptButton").GetComponent<Button>());
            Assert.False(confirmation.gameObject.activeSelf);
            Assert.NotEqual(from, wall.cell);
            Assert.True(onTheGrid(wall));
            Assert.True(LevelEditorManager.Instance.canSave());
            press(hud.Find("LevelEditor/SaveButton").GetComponent<Button>());
            Assert.False(LevelEditorManager.isInEditMode());

            // in the next edit, a wall declined goes back into the scroll; the edit dropped, it stands where it stood
            Building other = player.getEntitties().getBuildings().FindLast(b => b.buildingModel.TID == TID.TID_BUILDING_WALL);
            Point otherFrom = other.cell;
            press(hud.Find("LevelEditorButton").GetComponent<Button>());
            takeOff(other);
            pullOut(scroll.getGUILevelEditorScrollElement(other));
            Assert.True(confirmation.gameObject.activeSelf);
            press(confirmation.Find("DeclineButton").GetComponent<Button>());
            Assert.False(confirmation.gameObject.activeSelf);
            Assert.False(other.gameObject.activeSelf);
            Assert.True(scroll.haveScrollElements());
            Assert.False(LevelEditorManager.Instance.canSave());
            press(hud.Find("LevelEditor/CancelButton").GetComponent<Button>());
            Assert.Equal(otherFrom, other.cell);
            Assert.True(onTheGrid(other));
        }
    }

    internal static void press(Button button)
    {
        Assert.True(button.gameObject.activeInHierarchy && button.enabled && button.interactable, button.name + " is not pressable");
        button.onClick.Invoke();
        TestGame.frames(2);
    }

    // A tap on the entity selects it and shows its buttons
    static void select(BattleMapGameEntity entity)
    {
        Input.enqueueTap(Camera.main.WorldToScreenPoint(entity.getBlockingCenter()));
        TestGame.frames(6);
        Assert.True(TouchController.Instance.getTouchOnBattleMapEntity().getBuildingSelect() == entity, entity.name + " is not selected");
    }

    // Selected, its editor button takes it off the map into the scroll
    static void takeOff(BattleMapGameEntity entity)
    {
        select(entity);
        GUIBuildingButton[] buttons = GUIManager.Instance.getGUIBuildingButtons().GetComponentsInChildren<GUIBuildingButton>();
        press(Array.Find(buttons, b => b.getTypeButton() == GUIBuildingButtonsManager.TYPE_BUTTON.EDITOR_REMOVE).GetComponent<Button>());
        Assert.False(entity.gameObject.activeSelf);
    }

    static bool onTheGrid(Building building)
    {
        return SingletonMono<BattleMap>.Instance.map.hrchCellToBuilding.Values.Contains(building);
    }

    // A finger on the scroll's element pulls it up, out of the scroll, and lifts
    static void pullOut(GUILevelEditorScrollElement element)
    {
        PointerEventData finger = new PointerEventData(null) { pointerId = 0, position = new Vector2(100f, 20f) };
        Input.enqueueTouches(new Touch(0, finger.position, TouchPhase.Began));
        TestGame.frames(1);
        element.OnBeginDrag(finger);
        for (int i = 1; i <= 3; i++)
        {
            finger.position = new Vector2(100f, 20f + 60f * i);
            Input.enqueueTouches(new Touch(0, finger.position, TouchPhase.Moved));
            TestGame.frames(1);
            element.OnDrag(finger);
        }
        element.OnEndDrag(finger);
        Input.enqueueTouches(new Touch(0, finger.position, TouchPhase.Ended));
        TestGame.frames(6);
    }
}
