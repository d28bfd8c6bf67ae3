using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// From the booted village (main_player.json, a level-3 player past the tutorial): the ambient sound made in the first scene
// (AmbientEffect), whose village music the settings' music switch mutes, and the edit mode's confirmation of a wall taken
// from the editor's scroll (GUILevelEditorConfirmationWall), each pressed where a player presses.
public class EditWallAndAmbientTests
{
    [Fact]
    public void theVillageMusicPlaysUntilTheMusicSwitchAndAWallOutOfTheEditorsScrollWaitsForAcceptOrDecline()
    {
        using (TestGame game = new TestGame())
        {
            Assert.True(game.bootPastTheTutorial());
            Assert.True(TestGame.runUntil(() => GUIManager.Instance._dialogManager.hasDialog(GUIManager.EDialogs.ShopDialog)));
            TestGame.frames(30);
            Transform hud = GameObject.Find("VillageObjects/VillageHUD").transform;

            // the village's music loops from the game's load on, and the settings' music switch mutes it
            Assert.True(Locator.getEffectSys().hasAnyEffect("Village"));
            AudioSource music = Array.Find((SXSoundEffectComponent[])UnityEngine.Object.FindObjectsOfType(typeof(SXSoundEffectComponent)),
                c => c.State == EState.Running && c.Parent.EffectName == "Village").AudioSource;
            Assert.Equal("village", music.clip.name);
            Assert.True(music.loop);
            Assert.False(music.mute);
            press(hud.Find("SettingsButton").GetComponent<Button>());
            TestGame.frames(20);
            GUIManager.Instance.getGUIDialogContent<GUISettings>(GUIManager.EDialogs.SettingsDialog).clickInMusicButton();
            Assert.True(music.mute);
            GUIManager.Instance.hideAllDialogs();
            TestGame.frames(30);

            // the edit mode (from level 5 on) hides the wall's confirmation until a wall comes out of the scroll
            Player player = DataPersistent.Instance.getMainPlayer();
            player.levelUp();
            player.levelUp();
            Transform confirmation = hud.Find("LevelEditor/LevelEditorConfirmationWall");
            press(hud.Find("LevelEditorButton").GetComponent<Button>());
            Assert.False(confirmation.gameObject.activeSelf);
            Building wall = player.getEntitties().getBuildings().Find(b => b.buildingModel.TID == TID.TID_BUILDING_WALL);
            Point from = wall.cell;
            toScrollAndOut(hud, wall);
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
            toScrollAndOut(hud, other);
            Assert.True(confirmation.gameObject.activeSelf);
            press(confirmation.Find("DeclineButton").GetComponent<Button>());
            Assert.False(confirmation.gameObject.activeSelf);
            Assert.False(other.gameObject.activeSelf);
            Assert.True(hud.Find("LevelEditor/LevelEditorScroll").GetComponent<GUILevelEditorScroll>().haveScrollElements());
            Assert.False(LevelEditorManager.Instance.canSave());
            press(hud.Find("LevelEditor/CancelButton").GetComponent<Button>());
            Assert.Equal(otherFrom, other.cell);
            Assert.True(onTheGrid(other));
        }
    }

    //---------------------------------------------------------------------------------------------
    // Helpers

    static void press(Button button)
    {
        Assert.True(button.gameObject.activeInHierarchy && button.enabled && button.interactable, button.name + " is not pressable");
        button.onClick.Invoke();
        TestGame.frames(2);
    }

    static bool onTheGrid(Building building)
    {
        return SingletonMono<BattleMap>.Instance.map.hrchCellToBuilding.Values.Contains(building);
    }

    // A tap selects the entity, its editor button takes it off the map into the scroll, and a finger on the scroll's element
    // pulls it up, out of the scroll, onto free ground
    static void toScrollAndOut(Transform hud, BattleMapGameEntity entity)
    {
        Input.enqueueTap(Camera.main.WorldToScreenPoint(entity.getBlockingCenter()));
        TestGame.frames(6);
        Assert.True(TouchController.Instance.getTouchOnBattleMapEntity().getBuildingSelect() == entity, entity.name + " is not selected");
        GUIBuildingButton[] buttons = GUIManager.Instance.getGUIBuildingButtons().GetComponentsInChildren<GUIBuildingButton>();
        press(Array.Find(buttons, b => b.getTypeButton() == GUIBuildingButtonsManager.TYPE_BUTTON.EDITOR_REMOVE).GetComponent<Button>());
        Assert.False(entity.gameObject.activeSelf);

        GUILevelEditorScrollElement element = hud.Find("LevelEditor/LevelEditorScroll").GetComponent<GUILevelEditorScroll>().getGUILevelEditorScrollElement(entity);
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
