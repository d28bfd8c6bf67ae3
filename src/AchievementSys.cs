using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using EvtaDor.Framework.TriggerSys;
using System;

/** System that takes all the jsons and manages all the triggers */
public class AchievementSys
{
    // delegates for the event
    public delegate void AchievementStatusChange(AchievementInfo info);
    public delegate void AchievementLoaded();

    // events fro the achievement system
    public event AchievementStatusChange  onFinishAchievement; // event whne an achievement is finish
    public event AchievementStatusChange  onClaimAchievement;  // event when an achievement is claim
    public event AchievementLoaded        onFinishLoad;        // event when the achievements were loaded

    // seperator for savein the file
    const char SEPARATOR = '$';

    // all the triggers that are set in the player
    private List<int> _triggerIds;

    // point of the palyer
    private int _achievementsPoints;

    // is the system loaded
    private bool _finishLoad;

    // all the current achievements
    private Dictionary<TAction, List<AchievementInfo>> _currentAchievements;
    private HashSet<string>                            _completedAchievements;

    // all the quest
    private List<AchievementInfo> _dailyAchievements;

    // the player
    private Player _player;

    // variable listen to the events
    private ObscuredInt _townHallDestoyed;
    private ObscuredInt _goldStolen;
    private ObscuredInt _goldCollected;
    private ObscuredInt _defenseWon;
    private ObscuredInt _defenseCount;
    private ObscuredInt _attackWon;
    private ObscuredInt _attackCount;

    //for the server
    private SimpleJSON.JSONNode _offersRaw;
    private bool _waitingForServerAnswer; //used to not allow to request daily achievements until the server respond that all the info has been well saved
    private AchievementInfo _dailyAchievementBeingRequest; //used to know the achievement we are just sending to server
    /** constructor of the achievement */
    public AchievementSys(SimpleJSON.JSONNode gameState, Player player)
    {
        // init the variable that need to be declared
        _finishLoad = false;
        _player = player;
        _triggerIds = new List<int>();

        // set defaults value for the achievement
        setDefaultValues();

        // load all the status
        loadStats(gameState["stats"]);

        // leader the quest
        loadQuest(gameState["qst"]["qst"]);

        // load the offer
        loadOffers(gameState["qst"]["offers"]);

        // load the completed achievements
        loadCompletedAchievements();

        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapLoaded;
    }

    /** load the raw offer */
    private void loadOffers(SimpleJSON.JSONNode jsonNode)
    {
        // get the raw offer
        _offersRaw = jsonNode;
    }

    /** return the jsonNode*/
    public SimpleJSON.JSONNode getOffersRaw()
    {
        return _offersRaw;
    }

    /** set the default values */
    private void setDefaultValues()
    {
        _townHallDestoyed = 0;
        _goldStolen       = 0;
        _goldCollected    = 0;
        _defenseWon       = 0;
        _defenseCount     = 0;
        _attackWon        = 0;
        _attackCount      = 0;
    }

    /** load all the stats of the packet */
    private void loadStats(SimpleJSON.JSONNode stats)
    {
        _townHallDestoyed = stats["td"].AsInt;
        SimpleJSON.JSONNode resources = stats["r"];
        if (resources.Count > 0)
        {
            SimpleJSON.JSONNode steal = resources["s"];
            if (steal.Count > 0)
                _goldStolen = steal["g"].AsInt;
            SimpleJSON.JSONNode collect = resources["c"];
            if (collect.Count > 0)
                _goldCollected = collect["g"].AsInt;
        }
        SimpleJSON.JSONNode defense = stats["d"];
        if (defense.Count > 0)
        {
            _defenseWon = defense["w"].AsInt;
            _defenseCount = defense["c"].AsInt;
        }
        SimpleJSON.JSONNode attack = stats["a"];
        if (attack.Count > 0)
        {
            _attackWon = attack["w"].AsInt;
            _attackCount = attack["c"].AsInt;
        }
    }

    /** load all the quest for the packet */
    private void loadQuest(SimpleJSON.JSONNode quest)
    {
        _dailyAchievements = new List<AchievementInfo>();
        AchievementInfo dqInfo;
        AchievementModel model;
        foreach (KeyValuePair<string, SimpleJSON.JSONNode> json in quest.AsObject)
        {
            model = BaseModel<AchievementModel>.FindByName(json.Key);
            dqInfo = new AchievementInfo(model);
            dqInfo.setValue(json.Value["c"].AsInt);
            dqInfo.completionTime = json.Value["ct"].AsDouble;
            dqInfo.totalCount = json.Value["tc"].AsInt;
            _dailyAchievements.Add(dqInfo);
        }
    }

    /** load all the completed achievements */
    private void loadCompletedAchievements()
    {
        _completedAchievements = new HashSet<string>();
        string ac = Singleton<SaveSys>.Instance.getString("ACHIEVEMENT_POINTS", string.Empty, SaveSys.Mode.Local);
        _achievementsPoints = string.IsNullOrEmpty(ac) ? 0 : int.Parse(ac);
        // get all the string and parse it
        string str = Singleton<SaveSys>.Instance.getString("ACHIEVEMENTS", string.Empty, SaveSys.Mode.Local);
        string[] achArr = str.Split(SEPARATOR);
        for (int i = 0; i < achArr.Length; i++)
        {
            achArr[i] = achArr[i].Trim();

            // if the string is valid
            if (!string.IsNullOrEmpty(achArr[i]))
                _completedAchievements.Add(achArr[i]);
        }
    }

    /** event when the battle map has been loaded */
    private void onBattleMapLoaded(GameScene gameScene)
    {
        // only calculate in the home
        if (gameScene.isVillage())
        {
            // create the current achievements
            calculateCurrentAchievement();
            _player.getPlayerInfo().OnPlayerLevelChanged -= onPlayerLevelUp;
            _player.getPlayerInfo().OnPlayerLevelChanged += onPlayerLevelUp;
        }
    }

    /** when the player levels up */
    private void onPlayerLevelUp(int level)
    {
        calculateCurrentAchievement();
    }

    /** from the model create the list that tell what is the current achivement for every action */
    private void calculateCurrentAchievement()
    {
        _currentAchievements = new Dictionary<TAction, List<AchievementInfo>>();

        // get all the models
        AchievementModel[] allModels = BaseModel<AchievementModel>.getAllExcelRows();

        // all the actions the player needs to watch, and create all the triggers
        HashSet<TAction> createTrigger = new HashSet<TAction>();
        {
            List<AchievementInfo> list;
            AchievementInfo info, dailyInfo;
            TAction action;
            AchievementModel model;
            int index; // index of the added model
            for (int i = 0; i < allModels.Length; i++)
            {
                // get the model
                model = allModels[i];

                // is the model current available for the player
                if (checkIfIsCurrentAvailable(model))
                {
                    // create the quest Info
                    info = new AchievementInfo(model);

                    // convert the string in the action
                    action = stringToEAchivemenetActions(info.model.Action);

                    // and add it to the current achievements
                    if (_currentAchievements.TryGetValue(action, out list))
                    {
                        index = list.Count;
                        list.Add(info);
                    }
                    else
                    {
                        list = new List<AchievementInfo>();
                        index = list.Count;
                        list.Add(info);
                        _currentAchievements.Add(action, list);
                    }

                    // add the action to the list of action to create
                    if (!createTrigger.Contains(action))
                    {
                        createTrigger.Add(action);
                    }

                    // update the current achievement
                    updateCurrentStatus(info, false);

                    // if this is a daily quest, I need to add the daily
                    if (info.model.Type == "Daily")
                    {
                        dailyInfo = getDailyAchievementInfo(info.model.Name);

                        // if there is not a previous daily quest, add one
                        if (dailyInfo == null)
                            _dailyAchievements.Add(info);

                        // else, just add that one instead of creating this one
                        else
                            list[index] = dailyInfo;
                    }
                }
            }
        }
        // create all the triggers
        createAllTriggers(createTrigger);

        // do the finish load call back
        _finishLoad = true;
        if (onFinishLoad != null)
            onFinishLoad();
    }

    /// <summary>
    /// Claers all the current triggers of the user.
    /// </summary>
    /// <param name="allowExceptions">Not used.</param>
    private void clearAllTriggers(bool allowExceptions = false)
    {
        TriggerSys triggerSys = _player.getTriggerSys();
        for (int i = 0; i < _triggerIds.Count; i++)
            triggerSys.removeTrigger(_triggerIds[i]);
        // reset the add triggers
        _triggerIds.Clear();
    }

    /** create all the responses to the triggers */
    private void createAllTriggers(HashSet<TAction> createTrigger)
    {
        // remove all the other responses
        clearAllTriggers();

        // get the systeem
        TriggerSys triggerSys = _player.getTriggerSys();
        TriggerCondition condition;
        Trigger trigger = null;
        bool exist = false;
        foreach (TAction action in createTrigger)
        {
            // get the quest model
            TAction act = action;

            // create the condition
            condition = new TriggerCondition(999999, act);

            exist = true;
            switch (act)
            {
                case TAction.ach_upgrade:
                    trigger = new Trigger(Connector.AND, new TriggerResponseUpgradeBuilding(_player), condition, false);
                    break;
                case TAction.ach_remove:
                    trigger = new Trigger(Connector.AND, new TriggerResponseRemoveEnvironment(_player), condition, false);
                    break;
                case TAction.ach_join_clan:
                    trigger = new Trigger(Connector.AND, new TriggerResponseJoinClan(_player), condition, false);
                    break;
                case TAction.ach_finish_daily_quest:
                    trigger = new Trigger(Connector.AND, new TriggerResponseFinishDailyQuest(_player), condition, false);
                    break;
                case TAction.ach_finish_quest:
                    trigger = new Trigger(Connector.AND, new TriggerResponseFinishAreaDailyQuest(_player), condition, false);
                    break;
                case TAction.ach_research:
                    trigger = new Trigger(Connector.AND, new TriggerResponseResearch(_player), condition, false);
                    break;
                case TAction.ach_finish_bandit_campaign:
                    trigger = new Trigger(Connector.AND, new TriggerResponseFinishBanditCampaign(_player), condition, false);
                    break;
                case TAction.ach_open_star_chest:
                    trigger = new Trigger(Connector.AND, new TriggerResponseOpenStarChest(_player), condition, false);
                    break;
                case TAction.ach_daily_quest:
                    trigger = new Trigger(Connector.AND, new TriggerResponseDailyChest(_player), condition, false);
                    break;
                case TAction.ach_collect_gold:
                    trigger = new Trigger(Connector.AND, new TriggerResponseCollectGold(_player), condition, false);
                    break;
                case TAction.ach_battle_pvp_stars:
                    trigger = new Trigger(Connector.AND, new TriggerResponseBattlePVPStars(_player), condition, false);
                    break;
                default:
                    exist = false;
                    break;
            }
            if (exist)
            {
                int res = triggerSys.addTrigger(trigger);
                _triggerIds.Add(res);
            }
        }
    }

    /** return if the achievement is current available */
    private bool checkIfIsCurrentAvailable(AchievementModel model)
    {
        // if the achivement has already completed, return false
        if (_completedAchievements.Contains(model.Name))
            return false;

        // if the player does not reach the right achievement level, return false
        if (model.LevelRequired > _player.getPlayerInfo().getPlayerLevel())
            return false;

        // get all the prerequisites, and  if the player does not has one of them completed
        // return false
        string[] preRequisite = model.PreRequisite.Split(',');
        for (int i = preRequisite.Length - 1; i >= 0; i--)
        {
            if (!string.IsNullOrEmpty(preRequisite[i]) && !_completedAchievements.Contains(preRequisite[i]))
                return false;
        }
        return true;
    }

    /** checks if the packet has finish the quest */
    private void checkFinish(AchievementInfo info)
    {
        if (info.isFinish() && onFinishAchievement != null)
            onFinishAchievement(info);
    }

    /** update the current status */
    private void updateCurrentStatus(AchievementInfo info, bool checkIfFinish = true)
    {
        // get the action that we are going to tigher
        TAction action = (TAction)Enum.Parse(typeof(TAction), info.model.Action);
        switch (action)
        {
            case TAction.ach_upgrade:
                updateUpgradeStatus(info, checkIfFinish);
                break;
            case TAction.ach_remove:
                updateRemoveStatus(info, checkIfFinish);
                break;
            case TAction.ach_reach_crowns:
                updateReachCrownStatus(info, checkIfFinish);
                break;
            case TAction.ach_join_clan:
                updateJoinClanStatus(info, checkIfFinish);
                break;
            case TAction.ach_research:
                updateResearchStatus(info, checkIfFinish);
                break;
            case TAction.ach_finish_daily_quest:
                updateFinishDailyQuestStatus(info, checkIfFinish);
                break;
            case TAction.ach_finish_quest:
                updateFinishAreaQuestStatus(info, checkIfFinish);
                break;
            case TAction.ach_finish_bandit_campaign:
                updateFinishBanditCampaignStatus(info, checkIfFinish);
                break;
            case TAction.ach_open_star_chest:
                updateOpenStarChestStatus(info, checkIfFinish);
                break;
            case TAction.ach_daily_quest:
                updateDailyQuestStatus(info, checkIfFinish);
                break;
            case TAction.ach_steal_gold:
                updateStealGoldStatus(info, checkIfFinish);
                break;
            case TAction.ach_collect_gold:
                updateCollectGoldStatus(info, checkIfFinish);
                break;
            case TAction.ach_destroy_townhall:
                updateDestroyTownHallStatus(info, checkIfFinish);
                break;
            case TAction.ach_win_defence:
                updateDefenseStatus(info, checkIfFinish);
                break;
            case TAction.ach_win_pvp_attack:
                updatePVPAttackStatus(info, checkIfFinish);
                break;
            case TAction.ach_battle_pvp_stars:
                updateBattlePVPStars(info, checkIfFinish);
                break;
            case TAction.ach_daily_quest_claim:
                updateDailyQuestCompleted(info, checkIfFinish);
                break;
            case TAction.ach_battle_pve_stars:
                updateBattlePVEStars(info, checkIfFinish);
                break;
            default:
                break;
        }
        if (checkIfFinish)
            checkFinish(info);
    }

    /** update the status of joining a clan */
    private void updateJoinClanStatus(AchievementInfo info, bool checkIfFinish = true)
    {
        info.setValue(_player.getClanSys().hasClan() ? 1 : 0);
    }

    /** update the status of the upgrade */
    private void updateUpgradeStatus(AchievementInfo info, bool checkIfFinish = true)
    {
        // get which is the tid to check
        List<TID> tids = updateUpgradeStatusActionDataBuildingToTID(info);

        // start counting from zero
        info.setValue(0);
        for (int i = tids.Count - 1; i >= 0; i--)
        {
            // get the entyties
            List<BattleMapGameEntity> entites = new List<BattleMapGameEntity>();
            if (tids[i].isBuilding())
            {
                List<Building> buildings = SingletonMono<BattleMap>.Instance.getAllBuildingsByType(tids[i]);
                foreach (Building building in buildings)
                    entites.Add(building);
            }
            else
            {
                List<Trap> traps = Singleton<DataPersistent>.Instance.getDefender().getEntitties().getTraps();
                foreach (Trap trap in traps)
                {
                    if (trap.getCommonModel().getTID() == tids[i])
                        entites.Add(trap);
                }
            }


            for (int j = entites.Count - 1; j >= 0; j--)
            {
                // if it's being created, continue
                if (entites[j].getController().isCreating())
                    continue;

                // if the level is as the target, add one
                if (entites[j].getCommonModel().getLevel() >= info.model.ActionTarget)
                    info.setValue(info.getValue() + 1);
            }
        }
    }

    /** gets all the tids that need to be checked */
    private List<TID> updateUpgradeStatusActionDataBuildingToTID(AchievementInfo info)
    {
        List<TID> tids = new List<TID>();
        string[] names = info.model.ActionData.Split(',');
        for (int i = names.Length - 1; i >= 0; i--)
        {
            names[i] = names[i].Trim();
            if (!string.IsNullOrEmpty(names[i]))
            {
                try
                {
                    // first get if is a building
                    BuildingModel buildingModel = BaseModel<BuildingModel>.FindByName(names[i]);
                    if (buildingModel != null)
                        tids.Add(buildingModel.TID);
                    else
                    {
                        TrapModel trapModel = BaseModel<TrapModel>.FindByName(names[i]);
                        if (trapModel != null)
                            tids.Add(trapModel.TID);
                    }
                }
                catch (Exception)
                {
                    Debug.LogWarning("buildnig |" + names[i] + "| not found");
                }
            }
        }
        return tids;
    }

    /** update all the triggers that have */
    public void updateAllPerAction(TAction action)
    {
        List<AchievementInfo> list;
        if (_currentAchievements.TryGetValue(action, out list))
        {
            for (int i = list.Count - 1; i >= 0; i--)
                updateCurrentStatus(list[i]);
        }
    }

    /** update the all environment you removed */
    private void updateRemoveStatus(AchievementInfo info, bool checkIfFinish = true)
    {
        // ok, we don't care of the previous value, we should count all the tree you removed.
        int valueSmall = 0;
        int valueBig = 0;

        // calen all the small plant, and all the big ones
        foreach (EnvironmentEntity envEntity in Singleton<DataPersistent>.Instance.getDefender().getEntitties().getEnv())
        {
            if (envEntity.envModel.isBig())
                valueBig++;
            else if (envEntity.envModel.isSmall())
                valueSmall++;
        }

        valueSmall = 0 - valueSmall;
        valueBig = 58 - valueBig;

        // return the actual value per action data
        if (info.model.ActionData == "small")
            info.setValue(valueSmall);
        else if (info.model.ActionData == "big")
            info.setValue(valueBig);
    }

    /** update the quest of reaching the crown status */
    private void updateReachCrownStatus(AchievementInfo info, bool checkIfFinish = true)
    {
        // the crows a playes has
        int crowns = _player.getPlayerInfo().getCrowns();
        info.setValue(crowns);
    }

    /** Update the quest of finish the daily quest status */
    private void updateFinishDailyQuestStatus(AchievementInfo info, bool checkIfFinish = true)
    {
        if (_player != null)
        {
            int val = 0;
            info.setValue(val);
        }
    }

    /** Update the quest of finish the area quests */
    private void updateFinishAreaQuestStatus(AchievementInfo info, bool checkIfFinish = true)
    {
        if (_player != null)
        {
            int val = 0;
            info.setValue(val);
        }
    }


    /** Update the quest of researching */
    private void updateResearchStatus(AchievementInfo info, bool checkIfFinish = true)
    {
        if (_player != null)
        {
            int value = 0;
            foreach (KeyValuePair<TID, ObscuredInt> keyPair in _player.getResearchInfo().getAllResearch())
                value += (int)keyPair.Value - 1;
            info.setValue(value);
        }
    }

    /** Update the quest of open an star chest */
    private void updateOpenStarChestStatus(AchievementInfo info, bool checkIfFinish = true)
    {
        if (_player != null)
        {
            int val = _player.getSingleChestController().getSequenceIndex();
            info.setValue(val);
        }
    }

    /** Update the quest of doing a daily quest */
    private void updateDailyQuestStatus(AchievementInfo info, bool checkIfFinish = true)
    {
        // if I'm intrying the update the info
        if (_player != null)
        {
            // add the value of the player
            int val = _player.getQuestController().getQuestCompleted();
            info.setValue(val);
        }
    }

    /** Update the quest of Finisih the bandit campaign */
    private void updateFinishBanditCampaignStatus(AchievementInfo info, bool checkIfFinish = true)
    {
        // if I'm intrying the update the info
        if (_player != null)
        {
            // add the value of the player
            int val = _player.getBanditCampaign().getMapLevel();
            info.setValue(val);
        }
    }

    /** Update the quest of what has the player in the gold */
    private void updateCollectGoldStatus(AchievementInfo info, bool checkIfFinish = true)
    {
        info.setValue(_goldCollected);
    }

    /** Update the quest of how much gold the player has steal */
    private void updateStealGoldStatus(AchievementInfo info, bool checkIfFinish = true)
    {
        info.setValue(_goldStolen);
    }

    /** update the quest of how many times the player has destroyed the townhall */
    private void updateDestroyTownHallStatus(AchievementInfo info, bool checkIfFinish = true)
    {
        info.setValue(_townHallDestoyed);
    }

    /** update the quest of how many defense the player has won*/
    private void updateDefenseStatus(AchievementInfo info, bool checkIfFinish = true)
    {
        info.setValue(_defenseWon);
    }

    /** update the quest to react a pvp attack status */
    private void updatePVPAttackStatus(AchievementInfo info, bool checkIfFinish = true)
    {
        info.setValue(_attackWon);
    }

    private void updateBattlePVPStars(AchievementInfo info, bool checkIfFinish = true)
    {
        if (checkIfFinish)//here we use checkIfFinish to know if we must save the achievement because we have finished a battle
        {
            // send the achievements to save
            saveDataInServer();
        }
    }

    /** Update the quest of the stars won in the bandit campaign */
    private void updateBattlePVEStars(AchievementInfo info, bool checkIfFinish = true)
    {
        int val = Singleton<DataPersistent>.Instance.getMainPlayer().getBanditCampaign().getStars();
        info.setValue(val);
    }

    /** update the daily quest acivement  */
    private void updateDailyQuestCompleted(AchievementInfo info, bool checkIfFinish = true)
    {
        AchievementInfo find = Singleton<DataPersistent>.Instance.getMainPlayer().getAchievementSys().getDailyAchievementInfo(TAction.ach_battle_pvp_stars);
        if (find != null)
        {
            info.setValue((int)find.totalCount);
        }
    }

    /** returns the accumulative value of the quest */
    public static int getAccumulativeValue(AchievementModel model)
    {
        int value = 0;
        string name = model.PreRequisite;
        AchievementModel initModel = model;
        int count = 100;
        try
        {
            while (!string.IsNullOrEmpty(name) && count-- > 0)
            {
                model = BaseModel<AchievementModel>.FindByName(name);
                value += model.ActionCount;
                name = model.PreRequisite;
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Error getting the presequisites of achievement model " + initModel.Name);
        }
        return value;
    }

    /** Claimts the quest from the achievement system */
    public void claimAchievement(AchievementInfo info, bool checkIfFinish = true)
    {
        if (info.model.Type != "Daily")
        {
            // get the gem reward
            int value = info.getGemReward();

            // give the quest
            Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().modifyCurrentValue(EResource.GEMS, value);

            // seend to the server
            Prot2D.Game.Client.sendCmd(Prot2D.Game.CMD.ClaimAchievement, this, info.model.Name);


            // remove the quest        
            removeAchievements(stringToEAchivemenetActions(info.model.Action), info.model.Name);

            // call back
            if (onClaimAchievement != null)
                onClaimAchievement(info);
        }
        else if(!_waitingForServerAnswer)
        {
            claimDailyAchievement(info);
        }
    }

    /** Claims the daily achievement. Getting the reward and updating all the achievement and sending a request*/
    private void claimDailyAchievement(AchievementInfo info)
    {
        _dailyAchievementBeingRequest = info;
        // give the resources, keeping only what was really given
        int gold = info.getGoldReward();
        gold -= Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().modifyCurrentValue(EResource.GOLD, gold);
        int stones = info.getStoneReward();
        stones -= Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().modifyCurrentValue(EResource.STONES, stones);

        // send to the server
        Prot2D.Game.Client.sendCmd(Prot2D.Game.CMD.ClaimDailyAchievement, this, info.model.Name, SingletonMono<GlobalTimePlanner>.Instance.nowSec().ToString(), gold.ToString(), stones.ToString());

        //set new time on the achievement
        _dailyAchievementBeingRequest.setNextCompletionTime();
        //set value on the achievement
        _dailyAchievementBeingRequest.setValue(0);
        _dailyAchievementBeingRequest.totalCount++;

        // make a callback
        if (onClaimAchievement != null)
            onClaimAchievement(_dailyAchievementBeingRequest);

        _waitingForServerAnswer = true;

        // recalculate all the achievements
        calculateCurrentAchievement();
    }

    /** Called when the server answers the daily achievement claim */
    private void onClaimDailyAchievement(Prot2D.Game.ClientAction response)
    {
        if (response.success())
        {
            // save all the data
            saveDataInServer();
        }
        _waitingForServerAnswer = false;
    }


    public void removeAchievements(TAction action, string name)
    {
        List<AchievementInfo> list;
        if (_currentAchievements.TryGetValue(action, out list))
        {
            // one by one removing the info
            for (int i = list.Count - 1; i >= 0; i--)
            {
                if (list[i].model.Name == name)
                {
                    _completedAchievements.Add(name);
                    list.RemoveAt(i);
                    if (list.Count <= 0)
                        _currentAchievements.Remove(action);
                }
            }

            // recalculate all the achievments
            calculateCurrentAchievement();

            // save
            saveCompletedAchievementInPlayerPref();
        }
    }

    /** from all the offers in the shop dialog, and the achievements, save all the data
     * in the server */
    public void saveDataInServer()
    {
        // get all the achievements in the shop
        ShopOffers offers = SingletonMono<GUIManager>.Instance.getGUIDialogContent<GUIShop>(GUIManager.EDialogs.Shop).getShopOffers();

        // crate the json
        SimpleJSON.JSONNode json = SimpleJSON.JSONNode.Parse("{}", false);

        // save were the offers and the quests
        offers.saveOffers(json);
        // save the quests
        saveDailyAchievements(json);

        // at the end, make it not wait anymore
        _waitingForServerAnswer = false;
    }

    /** Saves the daily achivements in the server */
    private void saveDailyAchievements(SimpleJSON.JSONNode parent)
    {
        // crate the json
        SimpleJSON.JSONNode json = SimpleJSON.JSONNode.Parse("{}", false);
        {
            SimpleJSON.JSONNode node;
            for (int i = 0; i < _dailyAchievements.Count; i++)
            {
                node = SimpleJSON.JSONNode.Parse("{}", false);
                node["c"].AsInt = _dailyAchievements[i].getValue();
                node["ct"].AsDouble = _dailyAchievements[i].completionTime;
                node["tc"].AsInt = _dailyAchievements[i].totalCount;
                json[_dailyAchievements[i].model.Name] = node;
            }
        }
        parent["qst"] = json;
    }

    /** save the complete achievements in the player pref */
    private void saveCompletedAchievementInPlayerPref()
    {
        string str = string.Empty;
        foreach (string strI in getAchivementsFinished())
            str += strI + SEPARATOR;
        // save the secuence that the user has seen
        Singleton<SaveSys>.Instance.setString("ACHIEVEMENTS", str, SaveSys.Mode.Local);
    }

    /** get the daily achievement info */
    public AchievementInfo getDailyAchievementInfo(string name)
    {
        for (int i = _dailyAchievements.Count - 1; i >= 0; i--)
        {
            if (_dailyAchievements[i].model.Name == name)
                return _dailyAchievements[i];
        }
        return null;
    }

    /** get the daily achievement info */
    public AchievementInfo getDailyAchievementInfo(TAction action)
    {
        string act = action.ToString();
        for (int i = _dailyAchievements.Count - 1; i >= 0; i--)
        {
            if (_dailyAchievements[i].model.Action == act)
                return _dailyAchievements[i];
        }
        return null;
    }

    /** add gold collected */
    public void addGoldCollect(int amount)
    {
        _goldCollected += amount;
    }

    /** add the achievements points amout */
    public void addAchievementsPoints(int amount)
    {
        _achievementsPoints += amount;
    }

    /** Returns the amount of achievements points */
    public int getAchievementsPoints()
    {
        return _achievementsPoints;
    }

    /** returns all the accomplished achievement infos groupped by action */
    public Dictionary<TAction, List<AchievementInfo>> getAllAchivementsInProgress()
    {
        return _currentAchievements;
    }

    /** Returns all the achievement models without group by actions*/
    public List<string> getAchivementsFinishedList()
    {
        List<string> res = new List<string>();
        foreach (string model in _completedAchievements)
        {
            res.Add(model);
        }
        return res;
    }

    /** Return all the achievement string */
    public HashSet<string> getAchivementsFinished()
    {
        return _completedAchievements;
    }

    /** Returns all the accomplished achievement models*/
    public List<AchievementModel> getAchivementsModelsFinished()
    {
        List<AchievementModel> res = new List<AchievementModel>();
        foreach (string model in _completedAchievements)
        {
            res.Add(BaseModel<AchievementModel>.FindByName(model));
        }
        return res;
    }


    public int getNumAchievementsToClaim()
    {
        int res = 0;
        foreach (KeyValuePair<TAction, List<AchievementInfo>> pair in _currentAchievements)
        {
            for (int i = pair.Value.Count - 1; i >= 0; i--)
            {
                if (pair.Value[i].getValue() >= pair.Value[i].getTargetCount())
                {
                    res++;
                }
            }
        }
        return res;
    }

    /** Parses from string to action */
    public static TAction stringToEAchivemenetActions(string actionStr)
    {
        return (TAction)Enum.Parse(typeof(TAction), actionStr);
    }

    /** check if the achievement system is not still loaded */
    public bool isLoading()
    {
        return !_finishLoad;
    }

    /** dispose of the achievement system */
    public void dispose()
    {
        onFinishAchievement = null;
        onClaimAchievement = null;
        onFinishLoad = null;
        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapLoaded;
        _player.getPlayerInfo().OnPlayerLevelChanged -= onPlayerLevelUp;
    }





    public int getAttackWon()
    {
        return _attackWon;
    }

    public int getAttackCount()
    {
        return _attackCount;
    }

    public int getDefenseWon()
    {
        return _defenseWon;
    }

    public int getDefenseCount()
    {
        return _defenseCount;
    }

    /**********************************************
     *                TRIGGERS                    *
     * ********************************************/

    // This response is used when the player is going to join a clan
    public class TriggerResponseJoinClan : TriggerResponse
    {
        private Player p;

        public TriggerResponseJoinClan(Player p)
        {
            this.p = p;
        }

        public override void fire(int value)
        {
            // update all the achievement of this kind
            p.getAchievementSys().updateAllPerAction(TAction.ach_join_clan);
        }
    }

    // This response is used when the player is going to level up a building
    public class TriggerResponseUpgradeBuilding : TriggerResponse
    {
        private Player p;

        public TriggerResponseUpgradeBuilding(Player p)
        {
            this.p = p;
        }

        public override void fire(int value)
        {
            // update all the achievement of this kind
            p.getAchievementSys().updateAllPerAction(TAction.ach_upgrade);
        }
    }

    // This response is used when the player is going to remove an environment object
    public class TriggerResponseRemoveEnvironment : TriggerResponse
    {
        private Player p;

        public TriggerResponseRemoveEnvironment(Player p)
        {
            this.p = p;
        }

        public override void fire(int value)
        {
            // update all the achievement of this kind
            p.getAchievementSys().updateAllPerAction(TAction.ach_remove);
        }
    }

    // This response is used when the player is going to finish a daily quest
    public class TriggerResponseFinishDailyQuest : TriggerResponse
    {
        private Player p;

        public TriggerResponseFinishDailyQuest(Player p)
        {
            this.p = p;
        }

        public override void fire(int value)
        {
            // update all the achievement of this kind
            p.getAchievementSys().updateAllPerAction(TAction.ach_finish_daily_quest);
        }
    }

    // This response is used when the player is going to finish an area quest
    public class TriggerResponseFinishAreaDailyQuest : TriggerResponse
    {
        private Player p;

        public TriggerResponseFinishAreaDailyQuest(Player p)
        {
            this.p = p;
        }

        public override void fire(int value)
        {
            // update all the achievement of this kind
            p.getAchievementSys().updateAllPerAction(TAction.ach_finish_quest);
        }
    }

    // This response is used when the player is going to research something
    public class TriggerResponseResearch : TriggerResponse
    {
        private Player p;

        public TriggerResponseResearch(Player p)
        {
            this.p = p;
        }

        public override void fire(int value)
        {
            // update all the achievement of this kind
            p.getAchievementSys().updateAllPerAction(TAction.ach_research);
        }
    }

    // This response is used when the player is going to open a star chest
    public class TriggerResponseOpenStarChest : TriggerResponse
    {
        private Player p;

        public TriggerResponseOpenStarChest(Player p)
        {
            this.p = p;
        }

        public override void fire(int value)
        {
            // update all the achievement of this kind
            p.getAchievementSys().updateAllPerAction(TAction.ach_open_star_chest);
        }
    }

    // This response is used when the player is going to purchase a Daily quest chest
    public class TriggerResponseDailyChest : TriggerResponse
    {
        private Player p;

        public TriggerResponseDailyChest(Player p)
        {
            this.p = p;
        }

        public override void fire(int value)
        {
            // update all the achievement of this kind
            p.getAchievementSys().updateAllPerAction(TAction.ach_daily_quest);
        }
    }

    // This response is used when the player is going to finish the bandit campaign
    public class TriggerResponseFinishBanditCampaign : TriggerResponse
    {
        private Player p;

        public TriggerResponseFinishBanditCampaign(Player p)
        {
            this.p = p;
        }

        public override void fire(int value)
        {
            // update all the achievement of this kind
            p.getAchievementSys().updateAllPerAction(TAction.ach_finish_bandit_campaign);
        }
    }

    // This response is used when the player collects gold from a resource
    public class TriggerResponseCollectGold : TriggerResponse
    {
        private Player p;

        public TriggerResponseCollectGold(Player p)
        {
            this.p = p;
        }

        public override void fire(int value)
        {
            // first update the value
            Singleton<DataPersistent>.Instance.getMainPlayer().getAchievementSys().addGoldCollect(value);

            // update all the achievement of this kind
            p.getAchievementSys().updateAllPerAction(TAction.ach_collect_gold);
        }
    }

    // This response is used when the player is going to win an attack
    public class TriggerResponseBattlePVPStars : TriggerResponse
    {
        private Player p;

        public TriggerResponseBattlePVPStars(Player p)
        {
            this.p = p;
        }

        public override void fire(int value)
        {
            // add the variable to the past on
            AchievementInfo info = Singleton<DataPersistent>.Instance.getMainPlayer().getAchievementSys().getDailyAchievementInfo(TAction.ach_battle_pvp_stars);

            // if I'm not in cool down, get the aviemente
            if (info != null && !info.isInCoolDown())
            {
                // add to the current value, not making sure that it does reach more that the max value
                info.setValue(info.getValue() + value);

                // update all the achievement of this kind
                p.getAchievementSys().updateAllPerAction(TAction.ach_battle_pvp_stars);
            }
        }
    }
}
