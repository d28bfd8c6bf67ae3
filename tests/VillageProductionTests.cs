/*
 * Drives the booted village's production through the same input paths a player uses, and checks
 * both the game state and the commands the server answered. Each test calls start, which boots
 * past the tutorial, routes the server's log lines into the served queue and waits for the dialog
 * pages to register. answered and count then search that queue for a command's 200 line. Buildings
 * are fetched by fixed entity id, selected and operated with tap and pressButton, and their
 * dialogs are read through page. Drags are played as the begin, enter, drop and end calls of
 * Unity's event interfaces, and fastForward runs timed work on at one second a frame.
 */
using System;
using System.Collections.Concurrent;
using EvtaDor.Production;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

// The village's production from the booted village (main_player.json, the tutorial done), pressed where a player
// presses: collecting, training in the attack station, mana in the spell house, research, the army set-up.
public class VillageProductionTests
{
    /// <summary>
    /// Entity ids of the saved village's buildings, used with entity&lt;T&gt;. ATTACK_STATION also
    /// serves as the key for the unit production manager, so production is looked up by the same id
    /// as the building.
    /// </summary>
    const int GOLD_STORAGE = 2, GOLD_MINE = 3, ATTACK_STATION = 6, ARMY_CAMP = 7, SPELL_HOUSE = 8, RESEARCH_LAB = 9, SUPPORT_CAMP = 11, HERO_ALTAR = 12;

    // The commands the server has answered, as its log writes them ("POST /cmd/<name> -> <status>").
    readonly ConcurrentQueue<string> served = new ConcurrentQueue<string>();

    /// <summary>
    /// Every test opens its game here and disposes it through using; xUnit makes a new class
    /// instance per test, so served starts empty each time.
    /// </summary>
    TestGame start()
    {
        TestGame game = new TestGame();
        // The server's log is appended from its side while the tests read it, hence the concurrent
        // queue.
        game.server.Log = line => served.Enqueue(line);
        // The expected starting values in the tests below (2000 gold, 15 of 20 housing, 5 mana)
        // hold only for a village booted past the tutorial.
        Assert.True(game.bootPastTheTutorial());
        // the dialog pages register over the first frames
        Assert.True(TestGame.runUntil(() => GUIManager.Instance._dialogManager.hasDialog(GUIManager.EDialogs.AttackStationDialog)
            && GUIManager.Instance._dialogManager.hasDialog(GUIManager.EDialogs.ResearchLabDialog)
            && GUIManager.Instance._dialogManager.hasDialog(GUIManager.EDialogs.UpgradeDataDialog)));
        // The extra frames let the freshly registered pages settle before the first tap.
        TestGame.frames(10);
        return game;
    }

    bool answered(string cmd)
    {
        return count(cmd) > 0;
    }

    /// <summary>
    /// Only exact "-&gt; 200" lines are counted, so a command the server rejected does not count as
    /// answered. Enumerating a ConcurrentQueue reads a snapshot, so lines logged mid-count are seen
    /// on the next call, which is why callers poll through runUntil.
    /// </summary>
    int count(string cmd)
    {
        int n = 0;
        foreach (string line in served)
            if (line == "POST /cmd/" + cmd + " -> 200") n++;
        return n;
    }

    static Player player() { return DataPersistent.Instance.getMainPlayer(); }

    static ResourceManager resources() { return player().getResourceManager(); }

    /// <summary>
    /// A cast rather than as: an id that belongs to another kind of entity fails right here with
    /// InvalidCastException.
    /// </summary>
    static T entity<T>(int id) where T : BattleMapGameEntity { return (T)EntityManager.Instance.getEntityFromID(id); }

    // A tap on the building
    static void tap(BattleMapGameEntity building)
    {
        // The tap lands at the screen point of the building's blocking center, as seen by the main
        // camera, and six frames let the touch be handled.
        Input.enqueueTap(Camera.main.WorldToScreenPoint(building.getBlockingCenter()));
        TestGame.frames(6);
    }

    // A tap on the building selects it and shows its buttons; then one of them is pressed
    static void pressButton(BattleMapGameEntity building, GUIBuildingButtonsManager.TYPE_BUTTON type)
    {
        // The tap is skipped when the building is already selected, so repeated presses on the
        // same building go straight to its shown buttons.
        if (TouchController.Instance.getTouchOnBattleMapEntity().getBuildingSelect() != building)
            tap(building);
        Assert.True(TouchController.Instance.getTouchOnBattleMapEntity().getBuildingSelect() == building, building.name + " is not selected");
        // Array.Find returns null when no shown button has the type; the next assert then names
        // the missing button and building.
        GUIBuildingButton button = Array.Find(GUIManager.Instance.getGUIBuildingButtons().GetComponentsInChildren<GUIBuildingButton>(), b => b.getTypeButton() == type);
        Assert.True(button != null, type + " is not shown for " + building.name);
        // The button's onClick listeners are invoked directly; two frames follow so the dialog it
        // opens can activate before page checks it.
        button.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        TestGame.frames(2);
    }

    static T page<T>(GUIManager.EDialogs type) where T : Component
    {
        T page = GUIManager.Instance.getGUIDialogContent<T>(type);
        // A page that exists but is inactive fails here, so page also proves the press opened the
        // dialog.
        Assert.True(page.gameObject.activeInHierarchy, type + " is not open");
        return page;
    }

    static void click(GUIHoldElement element)
    {
        // Only the click handler is called, with an event data that has no event system, and no
        // frames follow; callers run frames where the result needs them.
        element.OnPointerClick(new PointerEventData(null));
    }

    // A drag from the element onto the drop place, released there
    static void dragOnto(IBeginDragHandler from, IEndDragHandler release, GUISpellSlot to)
    {
        // One event data object is shared by all four calls, as in a real drag. OnDrop comes
        // before OnEndDrag, the order Unity's event system uses on release.
        PointerEventData data = new PointerEventData(null);
        from.OnBeginDrag(data);
        to.OnPointerEnter(data);
        to.OnDrop(data);
        release.OnEndDrag(data);
        TestGame.frames(2);
    }

    // The confirmation dialog's accept
    static void acceptConfirmation()
    {
        // Waits until the dialog is shown and not in its hiding state, so the accept is pressed on
        // an open dialog.
        Assert.True(TestGame.runUntil(() => BothGUIManager.Instance.getConfirmationDialog().isVisible() && !BothGUIManager.Instance.getConfirmationDialog().isHiding(), 3));
        // If this hierarchy path is renamed, Find returns null and the GetComponent call throws.
        BothGUIManager.Instance.getConfirmationDialog().transform.Find("Dialog/Content/TwoButtons/ButtonAccept").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        TestGame.frames(2);
    }

    // Runs the game's clock on by seconds, a second a frame.
    static void fastForward(int seconds)
    {
        // With deltaTime at 1, N frames advance the clock by N seconds. The finally restores the
        // old step even when a frame throws, so later code does not run on one-second frames.
        float frame = EngineLoop.deltaTime;
        EngineLoop.deltaTime = 1f;
        try { TestGame.frames(seconds); }
        finally { EngineLoop.deltaTime = frame; }
    }

    //---------------------------------------------------------------------------------------------
    // Collect from a collector

    [Fact]
    public void tappingTheGoldMineCollectsIntoTheStoragesAndTellsTheServer()
    {
        using (TestGame game = start())
        {
            BuildingResource mine = entity<BuildingResource>(GOLD_MINE);
            BuildingResource storage = entity<BuildingResource>(GOLD_STORAGE);
            int inMine = mine.getMainStorage().get();
            // A range rather than an exact value, because the mine may have produced a little
            // since the save before the read.
            Assert.InRange(inMine, 300, 310);   // the volume the village was saved with
            Assert.Equal(2000, resources().getCurrentValue(EResource.GOLD));

            // The collect happens in the tap's own frames, so the checks below need no further
            // waiting; only the server's answer is polled.
            tap(mine);   // a tap on its signal collects, and selects nothing
            Assert.Null(TouchController.Instance.getTouchOnBattleMapEntity().getBuildingSelect());

            // For example, with 305 in the mine the gold goes from 2000 to 2305 and the mine drops
            // to 0.
            Assert.Equal(2000 + inMine, resources().getCurrentValue(EResource.GOLD));
            Assert.Equal(0, mine.getMainStorage().get());
            Assert.Equal(2000 + inMine, storage.getStorage(EResource.GOLD).get());   // the only gold storage holds it all
            Assert.True(TestGame.runUntil(() => answered("CollectResources")));
        }
    }

    // The gold goes in up to the storages' capacity (town hall and storage); the rest stays in the mine.
    [Fact]
    public void whatTheStoragesCannotTakeStaysInTheCollector()
    {
        using (TestGame game = start())
        {
            BuildingResource mine = entity<BuildingResource>(GOLD_MINE);
            // The cap is the town hall's 2000 plus the storage's 3000.
            Assert.Equal(2000 + 3000, resources().getMaxValue(EResource.GOLD));
            // Leaves room for exactly 100, so the tap moves only 100 out of the mine; with 305 in
            // it, 205 stay behind.
            resources().setCurrentValue(EResource.GOLD, 5000 - 100);
            int inMine = mine.getMainStorage().get();

            tap(mine);

            Assert.Equal(5000, resources().getCurrentValue(EResource.GOLD));
            Assert.Equal(inMine - 100, mine.getMainStorage().get());
            Assert.True(TestGame.runUntil(() => answered("CollectResources")));
        }
    }

    //---------------------------------------------------------------------------------------------
    // Train units in the attack station

    [Fact]
    public void trainingFillsTheArmyCampsAndTheNextUnitWaitsForRoom()
    {
        using (TestGame game = start())
        {
            AttackStation station = entity<AttackStation>(ATTACK_STATION);
            // Housing is 15 of 20 before training, so five one-space footmen fill it.
            Assert.Equal(15, resources().getCurrentValue(EResource.POBLATION));
            Assert.Equal(20, resources().getMaxValue(EResource.POBLATION));

            pressButton(station, GUIBuildingButtonsManager.TYPE_BUTTON.ATTACK_STATION);
            GUIAttackStationDialog dialog = page<GUIAttackStationDialog>(GUIManager.EDialogs.AttackStationDialog);
            Assert.Same(station, dialog.getEntity());
            GUITrainTab tab = dialog.transform.Find("TrainTab").GetComponent<GUITrainTab>();
            GUIAttackStationItem footman = tab.getElements().Find(i => i.getModel().getTID() == TID.TID_FOOTMAN);

            // Each click queues one footman and gets a frame to start it; six clicks mean six
            // TrainUnit commands.
            for (int i = 0; i < 6; i++)
            {
                click(footman.GetComponent<GUIHoldElement>());
                TestGame.frames(1);
            }

            // five fit (one housing space each), the sixth waits in the station
            Assert.Equal(20, resources().getCurrentValue(EResource.POBLATION));
            // 15 existing plus 5 trained gives 20; the sixth footman is held in the paused
            // production instead of joining.
            Assert.Equal(20, player().getAttackSys().getTotalArmyCount());
            UnitProduction waiting = (UnitProduction)UnitProductionManager.Instance.getProduction(ATTACK_STATION);
            Assert.True(waiting.isPaused());
            // The paused production's next unit takes one space, which is the space it is waiting
            // for.
            Assert.Equal(1, waiting.getUnitProfiles().getHousingSpace());
            Assert.True(TestGame.runUntil(() => count("TrainUnit") == 6));

            // the waiting unit is taken off the queue from its row
            GUITrainTabBarrackProductionItem row = tab.transform.Find("Top/UnitTrain/Production/Left/Scroll/List").GetComponentInChildren<GUITrainTabBarrackProductionItem>();
            // The row holds only the waiting footman; removing it empties the queue, so production
            // is off.
            Assert.Equal(1, row.getAmount());
            click(row._removeElement);
            Assert.False(UnitProductionManager.Instance.isProductionOn(ATTACK_STATION));
            Assert.True(TestGame.runUntil(() => answered("CancelUnitProduction")));

            // finishing now cannot make room either: the next one keeps waiting
            click(footman.GetComponent<GUIHoldElement>());
            TestGame.frames(1);
            // Finish now is answered by the server, yet housing stays at 20 and the queued footman
            // stays in production, because there is still no room for it.
            tab.clickInFinishNowUnitProduction();
            Assert.True(TestGame.runUntil(() => answered("FinishNowTrainUnit")));
            Assert.Equal(20, resources().getCurrentValue(EResource.POBLATION));
            Assert.True(UnitProductionManager.Instance.isProductionOn(ATTACK_STATION));
        }
    }

    //---------------------------------------------------------------------------------------------
    // Mana in the spell house

    [Fact]
    public void theSpellHouseMakesManaAndFinishingNowFillsIt()
    {
        using (TestGame game = start())
        {
            SpellHouse house = entity<SpellHouse>(SPELL_HOUSE);
            Assert.Equal(5, resources().getCurrentValue(EResource.MANA));
            // The mana cap of 15 comes from the town hall.
            Assert.Equal(15, resources().getMaxValue(EResource.MANA));   // the town hall's store

            // One unit of mana is made per training time; the extra second makes sure the clock
            // passes it, taking mana from 5 to 6.
            fastForward(house.buildingModel.ManaTrainingTime + 1);   // one unit of mana a training time
            Assert.Equal(6, resources().getCurrentValue(EResource.MANA));

            // The mana controls live on the attack station dialog's spell tab, not on the spell
            // house.
            pressButton(entity<AttackStation>(ATTACK_STATION), GUIBuildingButtonsManager.TYPE_BUTTON.ATTACK_STATION);
            GUIAttackStationDialog dialog = page<GUIAttackStationDialog>(GUIManager.EDialogs.AttackStationDialog);
            dialog.clickInSpellTab();
            GUISpellTab tab = dialog.getSpellTab();
            Assert.True(tab.gameObject.activeInHierarchy);
            TestGame.frames(2);
            int gems = resources().getCurrentValue(EResource.GEMS);

            tab.clickInFinish();

            Assert.Equal(15, resources().getCurrentValue(EResource.MANA));
            // Finishing costs gems; only the fall is checked, not its size.
            Assert.True(resources().getCurrentValue(EResource.GEMS) < gems);
            Assert.True(TestGame.runUntil(() => answered("FinishNowTrainMana")));

            // mana spent afterwards is made again at the same pace
            resources().modifyCurrentValue(EResource.MANA, -6, null);
            fastForward(2 * house.buildingModel.ManaTrainingTime + 1);
            // 2T+1 seconds yields two units, 9 + 2 = 11, which stays under the cap of 15.
            Assert.Equal(9 + 2, resources().getCurrentValue(EResource.MANA));
        }
    }

    //---------------------------------------------------------------------------------------------
    // Research (and the army camp's troop)

    // The army camp defends with archers: it takes their new level (the camp's troop is set with ChangeDefenseArmyTid).
    [Fact]
    public void aResearchCostsGoldAndAtItsEndTheUnitAndTheArmyCampHousingItLevelUp()
    {
        using (TestGame game = start())
        {
            ResearchLab lab = entity<ResearchLab>(RESEARCH_LAB);
            ResearchInfo research = player().getResearchInfo();
            DefenseArmy camp = entity<DefenseArmy>(ARMY_CAMP);
            // The research level is compared as an int, so the cast is needed for the match with
            // 1.
            Assert.Equal(1, (int)research.getLevel(TID.TID_ARCHER));
            Assert.Equal(TID.TID_ARCHER, camp.getUnitModel().TID);
            Assert.Equal(1, camp.getUnitModel().Level);

            pressButton(lab, GUIBuildingButtonsManager.TYPE_BUTTON.RESEARCH);
            GUIResearchLabDialog labDialog = page<GUIResearchLabDialog>(GUIManager.EDialogs.ResearchLabDialog);
            GUIAttackStationItem archer = Array.Find(labDialog.GetComponentsInChildren<GUIAttackStationItem>(), i => i.getModel().getTID() == TID.TID_ARCHER);
            // Clicking the archer opens the upgrade data page, whose upgrade button starts the
            // research.
            archer.clickInItem();
            page<GUIUpgradeDataDialog>(GUIManager.EDialogs.UpgradeDataDialog).clickInUpgradeButton();

            // level 2 costs 600 gold and takes 300 s
            Assert.True(lab.isResearchingOn());
            Assert.Equal(2000 - 600, resources().getCurrentValue(EResource.GOLD));
            Assert.True(TestGame.runUntil(() => answered("Research")));

            // 300 seconds plus one so the research end is passed within the fast-forward.
            fastForward(300 + 1);

            Assert.False(lab.isResearchingOn());
            Assert.Equal(2, (int)research.getLevel(TID.TID_ARCHER));
            Assert.Equal(2, camp.getUnitModel().Level);
            // The camp's unit count follows from integer division of its housing by the new unit's
            // housing, so any leftover space holds no unit.
            Assert.Equal(camp.buildingModel.HousingSpace / camp.getUnitModel().HousingSpace, camp.getUnitCount());
            // The camp's troop change at the end of research is reported to the server as
            // ChangeDefenseArmyTid.
            Assert.True(TestGame.runUntil(() => answered("ChangeDefenseArmyTid")));
        }
    }

    //---------------------------------------------------------------------------------------------
    // Army set-up

    // A spell dragged from its slot onto the spell book is taken out; dragged from the book onto a slot, it is put in.
    [Fact]
    public void spellsAreTakenOutAndPutInBattleSlotsByDragging()
    {
        using (TestGame game = start())
        {
            SpellEquipped equipped = player().getSpellEquipped();
            Assert.Equal(TID.TID_SPELL_EARTH_QUAKE, equipped.getSpellByPos(0));

            pressButton(entity<AttackStation>(ATTACK_STATION), GUIBuildingButtonsManager.TYPE_BUTTON.ATTACK_STATION);
            GUIAttackStationDialog dialog = page<GUIAttackStationDialog>(GUIManager.EDialogs.AttackStationDialog);
            dialog.clickInSpellTab();
            Transform selection = dialog.transform.Find("SpellTab/SpellEquip");
            GUISpellEquipElemnt firstSlot = selection.Find("SpellForBattle/Spells/SpellForBattle01").GetComponent<GUISpellEquipElemnt>();
            GUISpellSlot book = selection.Find("SpellPages").GetComponent<GUISpellSlot>();
            GUISpellSlot secondSlot = selection.Find("SpellForBattle/Spells/SpellForBattle02").GetComponent<GUISpellSlot>();

            // Each slot element here passes as both the drag start and the drag end handler.
            dragOnto(firstSlot, firstSlot, book);
            Assert.False(equipped.isEquipped(TID.TID_SPELL_EARTH_QUAKE));
            Assert.True(TestGame.runUntil(() => answered("UnEquipSpell")));

            // After the unequip, the earthquake card in the book is enabled again and can be
            // dragged.
            GUISpellElementDraggable card = selection.Find("SpellPages/Spell EarthQuake").GetComponent<GUISpellElementDraggable>();
            Assert.True(card.enabled);
            dragOnto(card, card, secondSlot);
            // Dropped on the second slot, the spell fills position 1; position 0 stays empty after
            // the first drag.
            Assert.Equal(TID.TID_NONE, equipped.getSpellByPos(0));
            Assert.Equal(TID.TID_SPELL_EARTH_QUAKE, equipped.getSpellByPos(1));
            Assert.True(TestGame.runUntil(() => answered("EquipSpell")));
        }
    }

    // In the army summary a hero dragged onto an equipped one takes its place.
    [Fact]
    public void aHeroDraggedOntoTheEquippedOneInTheArmySummaryTakesItsPlace()
    {
        using (TestGame game = start())
        {
            HerosEquipped heroes = player().getHerosEquipped();
            Assert.Equal(TID.TID_PALADIN, heroes.getHeroByPos(0));

            pressButton(entity<HeroAltar>(HERO_ALTAR), GUIBuildingButtonsManager.TYPE_BUTTON.HERO_TROOPS);
            GUIAttackSummaryDialog summary = page<GUIAttackSummaryDialog>(GUIManager.EDialogs.AttackSummaryDialog);
            // The hero altar's button opens the army summary already on its Heroes tab.
            Assert.Equal((int)GUIAttackSummaryDialog.SummaryTab.Heroes, summary.menu.Selected);
            GUIEquipLayout layout = summary.GetComponentInChildren<GUIEquipHeroesContent>().GetComponent<GUIEquipLayout>();
            dragChoiceOntoFirstSlot(layout, TID.TID_SHAMAN);

            Assert.Equal(TID.TID_SHAMAN, heroes.getHeroByPos(0));
            Assert.True(TestGame.runUntil(() => answered("SetHero")));
        }
    }

    // The choice of that model dragged from the layout's rows onto its first equipped slot.
    static void dragChoiceOntoFirstSlot(GUIEquipLayout layout, TID tid)
    {
        // The drop target is the first child under the layout's equipped transform.
        DragInAttackInfoElment slot = layout.EquippedTransform.GetChild(0).GetComponent<DragInAttackInfoElment>();
        DragOutAttackInfoElment dragged = null;
        // Both rows are searched; if several choices hold the model, the last one found is
        // dragged.
        foreach (Transform row in new[] { layout.Row1Transform, layout.Row2Transform })
            foreach (Transform choice in row)
                if (choice.GetComponent<AttackInfoElementChoice>().Model.getTID() == tid)
                    dragged = choice.GetComponent<DragOutAttackInfoElment>();

        // pointerDrag carries the dragged choice's object, as Unity's event system sets it during
        // a real drag.
        PointerEventData data = new PointerEventData(null) { pointerDrag = dragged.gameObject };
        dragged.OnBeginDrag(data);
        slot.OnPointerEnter(data);
        slot.OnDrop(data);
        dragged.OnEndDrag(data);
        TestGame.frames(2);
    }

    // On the army camp's troops tab a unit dragged onto the camp becomes the unit it holds.
    [Fact]
    public void aUnitDraggedOntoTheArmyCampOnItsTroopsTabBecomesTheCampsUnit()
    {
        using (TestGame game = start())
        {
            DefenseArmy camp = entity<DefenseArmy>(ARMY_CAMP);
            Assert.Equal(TID.TID_ARCHER, camp.getUnitModel().TID);

            pressButton(camp, GUIBuildingButtonsManager.TYPE_BUTTON.BARRACK_TROOPS);
            GUIAttackSummaryDialog summary = page<GUIAttackSummaryDialog>(GUIManager.EDialogs.AttackSummaryDialog);
            // The camp's troops button opens the same summary dialog, this time on its Troops tab.
            Assert.Equal((int)GUIAttackSummaryDialog.SummaryTab.Troops, summary.menu.Selected);
            GUIEquipLayout layout = summary.GetComponentInChildren<GUIEquipUnitsContent>().GetComponent<GUIEquipLayout>();
            dragChoiceOntoFirstSlot(layout, TID.TID_FOOTMAN);

            Assert.Equal(TID.TID_FOOTMAN, camp.getUnitModel().TID);
            Assert.True(TestGame.runUntil(() => answered("ChangeDefenseArmyTid")));
        }
    }

    // Trained units sent away from the army camp's page leave the army and free their housing.
    [Fact]
    public void unitsRemovedFromTheArmyCampPageLeaveTheArmy()
    {
        using (TestGame game = start())
        {
            // The camp's info button opens the army camp page, where trained units are listed by
            // model.
            pressButton(entity<DefenseArmy>(ARMY_CAMP), GUIBuildingButtonsManager.TYPE_BUTTON.INFO);
            GUIArmyCampDataDialog camp = page<GUIArmyCampDataDialog>(GUIManager.EDialogs.ArmyCampDialog);
            GUIItemAtInfo footmen = camp.transform.Find("Bot/ArmyCamp/Scroll/List/" + TID.TID_FOOTMAN).GetComponent<GUIItemAtInfo>();
            Assert.Equal(10, footmen.getAmount());

            // The removals change the page's amount first, 10 to 8; the army is checked only after
            // okay and the confirmation's accept.
            footmen.removeUnit();
            footmen.removeUnit();
            Assert.Equal(8, footmen.getAmount());
            camp.clickInOkayButton();
            acceptConfirmation();

            // 15 minus the two footmen leaves 13 in both the army count and housing.
            Assert.Equal(13, player().getAttackSys().getTotalArmyCount());
            Assert.Equal(13, resources().getCurrentValue(EResource.POBLATION));
            Assert.True(TestGame.runUntil(() => answered("RemoveUnit")));
        }
    }

    // Units a clan gave are kicked out of the support camp from its page.
    [Fact]
    public void supportUnitsAreKickedOutFromTheSupportCampPage()
    {
        using (TestGame game = start())
        {
            SupportArmy support = entity<SupportArmy>(SUPPORT_CAMP);
            Assert.Equal(2, support.getUnitCount());

            pressButton(support, GUIBuildingButtonsManager.TYPE_BUTTON.SUPPORT_INFO);
            GUISupportCampDataDialog page = page<GUISupportCampDataDialog>(GUIManager.EDialogs.SupportCampDialog);
            // GetComponentInChildren takes the first item in the list; the support camp holds two
            // units before the kick.
            GUIItemAtInfo footmen = page.transform.Find("Bot/ArmyCamp/Scroll/List").GetComponentInChildren<GUIItemAtInfo>();
            footmen.removeUnit();
            page.clickInOkayButton();
            acceptConfirmation();

            // One removal out of two leaves one unit in the support camp.
            Assert.Equal(1, support.getUnitCount());
            Assert.True(TestGame.runUntil(() => answered("KickOutSupportUnits")));
        }
    }
}
