using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The village HUD's star chest panel, made by the start program, from the booted village (main_player.json, a level-3 player
// past the tutorial): the chest's claim once its five stars are in.
public class CounterTests
{
    [Fact]
    public void fiveStarsWonBringTheStarChestsClaimWhichOpensTheChest()
    {
        using (TestGame game = new TestGame())
        {
            Transform chest = boot(game).Find("ChestButton");
            EvtaDor.Chests.ChestsController chests = DataPersistent.Instance.getMainPlayer().getSingleChestController();
            Assert.False(chest.Find("ClaimButton").gameObject.activeSelf);

            // the stars that battles win fill the daily chest (BattleAttackMode adds them); the panel reads the chest at each
            // load of the main player, but the next village load reads its file again, which holds no stars: the panel is
            // refreshed here as that load refreshes it
            chests.addValue(ChestSequenceQuality.dailyChest, 3);
            chests.addValue(ChestSequenceQuality.dailyChest, 2);
            chest.GetComponent<EvtaDor.Chests.ChestsControllerGUI>().refreshFields();
            Assert.False(chest.Find("Stars").gameObject.activeSelf);
            Assert.True(chest.Find("Stars/Stars05BG/Stars05").GetComponent<Image>().enabled);

            // the claim opens the chest of the sequence; once it is opened the chest starts again, and the claim is gone
            press(chest.Find("ClaimButton").GetComponent<Button>());
            GUIChestToOpen toOpen = GUIManager.Instance.getGUIDialogContent(GUIManager.EDialogs.ChestDialog).transform.Find("ChestToOpen").GetComponent<GUIChestToOpen>();
            Assert.True(TestGame.runUntil(() => toOpen.gameObject.activeSelf));
            Assert.Equal("Small chest", toOpen.transform.Find("CanvasGroup/ChestNameText").GetComponent<TextMeshProUGUI>().text);
            TestGame.frames(30);
            toOpen.onClickInOpen();
            TestGame.frames(300);
            Assert.Equal(1, chests.getSequenceIndex());
            Assert.False(chest.Find("ClaimButton").gameObject.activeSelf);
        }
    }

    //---------------------------------------------------------------------------------------------
    // Helpers

    // A player past the tutorial in the village, its dialog pages registered: the village HUD
    static Transform boot(TestGame game)
    {
        Assert.True(game.bootPastTheTutorial());
        Assert.True(TestGame.runUntil(() => GUIManager.Instance.getGUIDialogContent(GUIManager.EDialogs.ConfigDialog) != null));
        TestGame.frames(30);
        return GameObject.Find("VillageObjects/VillageHUD").transform;
    }

    static void press(Button button)
    {
        Assert.True(button.gameObject.activeInHierarchy && button.enabled && button.interactable, button.name + " is not pressable");
        button.onClick.Invoke();
        TestGame.frames(2);
    }
}
