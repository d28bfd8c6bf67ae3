/*
 * Produces mana one unit at a time while in the village. Each step registers a global time planner
 * whose callback adds one mana and schedules the next step until the mana resource is full.
 * Production starts on village load once any spell is unlocked; until then it waits for the
 * research lab's finish event. A mana listener restarts it whenever no planner is pending. After
 * an upgrade or load it also puts unlocked spells into empty equip slots and records the house
 * level.
 */
using UnityEngine;
using System.Collections.Generic;
using Prot2D.Game;
using CodeStage.AntiCheat.ObscuredTypes;

public class SpellHouse : Building
{
    #region Events

    /// <summary>
    /// This event is used to LiveGames listeners. This need to be clear onBattleMapSceneWasLoaded event.
    /// 
    /// Note: This is someting like a OnVillageSceneWasLoaded custom event with some extra functionallity.
    /// </summary>
    public delegate void ListenersDependencies();
    public event ListenersDependencies OnRegisterListenersHandler = null;
    public event ListenersDependencies OnUnRegisterListenersHandler = null;
    #endregion

    /// <summary>
    /// Holds the ID of the pending mana planner; it is set to -1 when production stops, which
    /// getTimePlanner and destroy check.
    /// </summary>
    private int _invokeId; //If id different to -1 there is another time planner.
    /// <summary>
    /// Seconds taken off the next mana step only; calculateTimeForNextMana resets it to 0 after
    /// use.
    /// </summary>
    private double _deductExtraTime;
    /// <summary>
    /// Turned off during finishNowProduction.
    /// </summary>
    private bool _soundPerMana = true;
    public override bool init(BattleMap world, BuildingModel buildingModel, Player p, Point cell, int id, bool readyForBattle)
    {
        // The scene, upgrade and load listeners are added only in the village. The handler runs at
        // once when no scene is loading.
        bool result = base.init(world, buildingModel, p, cell, id, readyForBattle);

        if (SingletonMono<SceneManager>.Instance.isVillage())
        {
            SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapSceneWasLoaded;
            getController().getListeners().addFinishUpgradeListener(handleFinishUpgrade);
            getController().getListeners().addFinishLoadListener(handleFinishLoad);
        }

        if (!SingletonMono<SceneManager>.Instance.isLoadingScene())
        {
            onBattleMapSceneWasLoaded(SingletonMono<SceneManager>.Instance.getCurScene());
        }

        return result;
    }

    private void onBattleMapSceneWasLoaded(GameScene gameScene)
    {
        // In the village it raises the register event, marks the spell house built, and then
        // either starts production or waits for the research lab. Outside the village it stops any
        // pending planner.
        if (gameScene.isVillage())
        {
            if (OnRegisterListenersHandler != null)
            {
                OnRegisterListenersHandler();
            }

            Singleton<DataPersistent>.Instance.getMainPlayer().getSpellEquipped().setSpellHouseBuilt();

            if (Singleton<DataPersistent>.Instance.getMainPlayer().getResearchInfo().hasAnySpellUnlock())
            {
                if (!Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().isFull(EResource.MANA))
                {
                    calculateTimeForNextMana();
                }
            }
            else
            {
                ResearchLab researchLab = SingletonMono<BattleMap>.Instance.getBuildingByType<ResearchLab>(TID.TID_BUILDING_RESEARCH_LAB);
                if (researchLab != null)
                {
                    // Removing before adding keeps a single subscription when this handler runs
                    // repeatedly.
                    researchLab.OnResearchFinish -= onResearchFinish;
                    researchLab.OnResearchFinish += onResearchFinish;
                }
            }

            // Same remove-then-add pattern, so the mana listener is attached once.
            Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().removeListener(EResource.MANA, onManaChange);
            Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().addListener(EResource.MANA, onManaChange);
        }
        else
        {
            if (_invokeId > 0)
            {
                SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeId);
                _invokeId = -1;
            }
        }
    }

    private void onManaChange(int currentValue, int maxValue)
    {
        // This class's getTimePlanner, which is non-null only while a mana step is pending. When
        // none is pending, the scene logic runs again to restart production.
        if (getTimePlanner() == null)
        {
            onBattleMapSceneWasLoaded(SingletonMono<SceneManager>.Instance.getCurScene());
        }
    }

    public void handleFinishUpgrade(bool ok)
    {
        // Does nothing when the upgrade failed or the building is still being created.
        if (!ok || getController().isCreating()) return;

        checkUnlockSpells();
        checkEquipSpell();
        Singleton<DataPersistent>.Instance.getMainPlayer().setSpellHouseLvl(buildingModel.Level);
    }

    private void handleFinishLoad(bool ok)
    {
        // Removes itself first, so it runs only once.
        getController().getListeners().removeFinishLoadListener(handleFinishLoad);
        if (getController().isCreating()) return;
        checkUnlockSpells();
        checkEquipSpell();
        Singleton<DataPersistent>.Instance.getMainPlayer().setSpellHouseLvl(buildingModel.Level);
    }

    private void checkUnlockSpells()
    {
        ResearchInfo researchInfo = Singleton<DataPersistent>.Instance.getMainPlayer().getResearchInfo();

        var unlockedSpells = this.UnlockedSpells();

        for (int i = 0; i < unlockedSpells.Count; i++)
        {
            // Reads each unlocked spell's stored level and writes it back through setLevel.
            ObscuredInt lvl = researchInfo.getLevel(unlockedSpells[i].TID);
            researchInfo.setLevel(unlockedSpells[i].getTID(), lvl);
        }

    }

    private List<SpellModel> UnlockedSpells()
    {
        SpellModel[] spellModels = SpellModel.getAllExcelRowsFirstLevel();
        List<SpellModel> listUnlock = new List<SpellModel>();

        SpellModel spellM;
        int spellHouseLvl = getCommonModel().getLevel();
        ResearchInfo researchInfo = Singleton<DataPersistent>.Instance.getMainPlayer().getResearchInfo();
        // Walks the first-level table from the end, keeping spells shown in the research lab whose
        // SpellHouseLevel is at most this house's level. A TID already kept is skipped.
        for (int i = spellModels.Length - 1; i >= 0; i--)
        {
            spellM = spellModels[i];
            if (spellM.ShowInResearchLab && spellM.SpellHouseLevel <= spellHouseLvl)
            {
                bool add = false;
                for (int x = listUnlock.Count - 1; x >= 0; x--)
                {
                    if (listUnlock[x].TID == spellM.TID)
                    {
                        add = true;
                        break;
                    }
                }
                if (!add)
                {
                    listUnlock.Add(spellM);
                }
            }
        }
        return listUnlock;
    }

    private void checkEquipSpell()
    {
        // Only the first NumSpells equip slots are considered.
        int numSpells = buildingModel.NumSpells;
        SpellEquipped spellEquipped = Singleton<DataPersistent>.Instance.getMainPlayer().getSpellEquipped();

        var listUnlock = UnlockedSpells();

        List<SpellModel> listEquip = new List<SpellModel>();
        for (int i = 0; i < numSpells; i++)
        {
            TID tid = spellEquipped.getSpellByPos(i);
            if (tid != TID.TID_NONE)
            {
                listEquip.Add(SpellModel.getByTID(tid, 1));
            }
        }

        for (int i = 0; i < numSpells; i++)
        {
            TID tid = spellEquipped.getSpellByPos(i);
            // Each empty slot takes the first unlocked spell not yet equipped, one per slot.
            // Example: A in slot 0, slot 1 empty, C in slot 2, unlocked [C, B, A] gives B to slot
            // 1.
            if (tid == TID.TID_NONE)
            {
                for (int j = 0; j < listUnlock.Count; j++)
                {
                    bool add = false;
                    SpellModel spellM = listUnlock[j];
                    for (int x = listEquip.Count - 1; x >= 0; x--)
                    {
                        SpellModel spellM2 = listEquip[x];
                        if (spellM.TID == spellM2.TID)
                        {
                            add = true;
                            break;
                        }
                    }
                    if (!add)
                    {
                        // Added to listEquip so a later empty slot gets a different spell.
                        listEquip.Add(spellM);
                        spellEquipped.equipSpell(spellM.TID, i, true);
                        break;
                    }
                }
            }
        }
    }

    private void onResearchFinish()
    {
        // Unsubscribes only after production starts, so it stays subscribed while no spell is
        // unlocked or mana is full.
        if (Singleton<DataPersistent>.Instance.getMainPlayer().getResearchInfo().hasAnySpellUnlock() && !Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().isFull(EResource.MANA))
        {
            calculateTimeForNextMana();

            ResearchLab researchLab = SingletonMono<BattleMap>.Instance.getBuildingByType<ResearchLab>(TID.TID_BUILDING_RESEARCH_LAB);
            if (researchLab != null)
            {
                researchLab.OnResearchFinish -= onResearchFinish;
            }
        }
    }

    public int getRemainingMana()
    {
        int curVal = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().getCurrentValue(EResource.MANA);
        int maxVal = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().getMaxValue(EResource.MANA);
        // Example: max 10 and current 7 give 3.
        int remaining = maxVal - curVal;
        return remaining;
    }

    public void setExtraMana(float extraMana)
    {
        float manaTrainingTime = buildingModel.ManaTrainingTime;
        // Example: extraMana 0.5 with ManaTrainingTime 60 removes 30 seconds from the next step
        // only.
        _deductExtraTime = extraMana * manaTrainingTime;
    }

    public void calculateTimeForNextMana()
    {
        if (Singleton<DataPersistent>.Instance.getMainPlayer().getResearchInfo().hasAnySpellUnlock())
        {
            int secondsForLvl = buildingModel.ManaTrainingTime;
            double totalSec = secondsForLvl;
            totalSec -= _deductExtraTime;
            _deductExtraTime = 0;

            // Each step gets a fresh ID from AdminID, and that ID is kept so the planner can be
            // found or removed.
            _invokeId = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(
                AdminID.getNextValidID(), 
                totalSec,
                new InvokeTimeFinish(onProduceOneMana),
                0.01f,
                0.01f).id;
        }
    }

    private void onProduceOneMana()
    {
        Singleton<DataPersistent>.Instance.getMainPlayer().getManaSys().addMana(1);
        if (_soundPerMana)
        {
            Locator.getEffectSys().playEffect("ManaTrainingFinished", null, false);
        }
        // Schedules the next step while mana is below max; at max production ends and the ID is
        // reset.
        if (!Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().isFull(EResource.MANA))
        {
            calculateTimeForNextMana();
        }
        else
        {
            _invokeId = -1;
        }
    }

    public void finishNowProduction(int gemsToFinishNow)
    {
        _soundPerMana = false;
        ResourceManager local = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager();
        // Tops mana up by the gap to max, for example 3 when current is 7 of 10, with one sound
        // instead of one per unit.
        int ca2 = local.getMaxValue(EResource.MANA) - local.getCurrentValue(EResource.MANA);//cantidad a agregar
        Singleton<DataPersistent>.Instance.getMainPlayer().getManaSys().addMana(ca2);
        Client.sendCmd(CMD.FinishNowTrainMana, this, getID().ToString());
        Locator.getEffectSys().playEffect("ManaTrainingFinished", null, false);
        // The pending step is removed so it does not fire after the top-up.
        SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeId);
        _invokeId = -1;
        _soundPerMana = true;
    }

    public override void destroy()
    {
        // After base cleanup, only OnRegisterListenersHandler is cleared on reload or quit. The
        // other listeners and the planner are removed only in the normal case.
        base.destroy();

        OnRegisterListenersHandler = null;

        if (GameApplication.reLoading || GameApplication.quitting) return;

        if (OnUnRegisterListenersHandler != null)
        {
            OnUnRegisterListenersHandler();
        }
        OnUnRegisterListenersHandler = null;

        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapSceneWasLoaded;
        Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().removeListener(EResource.MANA, onManaChange);
        if (getController() != null)
        {
            getController().getListeners().removeFinishUpgradeListener(handleFinishUpgrade);
        }

        if (_invokeId != -1)
        {
            if (SingletonMono<GlobalTimePlanner>.Instance != null) SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeId);
            _invokeId = -1;
        }
    }

    public TimePlanner getTimePlanner()
    {
        // Looks up the planner by the stored ID.
        if (_invokeId != -1)//For invoke works, because its works with id != -1
        {
            return SingletonMono<GlobalTimePlanner>.Instance.findTimePlanner(_invokeId);
        }
        return null;
    }
}
