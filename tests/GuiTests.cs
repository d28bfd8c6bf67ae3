/*
 * Drives the village dialogs end to end through TestGame. Each test boots a player past the
 * tutorial, opens pages through GUIManager, clicks as the player would and steps frames so
 * animations and requests finish. It then reads labels by transform path, along with the player's
 * resources and a server log. The log is a list that the test server's Log callback fills under a
 * lock and that count reads under the same lock. Tests that need prepared history write a game
 * state file for the player's id before a reload or restart, and delete it in finally. The helpers
 * locate UI by child names and paths, so a renamed prefab child makes them fail at the lookup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SimpleJSON;
using TMPro;
using UnityEngine;
using Xunit;

// The village dialogs opened through GUIManager as the game does: settings, info, shop, battle log and defense alerts,
// achievements, chests and cards, level-up and promotion. Each test presses what the player would press and reads what the
// dialog shows, what the player has, and the server's answers (its log of the commands).
public class GuiTests
{
    //---------------------------------------------------------------------------------------------
    // Settings

    [Fact]
    public void settingsSwitchMusicAndSoundKeepTheChoiceAcrossAReloadAndChangeTheLanguage()
    {
        // Each test builds its own TestGame inside using, so it is disposed even when an assertion
        // throws partway through.
        using (TestGame game = new TestGame())
        {
            // The log is hooked before the boot, so requests the game sends from startup on all
            // reach the list that count reads.
            List<string> served = serverLog(game);
            GUIManager gm = bootToVillage(game);
            // A freshly booted player has music and sound effects on, and each click below toggles
            // one of them.
            Assert.True(Locator.getAudioSys().isAmbientOn());
            Assert.True(Locator.getAudioSys().isSFXOn());

            GUISettings settings = open<GUISettings>(gm, GUIManager.EDialogs.SettingsDialog);
            // buttonText reads the first text under the button object, which holds the localized
            // On/Off label.
            Assert.Equal("On", buttonText(settings, "TopButtons/Music/Button"));
            settings.clickInMusicButton();
            settings.clickInSoundEffectButton();
            Assert.False(Locator.getAudioSys().isAmbientOn());
            Assert.False(Locator.getAudioSys().isSFXOn());
            Assert.Equal("Off", buttonText(settings, "TopButtons/Music/Button"));
            // Turning each channel off stores a volume of "0". The default "?" makes a missing key
            // fail the check instead of matching.
            Assert.Equal("0", Singleton<SaveSys>.Instance.getString("MusicVolume", "?"));
            Assert.Equal("0", Singleton<SaveSys>.Instance.getString("SFXVolume", "?"));
            // Saves reach the server a few frames later. runUntil keeps stepping until at least
            // two savesys posts have answered 200, and more saves are allowed.
            Assert.True(TestGame.runUntil(() => count(served, "POST /savesys -> 200") >= 2));

            // the next start restores them from the saved values
            SingletonMono<GameApplication>.Instance.doReload();
            // The reload rebuilds the game from the stored values, so both channels must come up
            // off again without any click.
            Assert.True(TestGame.runStartFlow());
            Assert.False(Locator.getAudioSys().isAmbientOn());
            Assert.False(Locator.getAudioSys().isSFXOn());

            // a language chosen and confirmed changes the texts
            gm = readyGUI();
            settings = open<GUISettings>(gm, GUIManager.EDialogs.SettingsDialog);
            // Picking a language asks for a confirmation. The 20 frames let that dialog open
            // before Accept is pressed on it.
            settings.clickInSomeLanguageButton("FR");
            TestGame.frames(20);
            SingletonMono<BothGUIManager>.Instance.getConfirmationDialog().clickInAccept();
            Assert.Equal(GameInfo.Language.FR, SingletonMono<GameInfo>.Instance.gameLanguage);
            close(gm);
            // The page is closed and reopened so its texts are built again. The header and the Off
            // label must now be the French strings.
            settings = open<GUISettings>(gm, GUIManager.EDialogs.SettingsDialog);
            Assert.Equal("Paramètres", settings.getDialog().getHeaderText().text);
            Assert.Equal("Désactivé", buttonText(settings, "TopButtons/Music/Button"));
        }
    }

    // A confirmation whose cancel asks another question: the dialog hides, then comes back up in its place with the new one;
    // opened again halfway down its slide, it comes back up in its place too
    [Fact]
    public void aConfirmationWhoseCancelAsksAgainComesBackUpInPlace()
    {
        using (TestGame game = new TestGame())
        {
            bootToVillage(game);
            GUIConfirmationDialog dialog = SingletonMono<BothGUIManager>.Instance.getConfirmationDialog();
            dialog.transform.position = new Vector3(0f, 300f, 0f);   // off the origin, which a panel takes for no place kept
            GUIConfirmationDialogInfo again = new GUIConfirmationDialogInfo { headerText = TID.TID_DIALOG_CANCEL };
            // The cancel callback calls open with the second question while the dialog is still
            // handling the reject, so the reopen races the hide.
            dialog.open(new GUIConfirmationDialogInfo { headerText = TID.TID_DIALOG_CONFIRM, cancelMethod = () => dialog.open(again) });
            TestGame.frames(30);
            // The place is recorded after 30 frames, once the opening slide has settled; every
            // later check compares against it.
            Vector3 place = dialog.transform.position;
            dialog.clickInReject();
            TestGame.frames(60);
            // After the reject the reopen must win: the dialog is visible, not hiding, shows the
            // second header, sits back at its place and is fully opaque.
            Assert.True(dialog.isVisible() && !dialog.isHiding());
            Assert.Equal("Cancel", text(dialog, "Dialog/Header/Text/Text"));
            Assert.Equal(place, dialog.transform.position);
            Assert.Equal(1f, dialog.GetComponent<CanvasGroup>().alpha);

            // Only six frames pass after hide, so open is called while the dialog is partway down
            // its slide and faded.
            dialog.hide();
            TestGame.frames(6);
            dialog.open(again);
            TestGame.frames(60);
            Assert.Equal(place, dialog.transform.position);
            Assert.Equal(1f, dialog.GetComponent<CanvasGroup>().alpha);
        }
    }

    //---------------------------------------------------------------------------------------------
    // Info dialog

    [Fact]
    public void theInfoDialogShowsOneRowPerStatOfABuildingAUnitAndASpell()
    {
        using (TestGame game = new TestGame())
        {
            GUIManager gm = bootToVillage(game);
            // village() returns the main player's buildings, and Find takes the first town hall in
            // that list.
            Building townHall = village().Find(b => b.buildingModel.TID == TID.TID_BUILDING_TOWN_HALL);

            // Both the model and the placed building are passed, so the dialog shows that
            // building's level and stats.
            GUIInfoDataDialog info = open<GUIInfoDataDialog>(gm, GUIManager.EDialogs.InfoDataDialog, townHall.buildingModel, townHall);
            Dictionary<string, string> rows = infoRows(info);
            // The starting town hall is level 2, whose hitpoints and gold storage are both 2000.
            Assert.Equal("2000", rows["Hitpoints"]);
            Assert.Equal("2000", rows["Gold storage"]);
            Assert.Equal("Level 2", text(info, "LeftTop/LevelText"));
            Assert.Equal(townHall.buildingModel.getDescription(), text(info, "Bot/Description"));
            close(gm);

            // the attack station trains at normal speed: no change of the training time
            Building station = village().Find(b => b.buildingModel.TID == TID.TID_BUILDING_ATTACK_STATION);
            info = open<GUIInfoDataDialog>(gm, GUIManager.EDialogs.InfoDataDialog, station.buildingModel, station);
            // The row is still shown for a building with no change, with the value "0%".
            Assert.Equal("0%", infoRows(info)["Training time change"]);
            close(gm);

            UnitModel archer = BaseModel<UnitModel>.getByTID(TID.TID_ARCHER, 1);
            info = open<GUIInfoDataDialog>(gm, GUIManager.EDialogs.InfoDataDialog, archer);
            rows = infoRows(info);
            // The names are compared in order, so this checks both which stats a level-1 archer
            // shows and their order in the field list.
            Assert.Equal(new[] { "Hitpoints", "Damage per second", "Size", "Range", "Movement speed", "Favorite target" }, new List<string>(rows.Keys).ToArray());
            Assert.Equal(archer.Hitpoints.ToString(), rows["Hitpoints"]);
            Assert.Equal(archer.HousingSpace.ToString(), rows["Size"]);
            // The header only has to contain the unit's localized name, so Contains is used rather
            // than Equal.
            Assert.Contains(TextModel.findByNameAndReplaceLbs(archer.getNameTID()), info.getDialog().getHeaderText().text);
            close(gm);

            // Any first-level spell serves here. The test only needs some stat rows and none of
            // the building-only ones.
            SpellModel spell = BaseModel<SpellModel>.getAllExcelRowsFirstLevel()[0];
            info = open<GUIInfoDataDialog>(gm, GUIManager.EDialogs.InfoDataDialog, spell);
            rows = infoRows(info);
            Assert.NotEmpty(rows);
            Assert.DoesNotContain("Gold storage", rows.Keys);
        }
    }

    //---------------------------------------------------------------------------------------------
    // Shop

    [Fact]
    public void theShopSellsResourcesAndShieldsForGemsAndTheStoreAnswersUnpaid()
    {
        using (TestGame game = new TestGame())
        {
            List<string> served = serverLog(game);
            GUIManager gm = bootToVillage(game);
            // These are the main player's live objects, so reading them after each click shows the
            // effect of that click.
            ResourceManager resources = DataPersistent.Instance.getMainPlayer().getResourceManager();
            PlayerInfo playerInfo = DataPersistent.Instance.getMainPlayer().getPlayerInfo();

            GUIShop shop = open<GUIShop>(gm, GUIManager.EDialogs.Shop);
            // Choosing the treasure category opens a separate ShopDialog page, which is looked up
            // from the manager once frames have passed.
            shop.clickInCategory(GUIShop.TREASURE_CATEGORY);
            TestGame.frames(20);
            GUIShopDialog shopDialog = gm.getGUIDialogContent<GUIShopDialog>(GUIManager.EDialogs.ShopDialog);
            Assert.True(shopDialog.gameObject.activeSelf);

            // a tenth of the gold storage for gems
            int gems = resources.getCurrentValue(EResource.GEMS), gold = resources.getCurrentValue(EResource.GOLD);
            // Integer division: a gold maximum of 3000 gives a pack of 300, and any remainder is
            // dropped.
            int pack = resources.getMaxValue(EResource.GOLD) / 10;
            shopElement(shopDialog, "A bag of gold").click();
            Assert.Equal(gold + pack, resources.getCurrentValue(EResource.GOLD));
            // The expected price is GlobalsModel.getGemsForResource of the pack with false as its
            // second argument.
            Assert.Equal(gems - GlobalsModel.getGemsForResource(pack, false), resources.getCurrentValue(EResource.GEMS));
            // One purchase must send exactly one BuyResources command.
            Assert.True(TestGame.runUntil(() => count(served, "POST /cmd/BuyResources -> 200") == 1));

            // a shield, after the confirmation
            gems = resources.getCurrentValue(EResource.GEMS);
            // The shield asks for a confirmation first. Accept is pressed after 20 frames, once
            // that dialog is open.
            shopElement(shopDialog, "One-day shield").click();
            TestGame.frames(20);
            SingletonMono<BothGUIManager>.Instance.getConfirmationDialog().clickInAccept();
            // The one-day shield costs 100 gems.
            Assert.Equal(gems - 100, resources.getCurrentValue(EResource.GEMS));
            // The shield's end time minus now must fall within five seconds under a full day
            // (86400 s), which allows for the frames stepped since the purchase.
            Assert.InRange(playerInfo.getShieldCT() - SingletonMono<GlobalTimePlanner>.Instance.nowSecAsInt(), 24 * 3600 - 5, 24 * 3600);
            Assert.True(TestGame.runUntil(() => count(served, "POST /cmd/BuyShield -> 200") == 1));

            // the attack energy spent is refilled for gems
            EnergySystem energy = DataPersistent.Instance.getMainPlayer().getEnergySystem();
            // The spent energy shows up in the current value only after some frames, so runUntil
            // waits for max minus one.
            energy.spentEnergy();
            Assert.True(TestGame.runUntil(() => energy.getCurrent() == energy.getMax() - 1));
            // The shop is opened and its category chosen again before the refill element is looked
            // up on the same ShopDialog page.
            shop = open<GUIShop>(gm, GUIManager.EDialogs.Shop);
            shop.clickInCategory(GUIShop.TREASURE_CATEGORY);
            TestGame.frames(20);
            GUIShopElement refill = shopElement(shopDialog, "Attack energy");
            gems = resources.getCurrentValue(EResource.GEMS);
            // The refill's price is read from its element data and must be positive, so the gem
            // check below measures a real charge.
            int refillCost = (int)refill.getData().getCost();
            Assert.True(refillCost > 0);
            refill.click();
            // The refill puts energy back to its maximum and charges exactly that price.
            Assert.Equal(energy.getMax(), energy.getCurrent());
            Assert.Equal(gems - refillCost, resources.getCurrentValue(EResource.GEMS));
            Assert.True(TestGame.runUntil(() => count(served, "POST /cmd/FinishNowEnergy -> 200") == 1));
            close(gm);

            // a gem pack goes to the store, which answers unpaid: nothing is given
            shop = open<GUIShop>(gm, GUIManager.EDialogs.Shop);
            shop.clickInCategory(GUIShop.TREASURE_CATEGORY);
            TestGame.frames(20);
            gems = resources.getCurrentValue(EResource.GEMS);
            shopElement(shopDialog, "Bag of gems").click();
            TestGame.frames(20);
            // The store answers unpaid, so gems stay as they were and an alert with the failure
            // text is on screen.
            Assert.Equal(gems, resources.getCurrentValue(EResource.GEMS));
            Assert.Contains("The purchase did not go through.", alertMessages(gm));
        }
    }

    // Back home at zero attack energy a special offer starts (sent to the server); its pop-up opens at a village load once
    // its interval (an hour) has gone by, and its buy goes to the store, which answers unpaid.
    [Fact]
    public void atZeroEnergyASpecialOfferStartsItsPopUpOpensAnHourLaterAndItsBuyAnswersUnpaid()
    {
        using (TestGame game = new TestGame())
        {
            // The server's clock is saved here and put back in finally, so later tests in this
            // process get the real clock.
            Func<double> realClock = game.server.Clock;
            try
            {
                List<string> served = serverLog(game);
                GUIManager gm = bootToVillage(game);
                GlobalTimePlanner clock = SingletonMono<GlobalTimePlanner>.Instance;
                // The server now reads the game's planner, so moving the planner forward also
                // moves the server's time.
                game.server.Clock = () => clock.nowSec();
                EnergySystem energy = DataPersistent.Instance.getMainPlayer().getEnergySystem();
                // Five spends, each waited on until the energy system has its answer, take the
                // energy to zero before going home.
                for (int spent = 1; spent <= 5; spent++)
                {
                    energy.spentEnergy();
                    Assert.True(TestGame.runUntil(() => energy.bDataReceived));
                }
                // Coming home at zero energy starts the gem pack offer and sends one OfferEvent to
                // the server.
                goHome();
                Assert.Equal(TID.TID_GEMS_PACK_1_OFFER, ShopOffers.TID_OFFER_SHOWING);
                Assert.True(TestGame.runUntil(() => count(served, "POST /cmd/OfferEvent -> 200") == 1));
                // The offer has started, but its pop-up is not shown on this load.
                Assert.False(gm.getGUIDialogContent(GUIManager.EDialogs.OfferDialog).gameObject.activeSelf);

                // The planner is moved an hour ahead, so the offer's interval has passed by the
                // next village load.
                clock.startWithServerTimeSec(clock.nowSec() + 3600);
                goHome();
                GUIOffersDialog offer = gm.getGUIDialogContent<GUIOffersDialog>(GUIManager.EDialogs.OfferDialog);
                Assert.True(offer.gameObject.activeSelf);
                // The pop-up shows the offer's pack of 160 gems.
                Assert.Equal("160 gems", text(offer, "Top/Right/Packages/Gems/GemsText"));

                ResourceManager resources = DataPersistent.Instance.getMainPlayer().getResourceManager();
                int gems = resources.getCurrentValue(EResource.GEMS);
                // Like the shop's gem pack, the buy goes to the store, which answers unpaid, so
                // the gems are unchanged and the failure alert shows.
                offer.clickInBuy();
                TestGame.frames(20);
                Assert.Equal(gems, resources.getCurrentValue(EResource.GEMS));
                Assert.Contains("The purchase did not go through.", alertMessages(gm));
            }
            finally
            {
                game.server.Clock = realClock;
            }
        }
    }

    //---------------------------------------------------------------------------------------------
    // Battle log and defense alerts

    [Fact]
    public void defensesNotSeenAreAlertedAtTheStartAndTheBattleLogListsAttacksAndDefenses()
    {
        using (TestGame game = new TestGame())
        {
            List<string> served = serverLog(game);
            bootToVillage(game);
            // Replay times are set relative to the game's own clock, so "two hours ago" and "ten
            // minutes ago" match what the game sees.
            double now = SingletonMono<GlobalTimePlanner>.Instance.nowSec();
            string uid = Prot2D.Game.Client.GameClient.getID();
            // The saved state gets an attack two hours old that is already seen, and a defense ten
            // minutes old that is still to be alerted.
            string file = writeOwnGameState(uid, (JSONArray ry) =>
            {
                ry.Add(replayLog("attack1", uid, "Chief", "555", "Farmer", now - 7200, 3, 0.9f, Prot2D.Replay.ReplayLog.State.Seen));
                ry.Add(replayLog("defense1", "666", "Raider", uid, "Chief", now - 600, 2, 0.5f, Prot2D.Replay.ReplayLog.State.Alert));
            });
            try
            {
                // Reloading reads the file just written for this player's id.
                SingletonMono<GameApplication>.Instance.doReload();
                Assert.True(TestGame.runStartFlow());
                GUIManager gm = readyGUI();
                Prot2D.Replay.ReplaySys replays = DataPersistent.Instance.getMainPlayer().getReplaySys();

                // the alert opens by itself with the defense, the crowns it cost and the gold stolen
                GUIAlertBattleLog alert = gm.getGUIDialogContent<GUIAlertBattleLog>(GUIManager.EDialogs.AlertBattleLogDialog);
                Assert.True(TestGame.runUntil(() => alert.gameObject.activeSelf));
                // texts skips inactive labels, so the alert lists only the defense still in Alert
                // state and not the seen attack.
                Assert.Equal(new[] { "Raider" }, texts(alert.transform.Find("ListContainer/Scroll/List"), "PlayerNameText"));
                Assert.Equal(new[] { "Defeat" }, texts(alert.transform.Find("ListContainer/Scroll/List"), "BattleResult"));
                // Crowns lost in defenses come back as a negative change, and the label shows that
                // number with its sign.
                int crownsChange = replays.getCrownsLostInDefenderBattles();
                Assert.True(crownsChange < 0);
                Assert.Equal(crownsChange.ToString(), text(alert, "Crowns/Text"));
                alert.clickInOk();
                // OK moves every alerted replay out of the Alert state and reports that with one
                // SetReplaysState command.
                Assert.Equal(0, replays.getReplaysStateCount(Prot2D.Replay.ReplayLog.State.Alert));
                Assert.True(TestGame.runUntil(() => count(served, "POST /cmd/SetReplaysState -> 200") == 1));
                TestGame.frames(30);

                // the battle log opens on the defenses, which become seen, and the newest one is shown on the right
                GUIBattleLogDialog log = open<GUIBattleLogDialog>(gm, GUIManager.EDialogs.BattleLogDialog);
                // Opening the log marks the defense as seen too, which gives two Seen replays
                // counting the attack.
                Assert.Equal(new[] { "Raider" }, texts(log.transform.Find("Common/LeftContaint/ScrollDefense/List"), "PlayerNameText"));
                Assert.Equal("Raider", text(log, "Common/RightContaint/Data/PlayerName"));
                // The defense's damage of 0.5 is shown as 50%.
                Assert.Equal("50%", text(log, "Common/RightContaint/Data/DamageBg/DamagePercentage"));
                Assert.Equal(2, replays.getReplaysStateCount(Prot2D.Replay.ReplayLog.State.Seen));
                log.clickInAttackTab();
                Assert.Equal(new[] { "Farmer" }, texts(log.transform.Find("Common/LeftContaint/ScrollAttack/List"), "PlayerNameText"));
                Assert.Equal(new[] { "Victory" }, texts(log.transform.Find("Common/LeftContaint/ScrollAttack/List"), "BattleResult"));
                // The attack tab shows the 120 gold that replayLog writes into every replay.
                Assert.Equal("120", text(log, "Common/RightContaint/Data/Resources/GoldAmount"));
            }
            finally
            {
                // The file is deleted in finally, so later starts do not read this prepared
                // history.
                File.Delete(file);
            }
        }
    }

    //---------------------------------------------------------------------------------------------
    // Achievements

    [Fact]
    public void achievementsProgressByTriggersAndClaimingGivesTheirRewards()
    {
        using (TestGame game = new TestGame())
        {
            List<string> served = serverLog(game);
            GUIManager gm = bootToVillage(game);
            Player player = DataPersistent.Instance.getMainPlayer();
            ResourceManager resources = player.getResourceManager();

            GUIAchievementDialog dialog = open<GUIAchievementDialog>(gm, GUIManager.EDialogs.AchievementDialog);
            // The starting village already has both storages upgraded, so that achievement reads
            // 2/2 before any action.
            Assert.Equal("2/2", achievementRow(dialog, "Upgrade the gold storage and the stone storage (2)").Find("Progress/Text").GetComponent<TextMeshProUGUI>().text);
            Assert.Equal("0/300", achievementRow(dialog, "Collect 300 gold from your mines").Find("Progress/Text").GetComponent<TextMeshProUGUI>().text);
            close(gm);

            // collecting the gold mine fires the trigger of the daily achievement
            BuildingResource mine = (BuildingResource)village().Find(b => b.buildingModel.TID == TID.TID_BUILDING_GOLD_MINE);
            // One collection of the gold mine brings the daily achievement to 300/300.
            mine.collectResource();
            dialog = open<GUIAchievementDialog>(gm, GUIManager.EDialogs.AchievementDialog);
            Transform daily = achievementRow(dialog, "Collect 300 gold from your mines");
            Assert.Equal("300/300", daily.Find("Progress/Text").GetComponent<TextMeshProUGUI>().text);

            // the normal one gives its gems and is done
            int gems = resources.getCurrentValue(EResource.GEMS);
            achievementRow(dialog, "Upgrade the gold storage and the stone storage (2)").GetComponent<GUIAchievementElement>().clickInClaim();
            // Claiming the storage achievement gives 10 gems.
            Assert.Equal(gems + 10, resources.getCurrentValue(EResource.GEMS));
            // A claimed achievement no longer has a shown row. mustExist false makes
            // achievementRow return null rather than fail.
            Assert.Null(achievementRow(dialog, "Upgrade the gold storage and the stone storage (2)", false));
            // Its id is also kept in the ACHIEVEMENTS save string.
            Assert.Contains("TID_ACH_UPGRADE_STORAGES", Singleton<SaveSys>.Instance.getString("ACHIEVEMENTS", ""));
            Assert.True(TestGame.runUntil(() => count(served, "POST /cmd/ClaimAchievement -> 200") == 1));

            // the daily one gives the league's gold and stones, then waits for its cool-down
            int gold = resources.getCurrentValue(EResource.GOLD), stones = resources.getCurrentValue(EResource.STONES);
            daily = achievementRow(dialog, "Collect 300 gold from your mines");
            daily.GetComponent<GUIAchievementElement>().clickInClaim();
            LeaguesModel league = player.getLeagues().getCurrent();
            Assert.Equal(gold + league.BattleBonusGold, resources.getCurrentValue(EResource.GOLD));
            Assert.Equal(stones + league.BattleBonusStone, resources.getCurrentValue(EResource.STONES));
            Assert.True(TestGame.runUntil(() => count(served, "POST /cmd/ClaimDailyAchievement -> 200") == 1));
            daily = achievementRow(dialog, "Collect 300 gold from your mines");
            // Once claimed, the daily row hides its claim button and shows its cool-down instead.
            Assert.False(daily.Find("ClaimButton").gameObject.activeSelf);
            Assert.True(daily.Find("CoolDown").gameObject.activeSelf);
        }
    }

    //---------------------------------------------------------------------------------------------
    // Chests and cards

    [Fact]
    public void theCardShopSellsCardsForDustAndChestsForGems()
    {
        using (TestGame game = new TestGame())
        {
            List<string> served = serverLog(game);
            GUIManager gm = bootToVillage(game);
            Player player = DataPersistent.Instance.getMainPlayer();
            ResourceManager resources = player.getResourceManager();
            ChestCardSystem cards = player.getChestCardSystem();
            // The player starts with no dust, so buying a card needs dust bought with gems first.
            Assert.Equal(0, cards.getCurrentCards(TID.TID_MAGIC_DUST));

            GUIChestShop shop = open<GUIChestShop>(gm, GUIManager.EDialogs.CardShopDialog);
            // The three chests are listed small, medium, large, in hierarchy order.
            Assert.Equal(new[] { "Small chest", "Medium chest", "Large chest" }, texts(shop.transform.Find("Chests"), "ChestName"));

            // a card of the day's offers: the dust is missing, so gems buy it first
            GUIChestShopCardOffer offer = shop.transform.Find("Cards/List").GetChild(0).GetComponent<GUIChestShopCardOffer>();
            TID card = offer.getModel().getTID();
            int had = cards.getCurrentCards(card), gems = resources.getCurrentValue(EResource.GEMS);
            // A card's dust price is the MagicDustRefund of its rarity's quality row.
            int dustCost = BaseModel<CardQualityModel>.FindByName(offer.getModel().getRarity()).MagicDustRefund;
            shop.clickInShopItem(offer);
            GUIChestShopBuyingCards buying = shop.transform.Find("BuyingCards").GetComponent<GUIChestShopBuyingCards>();
            Assert.Equal(dustCost.ToString(), text(buying, "Buy1Button/AmountText"));
            buying.clickInBuyOneCards();
            TestGame.frames(20);
            // The confirmation is for buying the missing dust with gems. Accepting buys the dust,
            // spends it and adds the card, each with exactly one command.
            SingletonMono<BothGUIManager>.Instance.getConfirmationDialog().clickInAccept();
            Assert.Equal(had + 1, cards.getCurrentCards(card));
            Assert.Equal(0, cards.getCurrentCards(TID.TID_MAGIC_DUST));
            // The gems drop by gemsForMagicDust of the dust price, and the dust bought is all
            // spent.
            Assert.Equal(gems - resources.gemsForMagicDust(dustCost), resources.getCurrentValue(EResource.GEMS));
            Assert.True(TestGame.runUntil(() => count(served, "POST /cmd/BuyMagicDust -> 200") == 1
                && count(served, "POST /cmd/RemoveCards -> 200") == 1 && count(served, "POST /cmd/AddCards -> 200") == 1));

            // the medium chest is paid with gems and opened: its cards and dust are the player's
            GUIChestShopChest chest = shop.transform.Find("Chests/Chest02").GetComponent<GUIChestShopChest>();
            // Chest02 is the medium chest and must be one paid for with gems.
            Assert.Equal(EChestGetBy.BoughtGems, chest.getChestGetBy());
            shop.clickInChest(chest);
            GUIChestDialog chestDialog = gm.getGUIDialogContent<GUIChestDialog>(GUIManager.EDialogs.ChestDialog);
            GUIChestToOpen toOpen = chestDialog.transform.Find("ChestToOpen").GetComponent<GUIChestToOpen>();
            Assert.True(TestGame.runUntil(() => toOpen.gameObject.activeSelf));
            Assert.Equal("Medium chest", text(toOpen, "CanvasGroup/ChestNameText"));
            gems = resources.getCurrentValue(EResource.GEMS);
            int cardsBefore = countCards(cards);
            toOpen.onClickInOpenPayingGems();
            // a second tap while the chest fades out pays nothing more
            toOpen.onClickInOpenPayingGems();
            // Gems drop by a single GemCost, so the second tap charged nothing.
            Assert.Equal(gems - chest.getModel().GemCost, resources.getCurrentValue(EResource.GEMS));
            // The dust must be at least the chest's MagicDust, checked with >= rather than an
            // exact amount.
            Assert.True(cards.getCurrentCards(TID.TID_MAGIC_DUST) >= chest.getModel().MagicDust);
            Assert.True(countCards(cards) > cardsBefore);
            // AddCards now counts two: the card bought earlier and the chest's cards.
            Assert.True(TestGame.runUntil(() => count(served, "POST /cmd/BuyChest -> 200") == 1 && count(served, "POST /cmd/AddCards -> 200") == 2));

            // kinds of card that are as likely come alike: footmen and archers too few to level up are both ahead of
            // the earthquake (it can level up), and small chests of one common kind bring either
            HashSet<TID> alone = new HashSet<TID>();
            // Each round resets footmen to 3 and archers to 0 before opening a gem-bought small
            // chest. Across twenty rounds both kinds must turn up alone, and no other kind may.
            for (int i = 0; i < 20; i++)
            {
                cards.setCardsAmount(TID.TID_FOOTMAN, 3);
                cards.setCardsAmount(TID.TID_ARCHER, 0);
                ChestProperties small = new ChestProperties { getBy = EChestGetBy.BoughtGems, chestSize = "Small" };
                cards.openChest(small, true);
                // Only a first group that exists and holds a single kind is recorded.
                if (small.cardsChoosen[0] != null && small.cardsChoosen[0].units.Count == 1) alone.Add(small.cardsChoosen[0].units[0].getTID());
            }
            Assert.Equal(new HashSet<TID> { TID.TID_FOOTMAN, TID.TID_ARCHER }, alone);
        }
    }

    [Fact]
    public void theDailyStarChestOpensOnceItsStarsAreInAndStartsAgain()
    {
        using (TestGame game = new TestGame())
        {
            List<string> served = serverLog(game);
            GUIManager gm = bootToVillage(game);
            Player player = DataPersistent.Instance.getMainPlayer();
            EvtaDor.Chests.ChestsController chests = player.getSingleChestController();
            EvtaDor.Chests.QualityChest daily = chests.getQualityChest(ChestSequenceQuality.dailyChest);
            ChestCardSystem cards = player.getChestCardSystem();

            // not ready: the claim does nothing
            chests.open(ChestSequenceQuality.dailyChest);
            Assert.False(gm.getGUIDialogContent(GUIManager.EDialogs.ChestDialog).gameObject.activeSelf);

            // Adding TRIGGER_VALUE stars makes the chest ready.
            chests.addValue(ChestSequenceQuality.dailyChest, EvtaDor.Chests.ChestsController.TRIGGER_VALUE);
            Assert.True(daily.isReady());
            chests.open(ChestSequenceQuality.dailyChest);
            GUIChestDialog chestDialog = gm.getGUIDialogContent<GUIChestDialog>(GUIManager.EDialogs.ChestDialog);
            GUIChestToOpen toOpen = chestDialog.transform.Find("ChestToOpen").GetComponent<GUIChestToOpen>();
            // the roulette runs, then the chest of the sequence waits to be opened
            Assert.True(TestGame.runUntil(() => toOpen.gameObject.activeSelf));
            Assert.Equal("Small chest", text(toOpen, "CanvasGroup/ChestNameText"));
            // The chest waits 30 more frames before the tap.
            TestGame.frames(30);
            int cardsBefore = countCards(cards);
            // the opening shows each new card with its effect, logging no error
            Assert.Empty(TestGame.logsDuring(() => { toOpen.onClickInOpen(); TestGame.frames(300); }, LogType.Exception, LogType.Error));

            // Opening moves the sequence on to index 1 and empties the chest's stars.
            Assert.Equal(1, chests.getSequenceIndex());
            Assert.False(daily.isReady());
            Assert.Equal(0, daily.getValue());
            Assert.True(countCards(cards) > cardsBefore);
            Assert.True(cards.getCurrentCards(TID.TID_MAGIC_DUST) > 0);
            Assert.True(TestGame.runUntil(() => count(served, "POST /cmd/AddCards -> 200") == 1
                && count(served, "POST /cmd/ChestsQuality -> 200") == 2));

            // the claimed chest is active again at once: the next star counts
            chests.addValue(ChestSequenceQuality.dailyChest, 1);
            // One more star counts at once, with no wait before the next cycle.
            Assert.Equal(1, daily.getValue());

            // a chest's qualities ask for no more kinds of card than there are: the rest go a quality down, where there is one
            ChestProperties asked = new ChestProperties { unitsCardsAndRemaining = new Dictionary<string, List<ChestPropertiesCardsAndRemaining>>() };
            foreach (EvtaDor.Quality.EQuality quality in new[] { EvtaDor.Quality.EQuality.Common, EvtaDor.Quality.EQuality.Rare, EvtaDor.Quality.EQuality.Epic, EvtaDor.Quality.EQuality.Legendary })
                asked.unitsCardsAndRemaining[quality.ToString()] = new List<ChestPropertiesCardsAndRemaining> { new ChestPropertiesCardsAndRemaining() };
            // Common asks for 2 kinds and Epic for 3, more than the one entry each quality has.
            asked.itemsQualities[0] = new ChestPropertiesItemsQualities(EvtaDor.Quality.EQuality.Common, 2, 6);
            asked.itemsQualities[2] = new ChestPropertiesItemsQualities(EvtaDor.Quality.EQuality.Epic, 3, 3);
            cards.calculateChestItemsQualitiesSecurityChecking(asked);
            // The check brings both down to 1, the number of card entries at their quality.
            Assert.Equal(1, asked.itemsQualities[0].numberTypeCards);
            Assert.Equal(1, asked.itemsQualities[2].numberTypeCards);
        }
    }

    //---------------------------------------------------------------------------------------------
    // Level-up and promotion

    [Fact]
    public void aLevelUpIsShownAndDefensesThatRaiseTheLeagueShowThePromotionFirst()
    {
        using (TestGame game = new TestGame())
        {
            List<string> served = serverLog(game);
            bootToVillage(game);
            Player player = DataPersistent.Instance.getMainPlayer();

            // experience past the level's maximum: the level-up notice shows the new level, then fades
            GUILevelUpDialog levelUp = bothGUI<GUILevelUpDialog>("LevelUpDialog");
            Assert.False(levelUp.isVisible());
            int level = player.getPlayerInfo().getPlayerLevel();
            // The current level's MaxExp is added as experience, which the asserts expect to raise
            // the level by exactly one.
            player.getResourceManager().modifyCurrentValue(EResource.EXPERIENCE, BaseModel<PowerLevelExperienceModel>.FindByName(level.ToString()).MaxExp);
            Assert.Equal(level + 1, player.getPlayerInfo().getPlayerLevel());
            Assert.True(levelUp.isVisible());
            Assert.Equal((level + 1).ToString(), text(levelUp, "Dialog/Content/Image/LevelText"));
            CanvasGroup fade = levelUp.GetComponent<CanvasGroup>();
            // The notice first fades fully in, then fully out, each within its runUntil limit.
            Assert.True(TestGame.runUntil(() => fade.alpha == 1f, 2));
            Assert.True(TestGame.runUntil(() => fade.alpha == 0f, 5));

            // two lost attacks on the village gave it crowns enough for the next league level; the game starts cold
            double now = SingletonMono<GlobalTimePlanner>.Instance.nowSec();
            string uid = Prot2D.Game.Client.GameClient.getID();
            string file = writeOwnGameState(uid, (JSONArray ry) =>
            {
                // Both defenses were lost by the attackers with 0 stars, and carry attacker crowns
                // 500 and defender crowns 100.
                ry.Add(replayLog("defense1", "666", "Raider", uid, "Chief", now - 900, 0, 0.1f, Prot2D.Replay.ReplayLog.State.Alert, 500, 100));
                ry.Add(replayLog("defense2", "667", "Rogue", uid, "Chief", now - 600, 0, 0.2f, Prot2D.Replay.ReplayLog.State.Alert, 500, 100));
            });
            try
            {
                // restart starts the game cold instead of reloading it, and must succeed.
                Assert.True(game.restart());
                GUIManager gm = readyGUI();
                // The player is looked up again after the restart before its replays are read.
                player = DataPersistent.Instance.getMainPlayer();
                Assert.True(player.getReplaySys().getCrownsLostInDefenderBattles() > 20);

                // The promotion dialog is looked up by name among the other GUIs.
                GUIPromotionDialog promotion = (GUIPromotionDialog)SingletonMono<BothGUIManager>.Instance.getOtherGUIByName("PromotionDialogOLD");
                Assert.True(TestGame.runUntil(() => promotion.isVisible()));
                Assert.Equal("Promoted!", text(promotion, "Dialog/Content/ComplexScreen/HeaderText"));
                Assert.Equal("Wood League II", text(promotion, "Dialog/Content/ComplexScreen/LeagueNameText"));
                Assert.Equal(player.getLeagues().getCurrent().BronzeBountyRewardGoldFood.ToString(), text(promotion, "Dialog/Content/ComplexScreen/BattleBonus/Gold/AmountText"));
                GUIAlertBattleLog alert = gm.getGUIDialogContent<GUIAlertBattleLog>(GUIManager.EDialogs.AlertBattleLogDialog);
                // While the promotion shows, the defense alert is held back.
                Assert.False(alert.gameObject.activeSelf);

                // its OK leads on to the alert of the defenses
                promotion.clickInOk();
                Assert.True(TestGame.runUntil(() => alert.gameObject.activeSelf && !promotion.isVisible()));
                // The alert lists the newest defense first: Rogue, ten minutes ago, before Raider,
                // fifteen minutes ago.
                Assert.Equal(new[] { "Rogue", "Raider" }, texts(alert.transform.Find("ListContainer/Scroll/List"), "PlayerNameText"));
                alert.clickInOk();
                Assert.Equal(0, player.getReplaySys().getReplaysStateCount(Prot2D.Replay.ReplayLog.State.Alert));
                Assert.True(TestGame.runUntil(() => count(served, "POST /cmd/SetReplaysState -> 200") == 1));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }

    //---------------------------------------------------------------------------------------------
    // Helpers

    static List<string> serverLog(TestGame game)
    {
        // Setting Log replaces any earlier callback. The list itself is the lock, and count takes
        // the same one.
        List<string> served = new List<string>();
        game.server.Log = line => { lock (served) served.Add(line); };
        return served;
    }

    static int count(List<string> served, string line)
    {
        // Only lines that match exactly are counted, such as "POST /cmd/BuyShield -> 200".
        lock (served) return served.FindAll(l => l == line).Count;
    }

    // A player past the tutorial (kept on the device) starts in the village.
    static GUIManager bootToVillage(TestGame game)
    {
        // The boot must succeed before any page is looked for.
        Assert.True(game.bootPastTheTutorial());
        return readyGUI();
    }

    // The dialog pages register over the first frames of the village.
    internal static GUIManager readyGUI()
    {
        GUIManager gm = SingletonMono<GUIManager>.Instance;
        // The ConfigDialog page is taken as the sign that registration has begun. Thirty more
        // frames let the remaining pages come in.
        Assert.True(TestGame.runUntil(() => gm.getGUIDialogContent(GUIManager.EDialogs.ConfigDialog) != null));
        TestGame.frames(30);
        return gm;
    }

    // The home button: the player's village loads again.
    static void goHome()
    {
        SingletonMono<SceneManager>.Instance.clickInGoHome();
        // The wait ends once no scene is loading and the village is the loaded scene, within a
        // limit of 20.
        Assert.True(TestGame.runUntil(() => !SingletonMono<SceneManager>.Instance.isLoadingScene() && SingletonMono<SceneManager>.Instance.isVillage(), 20));
        TestGame.frames(30);
    }

    static List<Building> village()
    {
        // These are the main player's buildings, as returned by getEntitties.
        return DataPersistent.Instance.getMainPlayer().getEntitties().getBuildings();
    }

    static T open<T>(GUIManager gm, GUIManager.EDialogs type, ICommonModel model = null, BattleMapGameEntity entity = null) where T : GUIDialogContent
    {
        // openDialog must report success. The page is expected to be active 20 frames later.
        Assert.True(gm.openDialog(type, model, entity));
        TestGame.frames(20);
        T page = gm.getGUIDialogContent<T>(type);
        Assert.True(page.gameObject.activeSelf);
        return page;
    }

    static void close(GUIManager gm)
    {
        // Every dialog is hidden, and 30 frames let the hiding animations finish before the next
        // open.
        gm.hideAllDialogs();
        TestGame.frames(30);
    }

    internal static string text(Component root, string path)
    {
        // Find returns null on a wrong path, and NotNull turns that into a clear assertion
        // failure.
        Transform t = root.transform.Find(path);
        Assert.NotNull(t);
        return t.GetComponent<TextMeshProUGUI>().text;
    }

    static string buttonText(Component root, string path)
    {
        // The first text found under the button object is its label.
        return root.transform.Find(path).GetComponentInChildren<TextMeshProUGUI>().text;
    }

    // The texts of the named label in each shown child of a list, in order.
    static string[] texts(Transform list, string label)
    {
        List<string> result = new List<string>();
        // GetComponentsInChildren leaves inactive objects out by default, so hidden rows are
        // skipped and the rest come in hierarchy order.
        foreach (TextMeshProUGUI t in list.GetComponentsInChildren<TextMeshProUGUI>())
        {
            if (t.name == label)
            {
                result.Add(t.text);
            }
        }
        return result.ToArray();
    }

    // Each shown stat row of the info dialog: its name and its amount.
    static Dictionary<string, string> infoRows(GUIInfoDataDialog info)
    {
        Dictionary<string, string> rows = new Dictionary<string, string>();
        // Inactive fields are skipped. A later field with the same name overwrites the earlier
        // row.
        foreach (GUIInfoDataField field in info.transform.Find("RightTop/Fields").GetComponentsInChildren<GUIInfoDataField>())
        {
            string name = null, amount = null;
            foreach (TextMeshProUGUI t in field.GetComponentsInChildren<TextMeshProUGUI>())
            {
                if (t.name == "FieldText") name = t.text;
                if (t.name == "FieldAmount") amount = t.text;
            }
            rows[name] = amount;
        }
        return rows;
    }

    static GUIShopElement shopElement(GUIShopDialog dialog, string name)
    {
        foreach (GUIShopElement element in dialog.GetComponentsInChildren<GUIShopElement>())
        {
            // Element objects are named after their item with " Shop" added. When none matches,
            // the helper throws and names the item.
            if (element.name == name + " Shop")
            {
                return element;
            }
        }
        throw new Exception("no shop element " + name);
    }

    static List<string> alertMessages(GUIManager gm)
    {
        List<string> result = new List<string>();
        // FindObjectsOfType returns active objects only, so only alerts on screen now are read.
        foreach (GUIAlertMessage message in UnityEngine.Object.FindObjectsOfType(typeof(GUIAlertMessage)))
        {
            result.Add(message.transform.Find("Text").GetComponent<TextMeshProUGUI>().text);
        }
        return result;
    }

    static Transform achievementRow(GUIAchievementDialog dialog, string name, bool mustExist = true)
    {
        // Enumerating a Transform visits its direct children, so only rows in the content list are
        // checked.
        foreach (Transform row in dialog.transform.Find("Bot/Scroll/Content"))
        {
            if (row.gameObject.activeSelf && row.Find("Name").GetComponent<TextMeshProUGUI>().text == name)
            {
                return row;
            }
        }
        // When the row must exist the test fails with its name, otherwise null is returned.
        Assert.False(mustExist, "no achievement row " + name);
        return null;
    }

    // The cards the player holds, dust left out.
    static int countCards(ChestCardSystem cards)
    {
        int total = 0;
        // Cards are summed over first-level unit and spell rows, so dust never enters the total.
        foreach (UnitModel unit in BaseModel<UnitModel>.getAllExcelRowsFirstLevel()) total += cards.getCurrentCards(unit.TID);
        foreach (SpellModel spell in BaseModel<SpellModel>.getAllExcelRowsFirstLevel()) total += cards.getCurrentCards(spell.TID);
        return total;
    }

    static T bothGUI<T>(string name) where T : Component
    {
        GUIManager gm = SingletonMono<GUIManager>.Instance;
        Transform t = gm.transform.Find("BothGUIManager/" + name) ?? gm.transform.Find("BothGUI/" + name);
        Assert.NotNull(t);
        return t.GetComponent<T>();
    }

    // The player's own game state (the village every account starts from) with these replays, read at the next start.
    internal static string writeOwnGameState(string uid, Action<JSONArray> addReplays)
    {
        // The template is the start state that every account shares, kept under streaming assets.
        string dir = Path.Combine(Application.streamingAssetsPath, "level", "gamestates");
        JSONNode state = JSON.Parse(File.ReadAllText(Path.Combine(dir, "main_player.json")));
        // The player id and the replay list are swapped in, and the result is saved as <uid>.json
        // for the next start to read.
        state["pi"]["pid"] = uid;
        JSONArray ry = new JSONArray();
        addReplays(ry);
        state["ry"] = ry;
        string file = Path.Combine(dir, uid + ".json");
        File.WriteAllText(file, state.ToString());
        // The path is returned so the caller can delete the file in finally.
        return file;
    }

    internal static JSONNode replayLog(string id, string attacker, string attackerName, string defender, string defenderName, double completed,
        int stars, float damage, Prot2D.Replay.ReplayLog.State state, int attackerCrowns = 130, int defenderCrowns = 120)
    {
        JSONNode log = JSON.Parse("{}");
        log["i"] = id;
        // Each replay expires a week after it ends: 7 × 86400 = 604800 seconds later.
        log["ex"] = (completed + 7 * 86400).ToString();
        log["s"] = ((int)state).ToString();
        JSONNode atk = log["ai"]["pi"];
        // Attacker fields go under ai.pi and defender fields under dgs.pi, with level, trophies
        // and town hall level fixed.
        atk["pid"] = attacker; atk["pn"] = attackerName; atk["l"] = "4"; atk["cr"] = attackerCrowns.ToString(); atk["tl"] = "3"; atk["t"] = "70000";
        JSONNode def = log["dgs"]["pi"];
        def["pid"] = defender; def["pn"] = defenderName; def["l"] = "3"; def["cr"] = defenderCrowns.ToString(); def["tl"] = "3"; def["t"] = "70000";
        // The battle starts 180 seconds before it ends, so it lasts three minutes.
        log["bi"]["ts"]["st"] = (completed - 180).ToString();
        log["bi"]["ts"]["ct"] = completed.ToString();
        // Every replay carries 120 gold and no food or stones.
        log["bi"]["r"]["g"] = "120";
        log["bi"]["r"]["f"] = "0";
        log["bi"]["r"]["s"] = "0";
        // The invariant culture keeps the decimal point regardless of the machine's locale, so
        // 0.5f is always written as "0.50".
        log["bi"]["d"] = damage.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
        log["bi"]["s"] = stars.ToString();
        // one footman deployed: command, tid, level, cell x, cell y, army camp level, frame
        log["bi"]["sq"] = JSON.Parse("[\"1\",\"90000\",\"1\",\"10\",\"10\",\"1\",\"5\"]");
        return log;
    }
}
