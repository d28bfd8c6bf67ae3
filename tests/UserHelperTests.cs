using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The player's guides (UserHelperManager, a check every half second) from the booted village (main_player.json, the
// tutorial done): the research guide's arrows followed as the player presses what they point at, and the first-chest guide.
public class UserHelperTests
{
    const int RESEARCH_LAB = 9;

    static List<UserHelperStateMachine> guides()
    {
        return (List<UserHelperStateMachine>)typeof(UserHelperManager).GetField("_stateMachines", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(UserHelperManager.Instance);
    }

    static UserHelperStateMachine guide<T>() where T : UserHelperStateMachine
    {
        return guides().Find(g => g is T);
    }

    static object step(UserHelperStateMachine guide)
    {
        return typeof(UserHelperStateMachine).GetField("_currentState", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(guide);
    }

    // The guide reaches the step, whose arrow shows (the only arrow shown) straight above the target (where it has settled).
    static void pointsAt<TStep>(GameObject arrow, Vector3 target)
    {
        pointsAt<TStep>(arrow, () => target);
    }

    static void pointsAt<TStep>(GameObject arrow, Func<Vector3> target)
    {
        BothGUIManager both = BothGUIManager.Instance;
        Assert.True(TestGame.runUntil(() => step(guide<UHResearchTut>()) is TStep && arrow.activeSelf), typeof(TStep).Name + " shows no arrow");
        foreach (GameObject other in new[] { both._arrowWorldResearch, both._arrowScreenResearch, both._arrowScreenSpellHouse })
            Assert.Equal(other == arrow, other.activeSelf);
        Assert.Equal(target().x, arrow.transform.position.x, 3);
        Assert.True(arrow.transform.position.y > target().y);
    }

    // The archers are at their first level (never researched) and the lab could research them: the arrow goes to the lab,
    // its research button, the archers' card, the upgrade button, then (the research on) the finish-now button; closing the
    // dialog sends it back to the button. The guide ends with the research. A device that keeps CHEST_COLLECTED = "1" (only
    // that guide's own end writes it) starts the first-chest guide too: it has one step with nothing shown, and stays.
    [Fact]
    public void theResearchGuidePointsTheWayToResearchTheArchersAndEndsWithTheResearch()
    {
        using (TestGame game = new TestGame())
        {
            Singleton<SaveSys>.Instance.setString("CHEST_COLLECTED", "1", SaveSys.Mode.Local);
            Assert.True(game.bootPastTheTutorial());
            BothGUIManager both = BothGUIManager.Instance;
            ResearchLab lab = (ResearchLab)EntityManager.Instance.getEntityFromID(RESEARCH_LAB);
            Assert.True(TestGame.runUntil(() => guide<UHResearchTut>() != null));
            Assert.Equal(1, (int)DataPersistent.Instance.getMainPlayer().getResearchInfo().getLevel(TID.TID_ARCHER));
            Assert.IsType<UHSFirstChestInit>(step(guide<UHFirstChest>()));
            pointsAt<UHResearchTutArrowOnBuilding>(both._arrowWorldResearch, lab.getBlockingCenter());

            Input.enqueueTap(Camera.main.WorldToScreenPoint(lab.getBlockingCenter()));
            TestGame.frames(6);
            GUIBuildingButton button = Array.Find(GUIManager.Instance.getGUIBuildingButtons().GetComponentsInChildren<GUIBuildingButton>(),
                b => b.getTypeButton() == GUIBuildingButtonsManager.TYPE_BUTTON.RESEARCH);
            pointsAt<UHResearchTutArrowOnButton>(both._arrowWorldResearch, () => button.transform.position);

            button.GetComponent<Button>().onClick.Invoke();
            GUIResearchLabDialog labDialog = GUIManager.Instance.getGUIDialogContent<GUIResearchLabDialog>(GUIManager.EDialogs.ResearchLabDialog);
            Assert.True(TestGame.runUntil(() => labDialog.gameObject.activeInHierarchy));
            GUIAttackStationItem archers = Array.Find(labDialog.GetComponentsInChildren<GUIAttackStationItem>(), i => i.getModel().getTID() == TID.TID_ARCHER);
            pointsAt<UHResearchTutArrowInUnit>(both._arrowScreenResearch, archers.transform.position);
            ScrollRect units = labDialog.transform.Find("Bot/Units/Scroll").GetComponent<ScrollRect>();
            Assert.False(units.vertical);   // the list holds still under the arrow

            archers.clickInItem();
            GUIUpgradeDataDialog upgrade = GUIManager.Instance.getGUIDialogContent<GUIUpgradeDataDialog>(GUIManager.EDialogs.UpgradeDataDialog);
            pointsAt<UHResearchTutArrowInUpgrade>(both._arrowScreenResearch, upgrade.transform.Find("Footer/Button").position);

            upgrade.clickInUpgradeButton();
            Assert.True(lab.isResearchingOn());
            pointsAt<UHResearchTutArrowInFinishNow>(both._arrowScreenSpellHouse, labDialog.transform.Find("Top/Production/FinishNowButton").position);
            Assert.True(units.vertical);

            labDialog.getDialog().getExitButton().onClick.Invoke();
            pointsAt<UHResearchTutArrowOnButton>(both._arrowWorldResearch, () => button.transform.position);

            // the research's 300 s, a second a frame: the archers reach level 2 and the guide is gone with its arrow
            float frame = EngineLoop.deltaTime;
            EngineLoop.deltaTime = 1f;
            try { TestGame.frames(301); }
            finally { EngineLoop.deltaTime = frame; }
            Assert.Equal(2, (int)DataPersistent.Instance.getMainPlayer().getResearchInfo().getLevel(TID.TID_ARCHER));
            Assert.True(TestGame.runUntil(() => guide<UHResearchTut>() == null));
            Assert.False(both._arrowWorldResearch.activeSelf || both._arrowScreenResearch.activeSelf || both._arrowScreenSpellHouse.activeSelf);
            Assert.IsType<UHSFirstChestInit>(step(guide<UHFirstChest>()));
        }
    }

    // A village that has no research lab (the archers never researched): it loads with its guides all the same, the
    // research guide not among them.
    [Fact]
    public void aVillageWithoutAResearchLabLoadsWithItsGuides()
    {
        using (TestGame game = new TestGame())
        {
            Singleton<SaveSys>.Instance.setString("CHEST_COLLECTED", "1", SaveSys.Mode.Local);
            Assert.True(game.bootPastTheTutorial());
            string file = GuiTests.writeOwnGameState(Prot2D.Game.Client.GameClient.getID(), ry => { });
            SimpleJSON.JSONNode state = SimpleJSON.JSON.Parse(System.IO.File.ReadAllText(file));
            SimpleJSON.JSONArray buildings = state["bm"]["b"].AsArray;
            for (int i = buildings.Count - 1; i >= 0; i--)
                if (buildings[i]["t"].AsInt == (int)TID.TID_BUILDING_RESEARCH_LAB)
                    buildings.Remove(i);
            System.IO.File.WriteAllText(file, state.ToString());
            try
            {
                Assert.True(game.restart());
                Assert.Null(SingletonMono<BattleMap>.Instance.getBuildingByType<ResearchLab>(TID.TID_BUILDING_RESEARCH_LAB));
                Assert.True(TestGame.runUntil(() => guide<UHFirstChest>() != null));
                Assert.Null(guide<UHResearchTut>());
            }
            finally
            {
                System.IO.File.Delete(file);
            }
        }
    }
}
