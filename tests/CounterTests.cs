using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The village HUD's star chest panel and counters, made by the start program, from the booted village (main_player.json, a
// level-3 player past the tutorial): the chest's claim once its five stars are in, and the counters of the player's
// resources after a collect, with the builder counter's shortcut to the shop's builder offer.
public class CounterTests
{
    const int GOLD_MINE = 3;

    [Fact]
    public void fiveStarsWonBringTheStarChestsClaimWhichOpensTheChest()
    {
        using (TestGame game = new TestGame())
        {
            Transform chest = HudButtonTests.boot(game).Find("ChestButton");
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
            MapEditorTests.press(chest.Find("ClaimButton").GetComponent<Button>());
            GUIChestToOpen toOpen = GUIManager.Instance.getGUIDialogContent(GUIManager.EDialogs.ChestDialog).transform.Find("ChestToOpen").GetComponent<GUIChestToOpen>();
            Assert.True(TestGame.runUntil(() => toOpen.gameObject.activeSelf));
            Assert.Equal("Small chest", GuiTests.text(toOpen, "CanvasGroup/ChestNameText"));
            TestGame.frames(30);
            toOpen.onClickInOpen();
            TestGame.frames(300);
            Assert.Equal(1, chests.getSequenceIndex());
            Assert.False(chest.Find("ClaimButton").gameObject.activeSelf);
        }
    }

    [Fact]
    public void theCountersShowTheAmountsAndTheGoldCollectedAndTheBuilderShortcutOpensTheShopsBuilderOffer()
    {
        using (TestGame game = new TestGame())
        {
            Transform hud = HudButtonTests.boot(game);
            ResourceManager resources = DataPersistent.Instance.getMainPlayer().getResourceManager();

            // from the main player's load each counter shows its amount (stones and mana too: the player stores stones and
            // has a spell researched), the builders free of all, and no shield
            string[] counters = { "GoldCounter", "GemsCounter", "StonesCounter", "ManaCounter", "EnergyCounter", "PoblationCounter" };
            EResource[] kinds = { EResource.GOLD, EResource.GEMS, EResource.STONES, EResource.MANA, EResource.ENERGY, EResource.POBLATION };
            for (int i = 0; i < counters.Length; i++)
            {
                Assert.True(hud.Find(counters[i]).gameObject.activeSelf, counters[i] + " is hidden");
                Assert.Equal(resources.getCurrentValue(kinds[i]).ToString(), GuiTests.text(hud, counters[i] + "/Text"));
            }
            Assert.True(hud.Find("BackgroundMana").gameObject.activeSelf);
            Assert.Equal("2/2", GuiTests.text(hud, "BuilderCounter/Text"));
            Assert.Equal("No shield", GuiTests.text(hud, "ShieldCounter/Text"));

            // the gold mine's gold collected (a tap on it): the gold counter shows the new amount
            BuildingResource mine = (BuildingResource)EntityManager.Instance.getEntityFromID(GOLD_MINE);
            int gold = resources.getCurrentValue(EResource.GOLD), inMine = mine.getMainStorage().get();
            Assert.True(inMine > 0);
            Input.enqueueTap(Camera.main.WorldToScreenPoint(mine.getBlockingCenter()));
            TestGame.frames(6);
            Assert.Equal((gold + inMine).ToString(), GuiTests.text(hud, "GoldCounter/Text"));

            // the builder counter's shortcut opens the shop's treasure scrolled to the builder offer (the scroll's row is
            // given a width here, as nothing lays it out)
            GUIShopDialog shop = GUIManager.Instance.getGUIDialogContent<GUIShopDialog>(GUIManager.EDialogs.ShopDialog);
            ((RectTransform)shop.transform.Find("Scroll/Content")).sizeDelta = new Vector2(900f, 100f);
            MapEditorTests.press(hud.Find("BuilderCounter/AddBuilderSignal").GetComponent<Button>());
            TestGame.frames(20);
            Assert.True(shop.gameObject.activeSelf);
            Transform list = shop.transform.Find("Scroll/List");
            Transform offer = list.Find("Extra builder Shop");
            Assert.Equal("2/5", GuiTests.text(offer, "Content/Builders"));
            Assert.Equal((float)offer.GetSiblingIndex() / (list.childCount - 1), shop.transform.Find("Scroll").GetComponent<ScrollRect>().horizontalNormalizedPosition, 3);
            Assert.True(offer.GetSiblingIndex() > 0);
        }
    }
}
