using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The village HUD's buttons of their own classes, made by the start program, from the booted village (main_player.json, a
// level-3 player past the tutorial): the clan page (its level gating and badge), the achievements (their badge), and the
// star chest, the cards (attack station), the settings (the music switch), the card shop and the special offer, each pressed
// where a player presses it.
public class HudButtonTests
{
    [Fact]
    public void theClanButtonIsGreyAndSaysTheLevelUntilClansUnlockThenOpensTheClanPageWhereAClanIsCreated()
    {
        using (TestGame game = new TestGame())
        {
            Transform hud = boot(game);
            PlayerInfo info = DataPersistent.Instance.getMainPlayer().getPlayerInfo();
            Button button = hud.Find("ClanButton").GetComponent<Button>();
            Transform badge = button.GetComponent<GUIClanButton>()._notification;

            // level 2 (TID_UNLOCK_CLANS_BUTTON_SHOW_LEVEL): shown but grey, and a press tells the level clans open at
            info.setPlayerLevel(2);
            Assert.True(button.gameObject.activeSelf);
            Assert.Equal(Color.gray, button.GetComponent<Image>().color);
            Assert.False(badge.gameObject.activeSelf);
            MapEditorTests.press(button);
            Assert.Contains("Clans open at level 3.", alertMessages());
            Assert.False(GUIManager.Instance.getGUIDialogContent(GUIManager.EDialogs.ClanDialog).gameObject.activeSelf);

            // level 3 (TID_UNLOCK_CLANS_LEVEL): white, its badge pulses while the player has no clan; the page's create button
            info.setPlayerLevel(3);
            Assert.Equal(Color.white, button.GetComponent<Image>().color);
            Assert.True(badge.gameObject.activeSelf);
            MapEditorTests.press(button);
            GUIClanDialog clans = GUIManager.Instance.getGUIDialogContent<GUIClanDialog>(GUIManager.EDialogs.ClanDialog);
            Assert.True(clans.gameObject.activeSelf);
            clans.clickInCreateClan();
            TestGame.frames(2);
            Assert.True(GUIManager.Instance.getGUIDialogContent(GUIManager.EDialogs.CreateClanDialog).gameObject.activeSelf);
        }
    }

    [Fact]
    public void theAchievementsButtonCountsWhatWaitsToBeClaimedAndOpensTheAchievements()
    {
        using (TestGame game = new TestGame())
        {
            Transform hud = boot(game);
            Button button = hud.Find("AchievementsButton").GetComponent<Button>();
            Transform badge = button.transform.Find("NotificationBadge");
            Assert.True(badge.gameObject.activeSelf);
            Assert.Equal("1", badge.Find("NotificationText").GetComponent<TextMeshProUGUI>().text);

            MapEditorTests.press(button);
            GUIAchievementDialog dialog = GUIManager.Instance.getGUIDialogContent<GUIAchievementDialog>(GUIManager.EDialogs.AchievementDialog);
            Assert.True(dialog.gameObject.activeSelf);
            foreach (Transform row in dialog.transform.Find("Bot/Scroll/Content"))
                if (row.gameObject.activeSelf && row.Find("Name").GetComponent<TextMeshProUGUI>().text == "Upgrade the gold storage and the stone storage (2)")
                    row.GetComponent<GUIAchievementElement>().clickInClaim();
            Assert.False(badge.gameObject.activeSelf);
        }
    }

    [Fact]
    public void theChestCardsSettingsAndCardShopButtonsOpenTheirDialogsTheMusicSwitchMutesTheMusicAndTheOfferButtonStaysHidden()
    {
        using (TestGame game = new TestGame())
        {
            Transform hud = boot(game);

            // the star chest's panel: the daily chest's row of stars (none lit yet) over its bar instead of the claim, and its info
            Transform chest = hud.Find("ChestButton");
            Assert.True(chest.Find("Stars").gameObject.activeSelf);
            Assert.True(chest.Find("BarBG").gameObject.activeSelf);
            Assert.False(chest.Find("Stars/Stars01BG/Stars01").GetComponent<Image>().enabled);
            Assert.False(chest.Find("ClaimButton").gameObject.activeSelf);
            opens(chest.GetComponent<Button>(), GUIManager.EDialogs.ChestInfoDialog);

            // the cards: the player's attack station, its training cards
            GUIAttackStationDialog station = opens(hud.Find("CardsButton").GetComponent<Button>(), GUIManager.EDialogs.AttackStationDialog).GetComponent<GUIAttackStationDialog>();
            Assert.Equal(TID.TID_BUILDING_ATTACK_STATION, station.getEntity().getCommonModel().getTID());
            Assert.Contains(station.transform.Find("TrainTab").GetComponent<GUITrainTab>().getElements(), i => i.getModel().getTID() == TID.TID_FOOTMAN);

            // the settings: the village's music loops from the game's load on (AmbientEffect), and the music switch mutes it
            Assert.True(Locator.getEffectSys().hasAnyEffect("Village"));
            AudioSource music = System.Array.Find((SXSoundEffectComponent[])UnityEngine.Object.FindObjectsOfType(typeof(SXSoundEffectComponent)),
                c => c.State == EState.Running && c.Parent.EffectName == "Village").AudioSource;
            Assert.Equal("village", music.clip.name);
            Assert.True(music.loop);
            Assert.False(music.mute);
            opens(hud.Find("SettingsButton").GetComponent<Button>(), GUIManager.EDialogs.SettingsDialog).GetComponent<GUISettings>().clickInMusicButton();
            Assert.True(music.mute);

            // the card shop, from the level of the multiplayer attack (LEVEL_REQUIRED_TO_MULTIPLAYER_ATTACK, 2) on, with its chests
            Assert.Equal(3, opens(hud.Find("CardShopButton").GetComponent<Button>(), GUIManager.EDialogs.CardShopDialog).transform.Find("Chests").childCount);

            // the special offer comes as its own dialog: its button hides itself at each scene load
            Assert.False(hud.Find("OfferButton").gameObject.activeSelf);
        }
    }

    //---------------------------------------------------------------------------------------------
    // Helpers

    // A player past the tutorial in the village, its dialog pages registered: the village HUD
    internal static Transform boot(TestGame game)
    {
        Assert.True(game.bootPastTheTutorial());
        Assert.True(TestGame.runUntil(() => GUIManager.Instance.getGUIDialogContent(GUIManager.EDialogs.ConfigDialog) != null));
        TestGame.frames(30);
        return GameObject.Find("VillageObjects/VillageHUD").transform;
    }

    // The button pressed opens its dialog page (over the others closed first)
    static GUIDialogContent opens(Button button, GUIManager.EDialogs type)
    {
        GUIManager.Instance.hideAllDialogs();
        TestGame.frames(30);
        MapEditorTests.press(button);
        TestGame.frames(20);
        GUIDialogContent page = GUIManager.Instance.getGUIDialogContent(type);
        Assert.True(page.gameObject.activeSelf, type + " is not open");
        return page;
    }

    static System.Collections.Generic.List<string> alertMessages()
    {
        System.Collections.Generic.List<string> result = new System.Collections.Generic.List<string>();
        foreach (GUIAlertMessage message in UnityEngine.Object.FindObjectsOfType(typeof(GUIAlertMessage)))
            result.Add(message.transform.Find("Text").GetComponent<TextMeshProUGUI>().text);
        return result;
    }
}
