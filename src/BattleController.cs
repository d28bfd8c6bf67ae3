/*
 * Runs one battle from start to finish. A countdown moves it from pre-battle into the battle, and
 * the battle ends when time runs out, when every counted building falls, or when no attack
 * remains. Static map events report building spawns, destructions and resource theft, which it
 * turns into destruction percentage, stars, victory, stolen mana and chest counts stored in a
 * BattleInfo. It then raises those values as its own events for listeners. The scene-loaded
 * handler totals the loot and starts pre-battle. Afterwards clear must unhook the static map
 * subscriptions and dispose must drop listeners and the quit hook, because static events keep
 * holding the instance otherwise.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using CodeStage.AntiCheat;
using System;
using System.Linq;

public class BattleController : Entity
{

    /// <summary>
    /// Static flag shared across the program. startTheBattle sets it true, and the constructor and
    /// clear reset it to false. In this class it also gates battleFrame counting.
    /// </summary>
    public static bool BATTLE_STARTED = false;

    /// <summary>
    /// WaitForPreBattle holds until the map has loaded, and PreBattle is the opening countdown. The
    /// BattleStarted_* states are the checks made before ending once the attacker runs out of
    /// units, and the two BattleEnded_* states record whether the real battle ever began.
    /// </summary>
    public enum BattleState
    {
        WaitForPreBattle,
        PreBattle,
        BattleEnded_DidStart,
        BattleEnded_DidNotStart,
        BattleStarted_WaitingForLastUnitToDie,
        BattleStarted_WaitingForLastProjToImpact,
        BattleStarted_WaitingToCastSpell,
        BattleStarted_WaitingForSpellToTakeEffect
    }

    private const int HS_TO_ONE_MANA = 4;

    protected BattleInfo battleInfo;
    protected StarsController starsController;
    protected AttackItems attackItems;

    /// <summary>
    /// Fractional second accumulator. Each time it drops to zero or below, update processes one
    /// whole-second tick.
    /// </summary>
    private ObscuredFloat timer;

    /// <summary>
    /// Counts spawned buildings other than walls. The matching remaining counter is decremented on
    /// destruction, and their ratio gives the destroyed percentage.
    /// </summary>
    private ObscuredInt buildingsToDestroyCount;
    private ObscuredInt buildingsRemainingToDestroyCount;
    public int totalB;

    /// <summary>
    /// Sum of all mana passed to gainMana during this battle, read back through
    /// getManaStolenOnBattle.
    /// </summary>
    private ObscuredInt manaStolen;

    private BattleEffectController battleEffects;

    private bool townHallDestroyed;
    
    private int unitHousingAcc;

    private BattleState battleState;

    /// <summary>
    /// Counts update calls after the battle starts, skipping drag pauses. startTheBattle resets it
    /// to zero.
    /// </summary>
    private int battleFrame;


    /// <summary>
    /// The id comes from AdminID, and callbacks dispatched to this.id by checkEndTheBattle and
    /// onSpellSpawnHandler come back through handleMessage.
    /// </summary>
    public BattleController(BattleInfo battleInfo) : base(AdminID.getNextValidID())
    {
        Singleton<EntityManager>.Instance.registerEntity(this);
        this.attackItems = new AttackItems();
        this.battleInfo = battleInfo;
        this.starsController = new StarsController(battleInfo);
        this.battleEffects = new BattleEffectController();

        this.battleState = BattleState.WaitForPreBattle;
        // The flag is static, so an earlier controller may have left it true.
        BATTLE_STARTED = false;

        //--Register events from BattleMap-------------------
        BattleMapGameEntity.BuildingSpawnEvent += onBuildingSpawnHandler;
        // These static subscriptions are removed in clear.
        BattleMapGameEntity.ResourceStolenEvent += onResourceStolenHandler;
        BattleMapGameEntity.BuildingDestroyedEvent += onBuildingDestroyed;
        BattleMapGameEntity.UnitPostSpawnEvent += onUnitSpawnHandler;
        BattleMapGameEntity.UnitDiedEvent += onUnitDied;
        //----------------------------------------------------
        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapLoaded;
        // This subscription is removed in dispose rather than clear, so quitting still ends the
        // battle until the controller is disposed.
        SingletonMono<GameApplication>.Instance.OnAppQuitEvent += this.handleOnAppQuitEvent;
    }
    //BattleMap events-----------------------------------------------------
    public event StarsChanged OnTotalStarsChanged;
    public event StarsChanged OnCurStarsChanged;
    public event HeroXPChanged OnCurHeroXPChanged;
    public event HeroXPChanged OnTotalHeroXPChanged;
    public event CurStarsEqualTotal OnCurStarsEqualTotalStars;
    public event CurPercentageDestroyedChanged OnCurPercentageDestroyedChanged;
    public event TimeChanged OnTimeChanged;
    public event TreasureCollected OnCurTreasureCollected;
    public event NumTreasuresChanged OnCurNumTreasuresChanged;
    public event NumTreasuresChanged OnTotalNumTreasuresChanged;
    public event VictoryChanged OnVictoryChanged;
    public event AllBuildingsDestroyed OnAllBuildingsDestroyed;
    public event CurResourceChanged OnCurResourceChanged;
    public event TotalResourceChanged OnTotResourceChanged;
    public event Battle OnEndBattle;
    public event Battle OnPostEndBattle;
    public event Battle OnStartBattle;

    //----------------------------------------------------------------------
    protected void onCurPercentageDestroyedChanged(float newPercentage)
    {
        if (this.OnCurPercentageDestroyedChanged != null)
        {
            this.OnCurPercentageDestroyedChanged(newPercentage);
        }
    }

    protected void onCurTreasureCollected(TID tid, int level)
    {
        if (this.OnCurTreasureCollected != null)
        {
            this.OnCurTreasureCollected(tid, level);
        }
    }

    protected void onCurNumTreasuresChanged(ChestModel chestModel, int nTreasures)
    {
        if (this.OnCurNumTreasuresChanged != null)
        {
            this.OnCurNumTreasuresChanged(chestModel, nTreasures);
        }
    }

    protected void onTotalNumTreasuresChanged(ChestModel chestModel, int nTreasures)
    {
        if (this.OnTotalNumTreasuresChanged != null)
        {
            this.OnTotalNumTreasuresChanged(chestModel, nTreasures);
        }
    }

    /// <summary>
    /// OnEndBattle always fires before OnPostEndBattle. BattleMode hooks its endBattle to the
    /// second event, so it runs after every end-of-battle listener.
    /// </summary>
    protected void onEndBattle()
    {
        if (this.OnEndBattle != null)
        {
            this.OnEndBattle();
        }
        
        if (this.OnPostEndBattle != null)
        {
            this.OnPostEndBattle();
        }
    }

    /// <summary>
    /// Quitting during an attack or replay ends the battle so that end listeners still run. This is
    /// skipped while the tutorial is playing.
    /// </summary>
    private void handleOnAppQuitEvent(object sender, EventArgs e)
    {
        if (SingletonMono<SceneManager>.Instance.isAttackOrReplay() && !GameInfo.Instance.playingTutorial)
        {
	        
            endTheBattle();
            
        }
    }

    #region Visual Events

    /// <summary>
    /// Pushes the whole current state to listeners at once. onBattleMapLoaded calls it after the
    /// loot totals are filled, so listeners start with correct totals. Star events pass 0 as the
    /// number just granted.
    /// </summary>
    private void triggerAllVisualEvents()
    {
        //timer
        if (OnTimeChanged != null)
        {
            OnTimeChanged(this.battleInfo.getCurSecAsInt());
        }

        //crowns
        if (OnTotalStarsChanged != null)
        {
            OnTotalStarsChanged(this.battleInfo.getTotalStars(), 0);
        }
        if (OnCurStarsChanged != null)
        {
            OnCurStarsChanged(this.battleInfo.getCurStars(), 0);
        }

        //HeroXP
        if (OnCurHeroXPChanged != null)
        {
            OnCurHeroXPChanged(this.battleInfo.getCurHeroXP());
        }
        if (OnTotalHeroXPChanged != null)
        {
            OnTotalHeroXPChanged(this.battleInfo.getTotalHeroXP());
        }

        //resources
        foreach (EResource resource in this.battleInfo.getMapResTypes())
        {
            if (OnCurResourceChanged != null)
            {
                OnCurResourceChanged(resource, this.battleInfo.getReward(resource, BattleInfo.ETypeReward.cur));
            }
            if (this.OnTotResourceChanged != null)
            {
                this.OnTotResourceChanged(resource, this.battleInfo.getReward(resource, BattleInfo.ETypeReward.total));
            }
        }

        //Treasures collected
        IDictionary<ChestModel, int> curTreasures = this.battleInfo.getCurTreasures();
        foreach (ChestModel chestModel in curTreasures.Keys)
        {
            int nTreasures = curTreasures[chestModel];
            this.onCurNumTreasuresChanged(chestModel, nTreasures);
        }

        IDictionary<ChestModel, int> totalTreasures = this.battleInfo.getTotalTreasures();
        foreach (ChestModel chestModel in totalTreasures.Keys)
        {
            int nTreasures = totalTreasures[chestModel];
            this.onTotalNumTreasuresChanged(chestModel, nTreasures);
        }
        //victory
        if (OnVictoryChanged != null)
        {
            OnVictoryChanged(this.battleInfo.isVictory());
        }
    }
    #endregion

    #region BattleController
    /// <summary>
    /// Runs only from PreBattle up to an end state. curSec drops by dt on every call, but the
    /// end-of-countdown check and the time event happen only on whole-second ticks. Example with dt
    /// 0.4 and timer 0: the first call gives -0.4 and ticks, leaving 0.6. Later calls give 0.2,
    /// then -0.2, which ticks and leaves 0.8.
    /// </summary>
    public void update(float dt, bool isDragPause)
    {
        if (this.battleState != BattleState.WaitForPreBattle && this.battleState != BattleState.BattleEnded_DidStart && this.battleState != BattleState.BattleEnded_DidNotStart)
        {
            float curSec = this.battleInfo.getCurSec() - dt;
            this.battleInfo.setCurSec(curSec);

            this.timer -= dt;
            if (this.timer <= 0)
            {
                // Adding 1 instead of resetting keeps the leftover fraction, so ticks do not drift
                // away from real time.
                this.timer += 1;

                // Because the zero check happens only on ticks, reacting to curSec reaching zero
                // can lag by up to one second.
                if (curSec <= 0)
                {
                    // When the pre-battle countdown ends, the battle starts. startTheBattle resets
                    // curSec to the battle length and timer to 0, so curSec is read again to show
                    // the new full time.
                    if (this.battleState == BattleState.PreBattle)
                    {
                        startTheBattle();
                        curSec = this.battleInfo.getCurSec();
                    }
                    else
                    {
                        endTheBattle();
                    }
                }
                this.updateTime(Mathf.RoundToInt(curSec));
            }
            
            // Battle frames are counted only once the static flag is set and the map is not being
            // dragged.
            if(BATTLE_STARTED && !isDragPause)
            {
            	this.battleFrame++;	
            }

        }
    }

    public void startPreBattle()
    {
        this.battleState = BattleState.PreBattle;
    }
    #endregion

    #region Events

    /// <summary>
    /// timeSec is already an integer, so the rounding passes it through unchanged.
    /// </summary>
    public void updateTime(int timeSec)
    {
        if (this.OnTimeChanged != null)
        {
            this.OnTimeChanged(Mathf.RoundToInt(timeSec));
        }
    }

    /// <summary>
    /// For each spawned building, the wall-excluding counters grow, any chest it holds is added to
    /// the chest totals, and resource buildings have their stored resource registered.
    /// </summary>
    protected void onBuildingSpawnHandler(Building building)
    {
        TID buildingTID = building.buildingModel.TID;

        //added to building to destroy counter
        if (this.takeAccountPercentageDestroyedAndHP(buildingTID))
        {
            ++this.buildingsToDestroyCount;
            ++this.buildingsRemainingToDestroyCount;
        }
        
        string chestModelName = building.buildingModel.ChestStolen;
        if (!string.IsNullOrEmpty(chestModelName))
        {

            ChestModel chestModel = BaseModel<ChestModel>.FindByName(chestModelName, building.buildingModel.ChestStolenLvl);
            this.battleInfo.addTotalChest(chestModel);
            this.onTotalNumTreasuresChanged(chestModel, this.battleInfo.getTotalTreasures()[chestModel]);
        }

        //--------------------------------------------------
        //Total Loot. No need, else we shouldn´t sabe this on the Building.cs file but on other, less general (no abstract) file.

        if (building.getCommonModel().getTID().isBuildingResource())
        {

            // The cast relies on a resource-building TID belonging to a BuildingResource. Any
            // exception from addResource is ignored, so spawn handling carries on.
            BuildingResource buildingRes = (BuildingResource)building;
            try
            {
                //We have to do this once, as it is not certain which resource the building stores. We can ask for the resource then,
                //once it was added/initialzed on the team/attacker. We do it here so the task is completed just once on Building awake
                buildingRes.addResource(0, buildingRes.getResourceStored());
            }
            catch (System.Exception)
            {
            }
        }

    }

    /// <summary>
    /// addCurrentReward caps the current amount at the total, so the event never reports more than
    /// the map holds.
    /// </summary>
    protected void onResourceStolenHandler(Building buildingRes, EResource res, int stolen)
    {
        this.battleInfo.addCurrentReward(res, stolen);

        if (OnCurResourceChanged != null)
        {
            OnCurResourceChanged(res, this.battleInfo.getReward(res, BattleInfo.ETypeReward.cur));
        }
    }

    /// <summary>
    /// One destruction can update the percentage, grant stars and victory, add mana and chests, end
    /// the battle, clear the selection and advance a daily quest, in that order.
    /// </summary>
    protected void onBuildingDestroyed(Building building)
    {
        TID buildingTID = building.buildingModel.TID;
        bool buildingCountAccount = this.takeAccountPercentageDestroyedAndHP(buildingTID);
        float percentage = 0;

        if (buildingCountAccount)
        {
            --this.buildingsRemainingToDestroyCount;
            // Example: with 20 counted and 5 remaining, 1 - 5/20 = 0.75, which is 75 percent. The
            // Max(1, …) avoids dividing by zero when nothing was counted.
            float curPercentage = 1 - ((float)this.buildingsRemainingToDestroyCount / Mathf.Max(1, (float)this.buildingsToDestroyCount));
            percentage = curPercentage * 100;

            this.battleInfo.setCurPercentageDestroyed(curPercentage);
            this.onCurPercentageDestroyedChanged(curPercentage);
        }

        int starsGranted = 0;

        // Destroying the town hall or a monster building grants one star outright, whatever the
        // percentage.
        if (building.buildingModel.TID == TID.TID_BUILDING_TOWN_HALL || building.buildingModel.TID == TID.TID_BUILDING_MONSTER)
        {
            ++starsGranted;
            this.starsController.addStar(1);

            if (building.buildingModel.TID == TID.TID_BUILDING_TOWN_HALL)
            {
                this.townHallDestroyed = true;
            }
        }
        
        if (buildingCountAccount)
        {
            // Only counted buildings add the number of stars that checkStars returns for the new
            // percentage.
            starsGranted += this.starsController.checkStars(percentage);
        }
        

        // Any star granted by this destruction sets victory and notifies listeners.
        if (starsGranted > 0)
        {
            {
                this.battleInfo.setVictory(true);
                if (this.OnVictoryChanged != null)
                {
                    this.OnVictoryChanged(true);
                }
            }



            // The star event gets the current stars read from battleInfo together with the count
            // just granted.
            int fromCurStars = this.battleInfo.getCurStars();
            int fromTotalStars = this.battleInfo.getTotalStars();

            if (this.OnCurStarsChanged != null)
            {
                this.OnCurStarsChanged(fromCurStars, starsGranted);
            }


            if (fromCurStars == fromTotalStars)
            {
                if (this.OnCurStarsEqualTotalStars != null)
                {
                    this.OnCurStarsEqualTotalStars();
                }
            }
        }
        // Buildings with a positive MaxManaStolen give that mana, and the effect plays at the
        // building's blocking center.
        if (building.buildingModel.MaxManaStolen > 0)
        {
            this.gainMana(building.buildingModel.MaxManaStolen, building.getBlockingCenter().x, building.getBlockingCenter().y);
            
        }

        string chestModelName = building.buildingModel.ChestStolen;
        if (!string.IsNullOrEmpty(chestModelName))
        {

            ChestModel chestModel = BaseModel<ChestModel>.FindByName(chestModelName, building.buildingModel.ChestStolenLvl);
            this.battleInfo.collectChest(chestModel);
            this.onCurNumTreasuresChanged(chestModel, this.battleInfo.getCurTreasures()[chestModel]);
        }

        // If no counted building ever spawned, remaining is already 0, so the first destruction of
        // any building ends the battle.
        if (this.buildingsRemainingToDestroyCount == 0)
        {
            if (this.OnAllBuildingsDestroyed != null)
            {
                this.OnAllBuildingsDestroyed();
            }
            this.endTheBattle();
        }

        //unselect building
        if (building.getController().isSelected())
        {
            SingletonMono<TouchController>.Instance.getTouchOnBattleMapEntity().unselectAll();
		}
		
		//Daily Quest in PvP
		if (Singleton<DataPersistent>.Instance.getOtherPlayer().getPlayerInfo().getTID().isPVP()) {
            Player player = Singleton<DataPersistent>.Instance.getMainPlayer();
            DailyQuests quests = (player.DailyQuests);
            foreach (QuestRegister quest in quests.QuestRegisters)
            {
                if(quest.Active)
                {
                    if(quest.Data.QuestTID == TID.TID_QUEST_DESTROY_BUILDINGS && quest.Data.Data == building.buildingModel.Name)
                    {
                        quest.AddCurrentValue(1);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Adds the mana to the attack items and the battle total, then plays the steal effect at the
    /// given map point.
    /// </summary>
    public void gainMana(int mana, float x, float y)
    {
        this.attackItems.addMana(mana);

        this.manaStolen += mana;
        Locator.getEffectSys().playEffect("Steal Mana", new EffectArgs() {
            { EffKey.origin_x, x },
            { EffKey.origin_y, y },
            { EffKey.mana, mana }
            }, false);
        
    }

    protected void onUnitSpawnHandler(Unit unit)
    {

    }

    /// <summary>
    /// Unsubscribes itself so only the first spell spawned while waiting is handled. The delayed
    /// callback then reaches handleMessage, which runs checkEndTheBattle again.
    /// </summary>
    protected void onSpellSpawnHandler(Spell spell)
    {
        if (this.battleState == BattleState.BattleStarted_WaitingToCastSpell)
        {
            //async check to let all units be spawned and updated first (we give a small delay)
            MessageDispatcher.Instance.DispatchMsg(1, this.id, this.id, EvtaDor.Messages.MessageType.Msg_CallBack, null, true, false);

            BattleMapGameEntity.SpellSpawnEvent -= onSpellSpawnHandler;
            this.battleState = BattleState.BattleStarted_WaitingForSpellToTakeEffect;
        }
    }

    #endregion
    #region Victory Logic

    /// <summary>
    /// Resets path finding, defense and unit regulators and animator time, and seeds Utils'
    /// deterministic random with the fixed value 0. The countdown is then replaced by the battle
    /// length.
    /// </summary>
    public void startTheBattle()
    {
        BATTLE_STARTED = true;
        this.battleState = BattleState.BattleStarted_WaitingForLastUnitToDie;
        
        SingletonMono<BattleMap>.Instance.getPathManager().reset();

        Player[] players = Singleton<DataPersistent>.Instance.getPlayers();

        for (int p = 0; p < players.Length; p++)
        {
            List<DefenseBuilding> buildings = players[p].getEntitties().getDefBuildings();
            for (int i = 0; i < buildings.Count; i++)
            {
                buildings[i].resetRegulators();
            }


            List<Unit> units = players[p].getEntitties().getUnits();
            for (int i = 0; i < units.Count; i++)
            {
                units[i].resetRegulators();
            }
        }
        
        Singleton<BattleBatchUpdate>.Instance.getAnimationBBU().resetAnimatorsTime();
        Utils.initDeterministicRandom(0);

        this.battleInfo.setCurSec(this.battleInfo.getTotalSec());
        // A zero timer makes the next update tick at once and publish the new time.
        this.timer = 0;
        this.battleFrame = 0;
        
        if (this.OnStartBattle != null)
        {
            this.OnStartBattle();
        }
    }

    /// <summary>
    /// Only the first call has any effect, because a call made after an end state is reached
    /// returns immediately.
    /// </summary>
    public void endTheBattle()
    {
        if (this.battleState == BattleState.BattleEnded_DidStart || this.battleState == BattleState.BattleEnded_DidNotStart) return;

        // Only PreBattle counts as not started. Any other state, including WaitForPreBattle when
        // the app quits before the map loads, becomes BattleEnded_DidStart.
        if (this.battleState == BattleState.PreBattle)
        {
            this.battleState = BattleState.BattleEnded_DidNotStart;
        }
        else
        {
            this.battleState = BattleState.BattleEnded_DidStart;
        }

        this.onEndBattle();
        this.attackItems.endBattle();
    }


    protected void onUnitDied(Unit unit)
    {
    }

    /// <summary>
    /// Subscribed on the attacker's entities in onBattleMapLoaded, so every removed attacking unit
    /// triggers a check for the end of the battle.
    /// </summary>
    protected void onAtkUnitRemovedHandler(Unit unit)
    {
        this.checkEndTheBattle();
    }

    /// <summary>
    /// Acts only in the three started waiting states and does nothing otherwise. The checks run in
    /// order: attack items still to spawn or units still alive, then a spell that could change the
    /// result, then projectiles in flight, and otherwise the battle ends.
    /// </summary>
    private void checkEndTheBattle()
    {
        switch (this.battleState)
        {

            case BattleState.BattleStarted_WaitingForLastUnitToDie:
            case BattleState.BattleStarted_WaitingForLastProjToImpact:
            case BattleState.BattleStarted_WaitingForSpellToTakeEffect:

                // While attack items remain unspawned or the main player still has units, the
                // controller goes back to waiting for the last unit.
                if (!this.attackItems.allSpawn() || Singleton<DataPersistent>.Instance.getMainPlayer().getEntitties().getNumUnits() > 0)
                {
                    //remains in the same state
                    this.battleState = BattleState.BattleStarted_WaitingForLastUnitToDie;
                }
                else if (this.canSpawnSpellThatWillModifyBattleResult())
                {
                    BattleMapGameEntity.SpellSpawnEvent += onSpellSpawnHandler;
                    this.battleState = BattleState.BattleStarted_WaitingToCastSpell;
                }
                else if (Singleton<DataPersistent>.Instance.getAttacker().getEntitties().getProjectiles().Count > 0)
                {
                    // While attacker projectiles remain, a callback half a unit of dispatcher time
                    // later repeats this check, looping until none are left.
                    MessageDispatcher.Instance.DispatchMsg(0.5f, this.id, this.id, EvtaDor.Messages.MessageType.Msg_CallBack, null, true, false);
                    this.battleState = BattleState.BattleStarted_WaitingForLastProjToImpact;
                }
                else
                {
                    this.endTheBattle();
                }
                break;
        }
    }

    private bool canSpawnSpellThatWillModifyBattleResult()
    {
        return false;
    }

    /// <summary>
    /// Removes itself before checking again, so each subscription leads to one check.
    /// </summary>
    private void onProjectileDied(Projectile p)
    {
        BattleMapGameEntity.ProjectileDied -= onProjectileDied;
        this.checkEndTheBattle();
    }
    #endregion

    #region Load
    /// <summary>
    /// Tallies the defender's stealable loot and town hall gold into the totals before the visual
    /// events and before addCurrentReward starts capping against them. It then enters PreBattle,
    /// which lets update run the countdown.
    /// </summary>
    protected void onBattleMapLoaded(GameScene gameScene)
    {
        Singleton<DataPersistent>.Instance.getAttacker().getEntitties().OnUnitRemoved += onAtkUnitRemovedHandler;

        IList<Building> totalBuildings = Singleton<DataPersistent>.Instance.getDefender().getEntitties().getBuildings();

        for (int i = 0; i < totalBuildings.Count; i++)
        {
            if (totalBuildings[i].buildingModel.TID.isBuildingResource())
            {
                BuildingResource b = (BuildingResource)totalBuildings[i];
                StolenLoot[] canbeStolen = b.getLootCanBeStolen();
                if (canbeStolen != null)
                {
                    for (int j = 0; j < canbeStolen.Length; j++)
                    {
                        //between resource and StolenLoot
                        StolenLoot sl = canbeStolen[j];
                        // handlesResource skips resources that have no row in the reward table,
                        // since their index would be -1.
                        if (sl != null && this.battleInfo.handlesResource(sl.getResType()))
                        {
                            this.battleInfo.addTotalReward(sl.getResType(), sl.getLootCanBeStolen());
                        }
                    }
                }
            }

            if (totalBuildings[i].buildingModel.TID == TID.TID_BUILDING_TOWN_HALL) {
                TownHall th = (TownHall)totalBuildings[i];
                // The town hall's stored amount adds to the gold total.
                this.battleInfo.addTotalReward(EResource.GOLD, th.Storage.get());
            }
        }

        this.triggerAllVisualEvents();
        this.startPreBattle();
    }

    /// <summary>
    /// Removing a handler that is not subscribed does nothing in C#, so the ProjectileDied and
    /// SpellSpawnEvent removals are harmless when those handlers were never added.
    /// </summary>
    public void clear ()
	{
        BattleMapGameEntity.BuildingSpawnEvent -= onBuildingSpawnHandler;
        BattleMapGameEntity.ResourceStolenEvent -= onResourceStolenHandler;

		BattleMapGameEntity.BuildingDestroyedEvent -= onBuildingDestroyed;
		BattleMapGameEntity.UnitPostSpawnEvent -= onUnitSpawnHandler;
		Singleton<DataPersistent>.Instance.getMainPlayer().getEntitties().OnUnitRemoved -= onAtkUnitRemovedHandler;
        BattleMapGameEntity.UnitDiedEvent -= onUnitDied;
        BattleMapGameEntity.ProjectileDied -= onProjectileDied;
        BattleMapGameEntity.SpellSpawnEvent -= onSpellSpawnHandler;

        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapLoaded;

        if (attackItems != null)
        {
            attackItems.clear();
        }

        battleEffects.clear();

        BATTLE_STARTED = false;
	}
    #endregion


    #region private methods
    /// <summary>
    /// Walls and stone walls are left out of both the building counts and the destroyed percentage.
    /// </summary>
    private bool takeAccountPercentageDestroyedAndHP(TID tid)
    {
        return (tid != TID.TID_BUILDING_WALL && tid != TID.TID_BUILDING_STONE_WALL);
    }
    #endregion
    #region gets
    public BattleInfo getBattleInfo()
    {
        return this.battleInfo;
    }
    public int getManaStolenOnBattle()
    {
        return (int)(this.manaStolen);
    }
    public bool isTownHallDestoyed()
    {
        return this.townHallDestroyed;
    }
    public bool isBattleEnded()
    {
        return this.battleState == BattleState.BattleEnded_DidStart || this.battleState == BattleState.BattleEnded_DidNotStart;
    }

    /// <summary>
    /// True for the started states and for BattleEnded_DidStart, so it stays true after a battle
    /// that really began has ended. It is false for PreBattle and BattleEnded_DidNotStart.
    /// </summary>
    public bool isBattleStarted()
    {
        return this.battleState == BattleState.BattleEnded_DidStart 
            || this.battleState == BattleState.BattleStarted_WaitingForLastUnitToDie 
            || this.battleState == BattleState.BattleStarted_WaitingForLastProjToImpact 
            || this.battleState == BattleState.BattleStarted_WaitingToCastSpell 
            || this.battleState == BattleState.BattleStarted_WaitingForSpellToTakeEffect;
    }

    public BattleState getBattleState()
    {
        return this.battleState;
    }

    public AttackItems getAttackItems()
    {
        return attackItems;
    }

    public void setAttackItems(AttackItems atckItems)
    {
        this.attackItems = atckItems;
    }
    #endregion

    /// <summary>
    /// The base class gets the first chance. Only a Msg_CallBack it does not handle runs
    /// checkEndTheBattle again, which is how the delayed projectile and spell callbacks return.
    /// </summary>
    public override bool handleMessage(Telegram telegram)
    {
        bool handled = false;

        handled = base.handleMessage(telegram);
        if (!handled && telegram.msg == EvtaDor.Messages.MessageType.Msg_CallBack)
        {
            //when the unit has been spawned it´s 100% for following updates, so we don´t have to register them here. Order of unit spawn is
            //important in terms of collborative detection between them.

            this.checkEndTheBattle();
            handled = true;
        }
        return handled;
    }

    public int getBattleFrame()
    {
        return this.battleFrame;
    }

    /// <summary>
    /// Nulling every event lets go of all listeners. BattleManager.onGameClose calls this after
    /// clear.
    /// </summary>
    public void dispose()
    {
        if (this.attackItems != null)
        {
            this.attackItems.dispose();
        }

        this.OnTotalStarsChanged = null;
        this.OnCurStarsChanged = null;
        this.OnCurHeroXPChanged = null;
        this.OnTotalHeroXPChanged = null;
        this.OnCurStarsEqualTotalStars = null;
        this.OnCurPercentageDestroyedChanged = null;
        this.OnTimeChanged = null;
        this.OnCurTreasureCollected = null;
        this.OnCurNumTreasuresChanged = null;
        this.OnTotalNumTreasuresChanged = null;
        this.OnVictoryChanged = null;
        this.OnAllBuildingsDestroyed = null;
        this.OnCurResourceChanged = null;
        this.OnTotResourceChanged = null;
        this.OnEndBattle = null;
        this.OnPostEndBattle = null;
        this.OnStartBattle = null;
        SingletonMono<GameApplication>.Instance.OnAppQuitEvent -= this.handleOnAppQuitEvent;

    }
}
