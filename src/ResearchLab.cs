/*
 * Runs a research building. startResearch charges a unit or spell model's resource cost, sends the
 * research command and registers a time planner under the lab's ID. finishResearch removes that
 * planner, raises the stored level, grants experience and swaps matching army camp units to the
 * next level. The flag _researching and the element being researched are shared state, and
 * setElementResearching mirrors the element into the player's research info. canResearch and
 * loadResearchQueue split eligibility between the special lab, which takes only Hero and Monster
 * units, and the normal lab, which takes the rest. init hooks the scene-loaded event so the
 * listener register and unregister events fire whenever a village scene loads.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using Prot2D.Game;

public class ResearchLab : Building
{
    #region Events and Delegates

    /// <summary>
    /// Raised by onBattleMapSceneWasLoaded on each village load. The unregister event runs before
    /// the register event, so listeners that re-subscribe are not doubled.
    /// </summary>
    public delegate void ListenersDependencies();
    public event ListenersDependencies OnRegisterListenersHandler = null;
    public event ListenersDependencies OnUnRegisterListenersHandler = null;

    /// <summary>
    /// Raised by the private startResearch after the new planner is set, so subscribers receive the
    /// live planner together with the researched TID.
    /// </summary>
    public delegate void TimePlannerDelegate(TID tid, TimePlanner time);
    public event TimePlannerDelegate OnResearchStart = null;

    public delegate void BoolDelegate(bool paused);
    public event BoolDelegate OnResearchPause = null;

    public delegate void EmptyDelegate();
    /// <summary>
    /// Raised last in finishResearch, after the level is stored and the researched element is
    /// cleared, so subscribers already see no research in progress.
    /// </summary>
    public event EmptyDelegate OnResearchFinish = null;
    #endregion

    /// <summary>
    /// isResearchingOn treats either this flag or a non-null element as research in progress, so
    /// each is set or cleared next to the other.
    /// </summary>
    private bool _researching;
    private ICommonModel _elemntResearching;

    /// <summary>
    /// Subscribes to scene loads, then calls the handler at once when no scene is loading, so a lab
    /// created after the village is already loaded still registers its listeners.
    /// </summary>
    public void init()
    {
        _researching = false;

        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapSceneWasLoaded;
        if (!SingletonMono<SceneManager>.Instance.isLoadingScene())
        {
            onBattleMapSceneWasLoaded(SingletonMono<SceneManager>.Instance.getCurScene());
        }
    }

    private void onBattleMapSceneWasLoaded(GameScene gameScene)
    {
        // Only village scenes fire the listener events; the unregister event is raised only when a
        // register handler also exists.
        if (gameScene.isVillage())
        {
            if (OnRegisterListenersHandler != null)
            {
                if (OnUnRegisterListenersHandler != null)
                {
                    OnUnRegisterListenersHandler();
                }

                OnRegisterListenersHandler();
            }
        }
    }

    public void startResearch(ICommonModel model)
    {
        // Cost comes from getUpgradeCost by default; at stored level 0 or below it is replaced by
        // the model's own UpgradeCost field.
        int curLevel = (int)Singleton<DataPersistent>.Instance.getMainPlayer().getResearchInfo().getLevel(model.getTID());
        EResource res = model.getResourceCost();
        int cost = model.getUpgradeCost();
        if (curLevel <= 0)
        {
            if(model is UnitModel)
            {
                cost = (model as UnitModel).UpgradeCost;
            }
            else
            {
                cost = (model as SpellModel).UpgradeCost;
            }
        }
        // Recording the element also flags the TID as researching in the player's research info.
        // The level read on the next line is still the stored one, not the new one.
        setElementResearching(model);
        int lvl = (int)Singleton<DataPersistent>.Instance.getMainPlayer().getResearchInfo().getLevel(model.getTID());
        bool OnFirstLevel = lvl == 0;

        // The command carries the lab ID, the TID, the target level (stored level + 1, so 2
        // becomes 3) and the TID type, queued into a compound command when one is pending.
        if (Client.isWaitingForCompound())
            Client.compoundCommand(CMD.Research, this, 
                getID().ToString(), 
                ((int)model.getTID()).ToString(), 
                (lvl + 1).ToString(), 
                ((int)model.getTIDType()).ToString());
        else
            Client.sendCmd(CMD.Research, this, 
                getID().ToString(), 
                ((int)model.getTID()).ToString(), 
                (lvl + 1).ToString(), 
                ((int)model.getTIDType()).ToString());

        int cardMaterial = 0;
        double totalSec = 0;
        // At level 0 the card requirement and time come from the model itself; above 0 the cards
        // come from the next level and the time from getTotalUpgradeInSec.
        if (OnFirstLevel)
        {
            cardMaterial = model.getCardsReq();
            if(model is UnitModel)
            {
                totalSec = (model as UnitModel).UpgradeTimeS;
            }
            else
            {
                totalSec = (model as SpellModel).UpgradeTimeS;
            }
        }
        else
        {
            cardMaterial = model.getNextLevel().getCardsReq();
            totalSec = model.getTotalUpgradeInSec();
        }
        // EResource.SIZE with a cost of 0 means only the first resource is charged.
        startResearch(model.getTID(), res, cost, EResource.SIZE, 0, totalSec, cardMaterial);
    }

    private void startResearch(TID tid, EResource res, int cost, EResource res2, int cost2, double totalSec, int cardReq)
    {
        // Deducts the cost by passing its negative; the second resource is touched only when cost2
        // is above 0.
        Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().modifyCurrentValue(res, -cost, null);

        if (cost2 > 0)
        {
            Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().modifyCurrentValue(res2, -cost2, null);
        }

        _researching = true;
        // The planner is keyed by the lab's ID, which finishResearch and getTimePlanningID rely
        // on. The finish callback receives whether this is the special lab.
        setTimePlanner(SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(
                getID(), totalSec, new ResearchLabTimeFinish(buildingModel.TID == TID.TID_BUILDING_SPECIAL_RESEARCH_LAB), 0.1f, 0.1f));

        if (OnResearchStart != null)
        {
            OnResearchStart(tid, getTimePlanner());
        }

        setTimePlanner(getTimePlanner());
    }

    public void finishResearch(bool finishNow, int gemsSpended = 0)
    {
        // Looks up the running planner by the lab ID and unregisters it, so it cannot fire again
        // after an early finish.
        TimePlanner finish = SingletonMono<GlobalTimePlanner>.Instance.findTimePlanner(getID());
        SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(finish);
        // Experience is read from the next level before any level changes.
        int xpGained = _elemntResearching.getNextLevel().getConstructionXP();
        // clvl is the stored level + 1, the level being reached; it goes to the server, the
        // message and setLevel.
        int clvl = (int)Singleton<DataPersistent>.Instance.getMainPlayer().getResearchInfo().getLevel(getElementResearching().getTID()) + 1;
        // Only an early finish sends a command from here. It includes the remaining planner
        // seconds truncated to an int.
        if (finishNow)
            Client.sendCmd(CMD.FinishNowResearch, this, 
                getID().ToString(), 
                ((int)getElementResearching().getTID()).ToString(), 
                clvl.ToString(), 
                ((int)getElementResearching().getTIDType()).ToString(), 
                ((int)finish.remainingTotalTimeSec).ToString());
        string KIND = TextModel.findByNameAndReplaceLbs(getElementResearching().getNameTID());
        // The finish message fills the <current> placeholder with the element's resolved name and
        // <level> with clvl.
        SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_TEXT_RESEARCH_FINISH, Color.white, "<current>", KIND, "<level>", clvl.ToString());
        Locator.getEffectSys().playEffect("Claim Reward", null, false);
        // Units whose UnitType is "Attack" go to upgradeAttackUnit and every other unit type to
        // upgradeDefeseUnit. Spell TIDs go to upgradeSpell and anything else to upgradeMisc.
        if(getElementResearching().getTIDType() == TID.TID_TYPE_UNIT)
        {
            if((getElementResearching() as UnitModel).UnitType == "Attack")
            {
                upgradeAttackUnit();
            }
            else
            {
                upgradeDefeseUnit();
            }
        }
        else if(getElementResearching().getTIDType() == TID.TID_TYPE_SPELL)
        {
            upgradeSpell();
        }
        else
        {
            upgradeMisc();
        }
        // The new level is stored only after the upgrade calls, then experience is granted, the
        // planner and element cleared, and the upgrade trigger fired.
        Singleton<DataPersistent>.Instance.getMainPlayer().getResearchInfo().setLevel(getElementResearching().getTID(), clvl);
        _researching = false;
        Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().modifyCurrentValue(EResource.EXPERIENCE, xpGained, this);

        setTimePlanner(null);
        Singleton<DataPersistent>.Instance.getMainPlayer().getTriggerSys().trigger(TriggerConditionType.Upgrade, string.Empty, -1, -1);
        setElementResearching(null);
        if (OnResearchFinish != null)
        {
            OnResearchFinish();
        }
    }

    private void upgradeAttackUnit()
    {
        // Walks every army camp on this lab's battle map and replaces the unit model on those
        // holding the researched TID with its next level.
        List<DefenseArmy> ourDefenseArmy = battleMap.getAllBuildingsByType<DefenseArmy>(TID.TID_BUILDING_ARMY_CAMP);
        for (int i = ourDefenseArmy.Count - 1; i >= 0; i--)
        {
            if(ourDefenseArmy[i].getUnitModel().TID == _elemntResearching.getTID())
            {
                ourDefenseArmy[i].changeUnitModel(_elemntResearching.getNextLevel() as UnitModel);
            }
        }
    }

    private void upgradeDefeseUnit()
    {
        // Same swap as upgradeAttackUnit, but gets the camps from the BattleMap singleton and
        // casts each one to DefenseArmy.
        List<Building> ourDefenseArmy = SingletonMono<BattleMap>.Instance.getAllBuildingsByType(TID.TID_BUILDING_ARMY_CAMP);
        for (int i = ourDefenseArmy.Count - 1; i >= 0; i--)
        {
            DefenseArmy  defenseArmy = ourDefenseArmy[i] as DefenseArmy;
            if(defenseArmy.getUnitModel().getTID() == getElementResearching().getTID())
            {
                defenseArmy.changeUnitModel(getElementResearching().getNextLevel() as UnitModel);
            }
        }
    }

    private void upgradeSpell()
    {
    }

    private void upgradeMisc()
    {
        Debug.Log("some misc finish, upgrade data if necesary");
    }

    public bool isResearchingOn()
    {
        return _researching || getElementResearching() != null;
    }

    public void setResearching(bool res)
    {
        _researching = res;
    }

    /// <summary>
    /// Time planners for this lab are registered under the lab's own ID, so this returns getID().
    /// </summary>
    public int getTimePlanningID()
    {
        return getID();
    }
	public TID getTIDResearching()
	{
		// Needs an element to be set; it reads the TID from the current element.
		return getElementResearching().getTID();
	}

	public void setTIDResearching(TID tid)
	{
		// Resolves the model at the player's stored level, using SpellModel for spell TIDs and
		// UnitModel for all others.
		int lvl = (int)Singleton<DataPersistent>.Instance.getMainPlayer().getResearchInfo().getLevel(tid);
		if (tid.isSpellTid())
		{
			setElementResearching(SpellModel.getByTID(tid, lvl));
		}
		else
		{
			setElementResearching(UnitModel.getByTID(tid, lvl));
		}
	}

	public ICommonModel getElementResearching()
    {
        return _elemntResearching;
    }

    /// <summary>
    /// Internal.
    /// </summary>
    /// <param name="model"></param>
    public void setElementResearching(ICommonModel model)
    {
        _elemntResearching = model;
        // A null model clears the research info's flag and resets its TID to TID_NONE.
        if (model != null)
        {
            Singleton<DataPersistent>.Instance.getMainPlayer().getResearchInfo().setResearching(true, model.getTID());
        }
        else
        {
            Singleton<DataPersistent>.Instance.getMainPlayer().getResearchInfo().setResearching(false, TID.TID_NONE);
        }
    }

    #region Utils and others functionality
    void OnDestroy()
    {
        // Event handlers are cleared first. On reload or quit the method returns before removing
        // the scene subscription and raising the unregister event.
        OnRegisterListenersHandler = null;
        OnResearchStart = null;
        OnResearchPause = null;
        OnResearchFinish = null;

        if (GameApplication.reLoading || GameApplication.quitting) return;

        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapSceneWasLoaded;
        if (OnUnRegisterListenersHandler != null)
        {
            OnUnRegisterListenersHandler();
        }
        OnUnRegisterListenersHandler = null;
    }

    /// <summary>
    /// Checks whether any unit or spell can be researched.
    /// </summary>
    /// <returns></returns>
    public bool canResearchSomething()
    {
        // Returns true at the first first-level unit, then spell, that passes canResearch; when
        // nothing passes, including empty tables, it returns false.
        bool researchable = false;
        ResearchInfo researchInfo = Singleton<DataPersistent>.Instance.getMainPlayer().getResearchInfo();
        ChestCardSystem chestCardSys = Singleton<DataPersistent>.Instance.getMainPlayer().getChestCardSystem();

        foreach (var someM in UnitModel.getAllExcelRowsFirstLevel())
        {
            researchable = canResearch(someM, chestCardSys, researchInfo);
            if (researchable) return true;
        }

        foreach (var someM in SpellModel.getAllExcelRowsFirstLevel())
        {
            researchable = canResearch(someM, chestCardSys, researchInfo);
            if (researchable) return true;
        }

        return false;
    }

    /// <summary>
    /// Verify if an element can be researched by level and resources.
    /// </summary>
    /// <param name="model"></param>
    /// <param name="chestCarSystem"></param>
    /// <param name="researchInfo"></param>
    /// <returns></returns>
    public bool canResearch(ICommonModel model, ChestCardSystem chestCarSystem, ResearchInfo researchInfo)
    {
        // The special lab accepts only unit TIDs whose level-1 UnitType is Hero or Monster. The
        // normal lab rejects those and Spell-type units, but lets spell TIDs through.
        bool research = buildingModel.TID == TID.TID_BUILDING_SPECIAL_RESEARCH_LAB;
        TID tid = model.getTID();
        if (research)
        {
            if (tid.isUnit())
            {
                UnitModel unitM = UnitModel.getByTID(tid, 1);
                if (unitM.UnitType == "Spell")
                {
                    return false;
                }
                else if (!(unitM.UnitType == "Hero" || unitM.UnitType == "Monster"))
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        else
        {
            if (tid.isUnit())
            {
                UnitModel unitM = UnitModel.getByTID(tid, 1);
                if (unitM.UnitType == "Hero" || unitM.UnitType == "Monster" || unitM.UnitType == "Spell")
                {
                    return false;
                }
            }
        }

        int curLevel = (int)researchInfo.getLevel(model.getTID());
        int reqLevel = 0;
        int cost = 0;
        // When this TID is already being researched, eligibility is judged for the level after it:
        // stored level 2 is treated as 3 and the model moves to its next level.
        if (researchInfo.getResearchingTID() == model.getTID())
        {
            curLevel++;
            model = model.getNextLevel();
        }

        // Nothing is researchable once the level reaches the model's last level.
        if (curLevel >= model.getLastLevel().getLevel())
        {
            return false;
        }

        // At level 0 or below the required level comes from getTHLevel and the cost from
        // UpgradeCost. Otherwise both come from the model at curLevel, via getTHNextLevel and
        // getUpgradeCost.
        if (curLevel <= 0)
        {
            reqLevel = model.getTHLevel();
            if(model.getTID().isUnit())
            {
                cost = (model as UnitModel).UpgradeCost;
            }
            else if(model.getTID().isSpellTid())
            {
                cost = (model as SpellModel).UpgradeCost;
            }
        }
        else
        {
            model = model.getCMLevel(curLevel);
            reqLevel = model.getTHNextLevel();
            cost = model.getUpgradeCost();
        }

        // The required level is compared with this lab's own level from getCommonModel.
        if (getCommonModel().getLevel() < reqLevel) return false;

        EResource res = model.getResourceCost();

        // The last check is whether the player holds enough of the model's cost resource.
        if (!Singleton<Requirements>.Instance.haveEnoughResource(res, cost))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Verify if an item can be researched by cards.
    /// </summary>
    /// <param name="model"></param>
    /// <param name="chestCarSystem"></param>
    /// <param name="researchInfo"></param>
    /// <returns></returns>
    public bool canResearchByCards(ICommonModel model, ChestCardSystem chestCarSystem, ResearchInfo researchInfo)
    {
        // Advances the level by one when this TID is in progress, as canResearch does.
        int curLevel = (int)researchInfo.getLevel(model.getTID());
        if (researchInfo.getResearchingTID() == model.getTID()) curLevel++;

        if (curLevel >= model.getLastLevel().getLevel())
        {
            return false;
        }

        int cardReq = model.getCardsReq();

        // Above level 0 the card requirement comes from level curLevel + 1 instead of the model
        // passed in.
        if (curLevel > 0)
        {
            cardReq = model.getCMLevel(curLevel + 1).getCardsReq();
        }
        return canResearchByCards(model, chestCarSystem, cardReq);
    }

    public bool canResearchByCards(ICommonModel model, ChestCardSystem chestCarSystem, int cardReq)
    {
        return true;
    }

    public TimePlanner getTimePlannerOnPaused()
    {
        return getTimePlanner();
    }

    /// <summary>
    /// Each entry holds "i" for the lab ID, "l" for the level, "t" for the TID and "ct" for the
    /// completion time.
    /// </summary>
    public void loadResearchQueue(JSONArray researchQueueArray)
    {
        bool research = buildingModel.TID == TID.TID_BUILDING_SPECIAL_RESEARCH_LAB;

        for (int i = 0; i < researchQueueArray.Count; i++)
        {
            ICommonModel cModel = null; //model
            JSONNode entry = researchQueueArray[i];
            int id = entry["i"].AsInt;
            int lvl = entry["l"].AsInt;
            // Values above 1 drop by one, so 3 becomes 2; 1 and 0 are kept as they are.
            if (lvl > 1) lvl--; //Decrement to obtain current level.
            TID tid = (TID)entry["t"].AsInt;

            // Same lab split as canResearch, except that the normal lab here excludes only Hero
            // and Monster units.
            if (research)
            {
                if (tid.isUnit())
                {
                    UnitModel unitM = UnitModel.getByTID(tid, 1);
                    if (!(unitM.UnitType == "Hero" || unitM.UnitType == "Monster"))
                    {
                        continue;
                    }
                }
                else
                {
                    continue;
                }
            }
            else
            {
                if (tid.isUnit())
                {
                    UnitModel unitM = UnitModel.getByTID(tid, 1);
                    if (unitM.UnitType == "Hero" || unitM.UnitType == "Monster")
                    {
                        continue;
                    }
                }
            }

            double compleCT = entry["ct"].AsDouble; //completation time

            // Entries whose completion time has already passed are skipped.
            if (SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec(compleCT) < 0) continue; //Remaining Time is negative, research has finished.

            double secToWaitFinish = 0;

            // The ID check runs only for entries that pass the filters and are still running, and
            // a mismatch throws.
            if (id != getID())
            {
                throw new UnityException("Research lab Ids are not equal");
            }

            if (tid.isUnit())
            {
                cModel = UnitModel.getByTID(tid, lvl);
            }
            else
            {
                cModel = SpellModel.getByTID(tid, lvl);
            }

            // Both branches read the upgrade time through getTotalUpgradeInSec on the model at
            // lvl.
            if (lvl == 0) //To get upgrade time.
            {
                secToWaitFinish = cModel.getTotalUpgradeInSec();
            }
            else
            {
                if (cModel.getTID().isUnit())
                {
                    secToWaitFinish = (cModel as UnitModel).getTotalUpgradeInSec();
                }
                else
                {
                    secToWaitFinish = (cModel as SpellModel).getTotalUpgradeInSec();
                }
            }

            // Any planner already under this lab's ID is removed before a new one is built from
            // the saved completion time, so the last valid entry sets the research state.
            SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(getID());
            TimePlanner time = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanner(getID(),
                                                                        secToWaitFinish,
                                                                        compleCT,
                                                                        new ResearchLabTimeFinish(
                                                                            buildingModel.TID == TID.TID_BUILDING_SPECIAL_RESEARCH_LAB),
                                                                        1f, 1f
                                                                        );
            setResearching(true);
            setElementResearching(cModel);
            setTimePlanner(time);
        }
    }

    #endregion
}
