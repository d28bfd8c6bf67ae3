/*
 * Runs the village build workflow for buildings, traps and walls: placing a new entity, upgrading,
 * removing, repairing, and spreading resource totals across storage buildings. A check method
 * (checkUpgradeEntity, checkRemoveEntity, checkRepairEntity, checkUpgradeWalls) first stores the
 * target in _currentEntity and the action in _state. It then tests resources and free builders and
 * either starts the action or opens a dialog. Dialog callbacks such as getResourceAndUpgrade,
 * removeCallBack, getResourceAndRepair and freeBuilderAndContinue read that shared state and the
 * stored gem price in _gems. After buying what is missing, they re-run the matching check, so a
 * check must always run before its callback. Per-TID built counts are rebuilt when the village
 * scene loads and adjusted as entities are placed or discarded.
 */
using Prot2D.Game;
using System;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using SimpleJSON;

public class BuildingManager : Singleton<BuildingManager>
{
    /// <summary>
    /// Tells the dialog callbacks which check to re-run after missing resources are bought or a
    /// builder is freed.
    /// </summary>
    public enum BuildingMState
    {
        creating,
        upgrading,
        removing,
        repairing
    }
    /// <summary>
    /// Main base level. It starts at 1 and changes only through setMainBaseLevelUp, which also
    /// raises OnTownLevelChange. Remove checks, wall upgrade costs and steal calculations read it
    /// through getMainBaseLevel.
    /// </summary>
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt _currentLevelMainBase = 1;
    private BuildingManager.BuildingMState _state;
    /// <summary>
    /// Number of built entities per TID in the village. It is rebuilt by checkBuiltBuildings,
    /// increased on confirmed placement, and decreased when an entity still under construction is
    /// destroyed. getAmountBuilt reports 0 for a TID that is absent.
    /// </summary>
    private Dictionary<TID, ObscuredInt> _amountUnitByTID;

    /// <summary>
    /// True from createNewEntity until the placed entity is confirmed by addCurrentEntity or
    /// discarded. While it is set, deleteBuildingIfCreating destroys _currentEntity.
    /// </summary>
    private bool _newEntity;
    /// <summary>
    /// Gem price worked out by notEnoughResource for the last missing-resource offer. The dialog
    /// button shows it through getGemsByCost, and the buy callbacks spend it.
    /// </summary>
    private ObscuredInt _gems;
    private TouchOnBattleMapEntity _touchOnEntity;
    private BattleMapGameEntity _currentEntity;
    /// <summary>
    /// Entity whose builder finishes soonest, chosen by notFreeBuilder. freeBuilderAndContinue
    /// completes it for gems.
    /// </summary>
    private BattleMapGameEntity _lastEntity;

    private BuildingPositionSetup _buildingPosSetup;
    public delegate void ChangeInTownHallLevel(int level);
    public event ChangeInTownHallLevel OnTownLevelChange;
    /// <summary>
    /// TIDs for which startRepair suppresses the next button popup.
    /// </summary>
    private List<TID> _buildingNotShowWhenPopUpHide;
    /// <summary>
    /// Set when the stone cost of a wall upgrade is the one being bought.
    /// getResourceAndUpgradeWalls then uses _lastCost2/_lastRes2 instead of _lastCost/_lastRes.
    /// </summary>
    private bool _checkSecondaryResources;
    /// <summary>
    /// Total primary-resource cost of the selected walls, summed by checkUpgradeWalls.
    /// _lastCost2/_lastRes2 hold the stone part.
    /// </summary>
    private ObscuredInt _lastCost;
    private EResource _lastRes;
    private ObscuredInt _lastCost2;
    private EResource _lastRes2;
    /// <summary>
    /// True after the player accepts the multi-wall confirmation. The second call of
    /// checkUpgradeWalls then skips the dialog and performs the upgrade, and freeBuilderAndContinue
    /// resumes the wall upgrade instead of a single entity.
    /// </summary>
    private bool _workingWithWalls;

    /// <summary>
    /// Requires TouchController and SceneManager to exist already. The two scene event
    /// subscriptions rebuild the counters when the village loads and discard an unconfirmed
    /// placement when the map closes.
    /// </summary>
    public BuildingManager()
    {
        _touchOnEntity = TouchController.Instance.getTouchOnBattleMapEntity();

        _amountUnitByTID = new Dictionary<TID, ObscuredInt>();
        _buildingPosSetup = new BuildingPositionSetup();
        _buildingNotShowWhenPopUpHide = new List<TID>();

        SceneManager.Instance.OnBattleMapSceneWasLoaded += checkBuiltBuildings;
        SceneManager.Instance.OnBattleMapStartClosing += onBattleMapStartClosing;
    }

    /// <summary>
    /// Starts placing a new building or trap. Any previous unconfirmed entity is destroyed first.
    /// The new one is put at a free cell chosen by BuildingPositionSetup, marked as buildable or
    /// not by the overlap check, and selected for touch moving. It stays unconfirmed (_newEntity)
    /// until addCurrentEntity succeeds or the placement is cancelled.
    /// </summary>
    public BattleMapGameEntity createNewEntity(ICommonModel commonModel, bool readyForBattle = false)
    {
        if (_newEntity && _currentEntity != null)
        {
            deleteCurrentEntity();
        }

        TouchController.Instance.setState(TouchController.TouchState.CREATING_BUILDING, true);

        Point cell = getAvailableWorldPosition(commonModel);

        // Buildings are created for the defender with the readyForBattle flag, while traps are
        // created for the main player without it.
        if (commonModel.getTID().isBuilding())
        {
            _currentEntity = BattleMap.Instance.create(
                                 BuildingModel.getByTID(commonModel.getTID(), commonModel.getLevel()),
                                 DataPersistent.Instance.getDefender(),
                                 AdminID.getNextValidID(),
                                 cell,
                                 readyForBattle
                             );
        }
        else if (commonModel.getTID().isTrap())
        {
            _currentEntity = BattleMap.Instance.create(
                                 TrapModel.getByTID(commonModel.getTID(), commonModel.getLevel()),
                                 DataPersistent.Instance.getMainPlayer(),
                                 AdminID.getNextValidID(),
                                 cell);
        }

        GUIManager.Instance.showSharedConfirmationButtons(_currentEntity, true);

        _currentEntity.getController().setCanBuild(checkIfCanBuild(_currentEntity));

        _touchOnEntity.setEntitySelect(_currentEntity);
        _newEntity = true;

        return _currentEntity;
    }

    /// <summary>
    /// Confirms the entity being placed. Defense buildings that come from an item skip the cost and
    /// builder checks and start construction directly. Every other entity goes through
    /// checkUpgradeEntity in creating mode, which may instead open a buy or builder dialog and
    /// return false, leaving the entity unconfirmed.
    /// </summary>
    public void addCurrentEntity()
    {
        bool isFromItem = false;

        DefenseBuilding defBuilding = _currentEntity as DefenseBuilding;
        if (defBuilding != null)
        {
            isFromItem = defBuilding.isFromItem();
        }

        if (isFromItem || checkUpgradeEntity(_currentEntity, true))
        {
            if (isFromItem)
            {
                startUpgrade(_currentEntity, true);
            }

            // Only after construction starts is the entity counted and added to the map, so a
            // failed check leaves no trace in the counts.
            incrementEntityCounter(_currentEntity.getCommonModel().getTID());

            BattleMap.Instance.add(_currentEntity);

            _currentEntity.getController().setCanBuild(true);
            _currentEntity.getController().setSelected(true);

            TouchController.Instance.setState(TouchController.TouchState.NONE, true);

            _touchOnEntity.setEntitySelect(_currentEntity);
            _touchOnEntity.onEntityTick();

            GUIManager.Instance.updateShopData();

            // TID and cell are captured before _currentEntity is cleared, because the wall
            // chaining below still needs them.
            TID tid = _currentEntity.getCommonModel().getTID();
            bool wallBuilding = tid == TID.TID_BUILDING_WALL;
            bool stoneWallBuilding = tid == TID.TID_BUILDING_STONE_WALL;

            Point cell = _currentEntity.cell;

            GUIManager.Instance.showSharedConfirmationButtons(_currentEntity, false);

            _currentEntity = null;
            _newEntity = false;

            // Wall placement chains. If the player may still build another wall of the same type,
            // the last position is recorded and a new wall placement starts at once. For example,
            // placing wall 5 of an allowed 10 opens placement of wall 6.
            if (wallBuilding || stoneWallBuilding)
            {
                BuildingModel buildingModel = null;

                if (wallBuilding)
                {
                    buildingModel = BuildingModel.getByTID(TID.TID_BUILDING_WALL);
                }

                if (stoneWallBuilding)
                {
                    buildingModel = BuildingModel.getByTID(TID.TID_BUILDING_STONE_WALL);
                }

                if (Requirements.Instance.haveEnoughBuildingAmount(buildingModel))
                {
                    _buildingPosSetup.lastWallConstructedAt(cell);
                    createNewEntity(buildingModel);
                }
            }
        }
    }

    /// <summary>
    /// Destroys the unconfirmed entity if there is one and resets the touch state. _newEntity is
    /// cleared even when there is no entity.
    /// </summary>
    public void deleteCurrentEntity()
    {
        if (_currentEntity != null)
        {
            destroyEntity(_currentEntity);

            TouchController.Instance.setState(TouchController.TouchState.NONE, true);
        }

        _newEntity = false;
    }

    /// <summary>
    /// Cancel path used by dialogs and scene closing. It clears both wall flags and hides the
    /// shared move arrow and confirm buttons. Only an unconfirmed new entity is destroyed; a placed
    /// entity is left alone.
    /// </summary>
    public void deleteBuildingIfCreating()
    {
        _workingWithWalls = false;
        _checkSecondaryResources = false;

        if (GUIManager.Instance != null)
        {
            GUIManager.Instance.showSharedBuildingMoveArrow(_currentEntity, false);
            GUIManager.Instance.showSharedConfirmationButtons(_currentEntity, false);
        }

        if (_newEntity)
        {
            deleteCurrentEntity();
        }
    }

    /// <summary>
    /// An entity still under construction was already counted by addCurrentEntity, so its count is
    /// taken back here. Shared HUD elements tied to it are hidden before it leaves the map and its
    /// GameObject is destroyed.
    /// </summary>
    public void destroyEntity(BattleMapGameEntity battleMapEntity)
    {
        if (battleMapEntity.getController().isCreating())
        {
            removeEntityCount(battleMapEntity.getCommonModel().getTID());
        }

        if (GUIManager.Instance != null)
        {
            GUIManager.Instance.updateShopData();
            GUIManager.Instance.hideButtons();

            GUIManager.Instance.showSharedBuildingMoveArrow(null, false);
            GUIManager.Instance.showSharedConfirmationButtons(battleMapEntity, false);
            GUIManager.Instance.showSharedNameText(battleMapEntity, false);
            GUIManager.Instance.showSharedLevelText(battleMapEntity, false);
            GUIManager.Instance.showSharedUpgradeBar(battleMapEntity, false);
        }
        BattleMap.Instance.remove(battleMapEntity);
        UnityEngine.Object.Destroy(battleMapEntity.gameObject);
        TouchController.Instance.getTouchOnBattleMapEntity().movingEntity(null, false);
    }

    #region Checking Entity For Build, Upgrade, Remove, Repair

    /// <summary>
    /// Used both for first construction (creating true, charged getCost) and for upgrades (charged
    /// getUpgradeCost). The checks run in order: resources first, then a free builder. The first
    /// failure opens its dialog and returns false. _state and _currentEntity are set first so those
    /// dialogs' callbacks can resume the same action.
    /// </summary>
    public bool checkUpgradeEntity(BattleMapGameEntity entity, bool creating = false, int levelToUpgrade = 0)
    {
        _workingWithWalls = false;
        _state = creating ? BuildingMState.creating : BuildingMState.upgrading;
        _currentEntity = entity;

        EResource res = entity.getCommonModel().getResourceCost();
        int cost = 0;

        #region HaveResources

        if (_state == BuildingMState.creating)
        {
            cost = entity.getCommonModel().getCost();
        }
        else
        {
            cost = entity.getCommonModel().getUpgradeCost();
        }

        if (!Requirements.Instance.haveEnoughResource(res, cost))
        {
            // Gems cannot be bought with gems, so a gem shortfall discards the placement and opens
            // the shop dialog instead of a purchase offer.
            if (res != EResource.GEMS)
            {
                notEnoughResource(res, cost, getResourceAndUpgrade);
            }
            else
            {
                Singleton<BuildingManager>.Instance.deleteBuildingIfCreating();
                GUIManager.Instance.hideAllDialogs();
                GUIManager.Instance.openDialog(GUIManager.EDialogs.EnterShopDialog, GUIManager.Instance.getCurrentModel(), GUIManager.Instance.getCurrentEntity());
            }

            return false;
        }

        #endregion

        #region CheckFreeBuilder

        if (!Requirements.Instance.thereAreFreeBuilder())
        {
            notFreeBuilder(entity);
            return false;
        }

        #endregion

        startUpgrade(entity, creating, true, levelToUpgrade);

        return true;
    }

    /// <summary>
    /// levelToUpgrade and sendCommand are passed through unchanged to the entity controller's
    /// beginUpgrade.
    /// </summary>
    public void startUpgrade(BattleMapGameEntity entity, bool creating, bool sendCommand = true, int levelToUpgrade = 0)
    {
        entity.getController().beginUpgrade(creating, sendCommand, levelToUpgrade);
    }

    /// <summary>
    /// Removal is charged the entity's getCost. Forest rules are checked before resources: a
    /// blocked forest, or a main base level below the entity's TownHallLevel, shows a red message
    /// and stops without any dialog.
    /// </summary>
    public bool checkRemoveEntity(BattleMapGameEntity entity)
    {
        _workingWithWalls = false;
        _state = BuildingMState.removing;

        EResource res = entity.getCommonModel().getResourceCost();
        int cost = entity.getCommonModel().getCost();

        _currentEntity = entity;

        #region TheBuildingAvailableAt

        if (!Requirements.Instance.canRemoveEntityForestFull(entity))
        {
            string a = TextModel.findByNameAndReplaceLbs(TID.TID_CANT_REMOVE_FOREST_BLOCKED);
            BothGUIManager.Instance.showMessage(a, Color.red);
            return false;
        }

        if (!Requirements.Instance.canRemoveEntityForestTHLevel(entity, getMainBaseLevel()))
        {
            // Reaching here means the town hall level rule failed, and the entity is treated as an
            // EnvironmentEntity to read the level it requires for the message.
            int level = ((EnvironmentEntity)entity).envModel.TownHallLevel;
            KeyValuePair<string, string> parameter = new KeyValuePair<string, string>("<level>", level.ToString());
            string a = TextModel.findByNameAndReplaceLbs(TID.TID_CANT_REMOVE_REQUIRES_TOWNHALL_LEVEL, new KeyValuePair<string, string>[]
            {
                parameter
            });
            BothGUIManager.Instance.showMessage(a, Color.red);
            return false;
        }

        #endregion

        #region HaveResources

        if (!Requirements.Instance.haveEnoughResource(res, cost))
        {
            notEnoughResource(res, cost, removeCallBack);
            return false;
        }

        #endregion

        #region CheckFreeBuilder

        if (!Requirements.Instance.thereAreFreeBuilder())
        {
            notFreeBuilder(entity);
            return false;
        }

        #endregion

        entity.getController().beginRemove();
        return true;
    }

    /// <summary>
    /// Offers to buy the shortfall with gems. For example, a cost of 5000 with 3200 owned gives a
    /// missing amount of 1800, which ResourceManager converts to the gem price kept in _gems.
    /// Accepting calls onAccept, and cancelling discards an unconfirmed placement.
    /// </summary>
    public void notEnoughResource(EResource res, int cost, GUIConfirmationDialog.AcceptButton onAccept)
    {
        int missingResource = cost - DataPersistent.Instance.getMainPlayer().getResourceManager().getCurrentValue(res);
        _gems = ResourceManager.gemsForResource(res, missingResource);

        GUIConfirmationDialogInfo info = new GUIConfirmationDialogInfo();
        info.oneButton = true;
        info.headerText = TID.TID_BUY_MISSING_RESOURCE_HEADER;
        info.headerParameters.Add(new KeyValuePair<string, string>("<resource>", res.ToString()));
        info.mainText = TID.TID_BUY_MISSING_RESOURCE;
        info.mainTextParameters.Add(new KeyValuePair<string, string>("<resource>", res.ToString()));
        info.acceptMethod = onAccept;
        info.buttonAmountMethod = getGemsByCost;
        info.cancelMethod = deleteBuildingIfCreating;
        BothGUIManager.Instance.showConfirmationDialog(info);
    }

    public int getGemsByCost()
    {
        return _gems;
    }

    /// <summary>
    /// Accept callback for a missing resource during creating or upgrading. It recomputes the cost
    /// from _currentEntity and _state rather than trusting the dialog. It then spends _gems, buys
    /// exactly cost minus owned, and re-runs the matching action, which now passes the resource
    /// check.
    /// </summary>
    public void getResourceAndUpgrade()
    {
        if (GUIManager.Instance != null)
        {
            GUIManager.Instance.hideDialog();
        }

        EResource res;
        int cost = 0;
        _checkSecondaryResources = false;

        res = _currentEntity.getCommonModel().getResourceCost();

        if (_state == BuildingMState.creating)
        {
            cost = _currentEntity.getCommonModel().getCost();
        }
        else
        {
            cost = _currentEntity.getCommonModel().getUpgradeCost();
        }

        // When haveEnoughResourceMaximum rejects the cost, a creating entity is discarded and the
        // max-storage message is shown. No gems are spent.
        if (!Requirements.Instance.haveEnoughResourceMaximum(res, cost))
        {
            if (_state == BuildingMState.creating)
            {
                deleteCurrentEntity();
            }

            if (GUIManager.Instance != null)
            {
                string a = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_UPGRADE_MAX_STORAGE);
                BothGUIManager.Instance.showMessage(a, Color.red);
            }

            return;
        }

        // A failed gem spend discards an unconfirmed placement and stops before any resource is
        // granted.
        if (!GUIManager.Instance.spendGems(_gems))
        {
            deleteBuildingIfCreating();
            return;
        }

        int resourceOwned = DataPersistent.Instance.getMainPlayer().getResourceManager().getCurrentValue(res);
        int resourceToBuy = cost - resourceOwned;

        // The purchase is queued in the compound command tied to the entity and mirrored locally
        // right away. The following check therefore sees the bought amount.
        Client.compoundCommand(CMD.BuyResources, _currentEntity, new string[]
        {
            ResourceManager.EResourceToTID(res).ToStringAsInt(),
            resourceToBuy.ToString()
        });

        DataPersistent.Instance.getMainPlayer().getResourceManager().modifyCurrentValue(res, resourceToBuy);

        // A pre-creating entity is still being placed, so it resumes through addCurrentEntity.
        // Other entities resume through the check for the stored state.
        bool preCreating = _currentEntity.getController().isPreCreating();

        if (!preCreating && (_state == BuildingMState.creating || _state == BuildingMState.upgrading))
        {
            checkUpgradeEntity(_currentEntity, _state == BuildingMState.creating);
        }
        else if (_state == BuildingMState.removing)
        {
            checkRemoveEntity(_currentEntity);
        }
        else if (preCreating)
        {
            addCurrentEntity();
        }
    }

    /// <summary>
    /// Accept callback of the multi-wall confirmation. Setting the flag makes the next
    /// checkUpgradeWalls call perform the upgrade instead of asking again.
    /// </summary>
    private void confirmUpgradeMultipleWalls()
    {
        _workingWithWalls = true;
        checkUpgradeWalls();
    }

    private void cancelUpgradeMultipleWalls()
    {
        _workingWithWalls = false;
    }
    /// <summary>
    /// Works in two passes. With _workingWithWalls false, it sums the cost of the selected walls
    /// and shows a confirmation. After acceptance it runs again and checks that the total is
    /// positive, that resources suffice and that a builder is free, and then upgrades everything.
    /// The selection must not be empty, because walls[0] gives the resource type.
    /// </summary>
    public bool checkUpgradeWalls()
    {
        var walls = TouchController.Instance.getTouchOnBattleMapEntity().getWallsSelection().getWallsSelected();
        _lastRes = walls[0].getCommonModel().getResourceCost();
        _lastRes2 = EResource.STONES;
        _lastCost = 0;
        _lastCost2 = 0;

        int mainBaseLevel = Singleton<BuildingManager>.Instance.getMainBaseLevel();

        for (int i = walls.Count - 1; i >= 0; i--)
        {
            // A wall counts only if it is not at its last level and its next level's town hall
            // requirement is met. For example, with three selected walls costing 1000 each, one of
            // them maxed, the total is 2000.
            if (walls[i].getCommonModel().getLastLevel().getLevel() != walls[i].getCommonModel().getLevel() && walls[i].getCommonModel().getTHNextLevel() <= mainBaseLevel)
            {
                _lastCost += walls[i].getCommonModel().getUpgradeCost();
            }
        }

        if (_workingWithWalls == false)
        {
            GUIConfirmationDialogInfo info = new GUIConfirmationDialogInfo();
            info.headerText = TID.TID_UPGRADE_MULTIPLE_WALLS_CONFIRM_HEADER;
            List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();
            parameters.Add(new KeyValuePair<string, string>("<current>", _lastCost.ToString()));
            parameters.Add(new KeyValuePair<string, string>("<name>", ResourceManager.EresourceToString(_lastRes)));

            // The two-resource text is used only when a positive secondary stone cost is present.
            if (_lastCost2 <= 0)
            {
                info.mainText = TID.TID_UPGRADE_MULTIPLE_WALLS_CONFIRM_ONE_RESOURCE;
            }
            else
            {
                parameters.Add(new KeyValuePair<string, string>("<count>", _lastCost2.ToString()));
                parameters.Add(new KeyValuePair<string, string>("<name1>", ResourceManager.EresourceToString(_lastRes2)));

                info.mainText = TID.TID_UPGRADE_MULTIPLE_WALLS_CONFIRM_TWO_RESOURCE;
            }

            info.mainTextParameters = parameters;
            info.oneButton = false;
            info.acceptMethod = confirmUpgradeMultipleWalls;
            info.cancelMethod = cancelUpgradeMultipleWalls;
            BothGUIManager.Instance.showConfirmationDialog(info);
            GUIManager.Instance.hideButtons(false);
            return true;
        }

        if (_lastCost <= 0 && _lastCost2 <= 0)
        {
            BothGUIManager.Instance.showMessage(TID.TID_TEXT_MSG_CANNOT_UPGRADE_SELECTED_WALLS, Color.red);
            return false;
        }

        // Suppresses the next button popup before the buy dialog, so the wall buttons do not
        // reopen over it.
        if (!Requirements.Instance.haveEnoughResource(_lastRes, _lastCost))
        {
            GUIManager.Instance.avoidNextOpenButton();
            notEnoughResource(_lastRes, _lastCost, getResourceAndUpgradeWalls);
            return false;
        }

        if (_lastCost2 > 0)
        {
            // The stone shortfall is bought separately. The flag tells getResourceAndUpgradeWalls
            // to use the secondary cost and resource.
            if (!Requirements.Instance.haveEnoughResource(_lastRes2, _lastCost2))
            {
                _checkSecondaryResources = true;
                notEnoughResource(_lastRes2, _lastCost2, getResourceAndUpgradeWalls);
                return false;
            }
        }

        if (!Requirements.Instance.thereAreFreeBuilder())
        {
            notFreeBuilder(walls[0]);
            return false;
        }

        acceptUpgradeMultipleWalls();
        return true;
    }

    /// <summary>
    /// Performs the upgrade on the walls the selection reports as upgradable, all at once and
    /// locally. The IDs are then sent in one UpgradeMultipleBuildings command. When a compound
    /// command is pending, for example the BuyResources queued by getResourceAndUpgradeWalls, the
    /// upgrade joins it so both reach the server together.
    /// </summary>
    private void acceptUpgradeMultipleWalls()
    {
        List<Wall> walls = TouchController.Instance.getTouchOnBattleMapEntity().getWallsSelection().getWallsSelectedCanBeUpgraded();
        JSONArray list = new JSONArray();

        for (int i = walls.Count - 1; i >= 0; i--)
        {
            upgradeSingleWall(walls[i]);
            list.Add(walls[i].getID().ToString());
        }

        Prot2D.Game.CMD cmd = Prot2D.Game.CMD.UpgradeMultipleBuildings;

        if (Client.isWaitingForCompound())
        {
            Client.compoundCommand(cmd, this, new string[] { list.ToString() });
        }
        else
        {
            Client.sendCmd(cmd, new string[] { list.ToString() });
        }

        GUIManager.Instance.resetButtons();

        TouchController.Instance.getTouchOnBattleMapEntity().getWallsSelection().updateWallsCanBeUpgraded();

        _workingWithWalls = false;
    }

    /// <summary>
    /// Upgrades one wall instantly, without builder time. The cost is read before entityLevelUp so
    /// the charge matches the level being left. The construction XP is read after the level-up. The
    /// resource is deducted last, after the finish listeners and the trigger have run.
    /// </summary>
    private void upgradeSingleWall(Wall wall)
    {
        int cost = wall.getCommonModel().getUpgradeCost();
        wall.entityLevelUp();
        int xp = wall.getCommonModel().getConstructionXP();

        if (xp != 0)
        {
            DataPersistent.Instance.getMainPlayer().getResourceManager().modifyCurrentValue(EResource.EXPERIENCE, xp, wall);
        }

        wall.getController().getListeners().executeFinishUpgradeListener(true);

        DataPersistent.Instance.getMainPlayer().getTriggerSys().trigger(1024, string.Empty);

        EResource money = wall.getCommonModel().getResourceCost();
        DataPersistent.Instance.getMainPlayer().getResourceManager().modifyCurrentValue(money, -cost);
    }

    /// <summary>
    /// Buy callback for walls. It picks the primary or the stone cost according to
    /// _checkSecondaryResources, spends _gems, and buys the difference. It then calls
    /// checkUpgradeWalls again, which skips the confirmation because _workingWithWalls is still
    /// true.
    /// </summary>
    private void getResourceAndUpgradeWalls()
    {
        if (GUIManager.Instance != null)
        {
            GUIManager.Instance.hideDialog();
        }

        int cost = (int)(_checkSecondaryResources ? _lastCost2 : _lastCost);
        EResource res = _checkSecondaryResources ? _lastRes2 : _lastRes;

        if (!Requirements.Instance.haveEnoughResourceMaximum(res, cost))
        {
            if (GUIManager.Instance != null)
            {
                string a = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_UPGRADE_MAX_STORAGE);
                BothGUIManager.Instance.showMessage(a, Color.red);
            }

            return;
        }

        if (!GUIManager.Instance.spendGems(_gems))
        {
            deleteBuildingIfCreating();
            return;
        }

        int resourceOwned = DataPersistent.Instance.getMainPlayer().getResourceManager().getCurrentValue(res);
        int resourceToBuy = cost - resourceOwned;

        Client.compoundCommand(CMD.BuyResources, this, new string[]
        {
            ResourceManager.EResourceToTID(res).ToStringAsInt(),
            resourceToBuy.ToString()
        });

        DataPersistent.Instance.getMainPlayer().getResourceManager().modifyCurrentValue(res, resourceToBuy);

        checkUpgradeWalls();
    }
    /// <summary>
    /// Buy callback for removal. Unlike the other callbacks, the resource TID for the command comes
    /// from the ResourceModel looked up by the cost name. After buying, the removal check runs
    /// again and the entity's buttons are shown.
    /// </summary>
    public void removeCallBack()
    {
        if (GUIManager.Instance != null)
        {
            GUIManager.Instance.hideDialog();
        }

        EResource res = _currentEntity.getCommonModel().getResourceCost();
        ResourceModel resourceModel = BaseModel<ResourceModel>.FindByName(_currentEntity.getCommonModel().getResourceCostStr());
        int cost = _currentEntity.getCommonModel().getCost();

        if (!Requirements.Instance.haveEnoughResourceMaximum(res, cost))
        {
            if (GUIManager.Instance != null)
            {
                string a = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_UPGRADE_MAX_STORAGE);
                BothGUIManager.Instance.showMessage(a, Color.red);
            }

            return;
        }

        if (!GUIManager.Instance.spendGems(_gems))
        {
            deleteBuildingIfCreating();
            return;
        }

        int resourceOwned = DataPersistent.Instance.getMainPlayer().getResourceManager().getCurrentValue(res);
        int resourceToBuy = cost - resourceOwned;

        Client.compoundCommand(CMD.BuyResources, _currentEntity, new string[]
        {
            resourceModel.TID.ToStringAsInt(),
            resourceToBuy.ToString()
        });

        DataPersistent.Instance.getMainPlayer().getResourceManager().modifyCurrentValue(res, resourceToBuy);
        checkRemoveEntity(_currentEntity);

        GUIManager.Instance.showButtons(_currentEntity, false);
    }
    /// <summary>
    /// Builder-busy dialog. The gem price to finish the soonest-ending job is read through a
    /// delegate, so the text and the button amount follow the price as it changes while the dialog
    /// is open.
    /// </summary>
    public void notFreeBuilder(BattleMapGameEntity entity)
    {
        _lastEntity = entity.getPlayer().getWorkerManager().getEntityWithMinCompleteTime();

        GUIConfirmationDialogInfo info = new GUIConfirmationDialogInfo();
        info.headerText = TID.TID_BUILDER_BUSY_HEADER;

        int numberToUpdate = _lastEntity.getController().getCostToFinishNow();

        info.mainText = TID.TID_BUILDER_BUSY;
        info.mainTextParameters.Add(new KeyValuePair<string, string>("<numberToUpdate>", numberToUpdate.ToString()));
        info.updateText = true;
        info.methodUpdateText = _lastEntity.getController().getCostToFinishNow;

        info.buttonAmountMethod = _lastEntity.getController().getCostToFinishNow;
        info.acceptMethod = freeBuilderAndContinue;
        info.cancelMethod = cancelInfoDialog;
        BothGUIManager.Instance.showConfirmationDialog(info);
    }

    private void cancelInfoDialog()
    {
        GUIManager.Instance.showSharedConfirmationButtons(_currentEntity, false);
        deleteBuildingIfCreating();
    }

    /// <summary>
    /// The price is read again at click time, because it may have dropped since the dialog opened.
    /// On success the blocking job is completed and the interrupted action is resumed from
    /// _workingWithWalls and _state. A failed spend discards an unconfirmed placement.
    /// </summary>
    public void freeBuilderAndContinue()
    {
        int cost = _lastEntity.getController().getCostToFinishNow();

        if (GUIManager.Instance.spendGems(cost))
        {
            _lastEntity.getController().finishNow();

            if (_workingWithWalls)
            {
                checkUpgradeWalls();
            }
            else
            {
                bool preCreating = _currentEntity.getController().isPreCreating();

                if (!preCreating && (_state == BuildingMState.creating || _state == BuildingMState.upgrading))
                {
                    checkUpgradeEntity(_currentEntity, _state == BuildingMState.creating);
                }
                else if (_state == BuildingMState.removing)
                {
                    checkRemoveEntity(_currentEntity);
                }
                else if (preCreating)
                {
                    addCurrentEntity();
                }
                else if (_state == BuildingMState.repairing)
                {
                    checkRepairEntity(_currentEntity);
                }
            }
        }
        else
        {
            deleteBuildingIfCreating();
        }
    }

    /// <summary>
    /// Repair is charged the model's RepairCost in the resource of its first level. The entity's
    /// model must be a BuildingModel, which is cast without a check. The order is the same as for
    /// upgrades: resources, builder, then start.
    /// </summary>
    public bool checkRepairEntity(BattleMapGameEntity entity)
    {
        _state = BuildingMState.repairing;
        _currentEntity = entity;
        BuildingModel buildingModel = entity.getCommonModel() as BuildingModel;
        EResource res = buildingModel.getBMFirstLevel().getResourceCost();
        int cost = buildingModel.RepairCost;

        #region HaveResources
        if (!Requirements.Instance.haveEnoughResource(res, cost))
        {
            notEnoughResource(res, cost, getResourceAndRepair);
            return false;
        }
        #endregion

        #region CheckFreeBuilder
        if (!Requirements.Instance.thereAreFreeBuilder())
        {
            notFreeBuilder(entity);
            return false;
        }
        #endregion

        startRepair(entity, true);
        return true;
    }

    public void startRepair(BattleMapGameEntity entity, bool sendCommand = true)
    {
        if (_buildingNotShowWhenPopUpHide.Contains(entity.getCommonModel().getTID()))
        {
            GUIManager.Instance.avoidNextOpenButton();
        }
        entity.getController().beginRepair();
    }

    /// <summary>
    /// Buy callback for repair. It recomputes the repair cost, spends _gems, buys the difference
    /// and re-runs checkRepairEntity.
    /// </summary>
    public void getResourceAndRepair()
    {
        if (GUIManager.Instance != null)
        {
            GUIManager.Instance.hideDialog();
        }


        BuildingModel buildingModel = _currentEntity.getCommonModel() as BuildingModel;
        EResource res = buildingModel.getBMFirstLevel().getResourceCost();
        int cost = buildingModel.RepairCost;

        if (!Requirements.Instance.haveEnoughResourceMaximum(res, cost))
        {
            if (GUIManager.Instance != null)
            {
                string a = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_UPGRADE_MAX_STORAGE);
                BothGUIManager.Instance.showMessage(a, Color.red);
            }

            return;
        }

        if (!GUIManager.Instance.spendGems(_gems))
        {
            deleteBuildingIfCreating();
            return;
        }

        int resourceOwned = DataPersistent.Instance.getMainPlayer().getResourceManager().getCurrentValue(res);
        int resourceToBuy = cost - resourceOwned;

        Client.compoundCommand(CMD.BuyResources, _currentEntity, new string[]
        {
            ResourceManager.EResourceToTID(res).ToStringAsInt(),
            resourceToBuy.ToString()
        });

        DataPersistent.Instance.getMainPlayer().getResourceManager().modifyCurrentValue(res, resourceToBuy);

        checkRepairEntity(_currentEntity);
    }
    #endregion

    private void onBattleMapStartClosing(GameScene gameScene)
    {
        deleteBuildingIfCreating();
    }

    /// <summary>
    /// Only village scenes rebuild the counts. The dictionary is cleared and refilled with one
    /// increment per defender trap and building, so counts from a previous village do not carry
    /// over.
    /// </summary>
    private void checkBuiltBuildings(GameScene gameScene)
    {
        if (gameScene.isVillage())
        {
            _amountUnitByTID.Clear();

            List<Trap> traps = DataPersistent.Instance.getDefender().getEntitties().getTraps();
            List<Building> buildings = DataPersistent.Instance.getDefender().getEntitties().getBuildings();

            for (int i = 0; i < traps.Count; i++)
            {
                incrementEntityCounter(traps[i].trapModel.TID);
            }

            for (int j = 0; j < buildings.Count; j++)
            {
                incrementEntityCounter(buildings[j].buildingModel.TID);
            }
        }
    }

    /// <summary>
    /// Counting happens only in the village, so entities created elsewhere leave the counts
    /// unchanged. The shop is refreshed after each increment, except while the game is starting,
    /// when checkBuiltBuildings adds many at once.
    /// </summary>
    public void incrementEntityCounter(TID buildingTid)
    {
        if (SceneManager.Instance.isVillage())
        {
            if (_amountUnitByTID.ContainsKey(buildingTid))
            {
                int amount = _amountUnitByTID[buildingTid];
                amount++;
                _amountUnitByTID[buildingTid] = amount;
            }
            else
            {
                _amountUnitByTID.Add(buildingTid, 1);
            }

            if (!SceneManager.Instance.isStartingTheGame() && GUIManager.Instance != null)
            {
                GUIManager.Instance.updateShopData();
            }
        }
    }

    public int getAmountBuilt(TID buildingTid)
    {
        int amount = 0;
        if (_amountUnitByTID.ContainsKey(buildingTid))
        {
            amount = _amountUnitByTID[buildingTid];
        }

        return amount;
    }

    /// <summary>
    /// A TID without an entry is ignored. Otherwise its count is lowered by one.
    /// </summary>
    public void removeEntityCount(TID buildingTid)
    {
        ObscuredInt counter;
        if (_amountUnitByTID.TryGetValue(buildingTid, out counter))
        {
            counter = counter - 1;
            _amountUnitByTID[buildingTid] = counter;
        }
    }

    /// <summary>
    /// Spreads a total amount over every storage building for the resource. For mana the town hall
    /// is added as an extra storage. The leftover that does not fit is discarded, and no steal
    /// factor is applied.
    /// </summary>
    public void distributeResourcesAmoungStorages(EResource resource, int amount)
    {
        TID type = getTidBuildingStorageByResource(resource);
        LinkedList<BuildingResource> allStorageByType = BattleMap.Instance.getAllBuildingsByTypeLink<BuildingResource>(type);

        // Add the TownCenter
        if (resource == EResource.MANA)
        {
            BuildingResource townCenter = BattleMap.Instance.getBuildingByType<BuildingResource>(TID.TID_BUILDING_TOWN_HALL);

            if (townCenter != null)
            {
                allStorageByType.AddLast(townCenter);
            }
        }

        distributeResourcesAmoungStorages(resource, amount, allStorageByType, false, false);
    }

    /// <summary>
    /// Sets every matching storage to zero, then fills them from amount, so amount is the new total
    /// and not an addition. Buildings without a storage for the resource are skipped. With no
    /// storages at all, the whole amount comes back. The return value is the part that did not fit.
    /// </summary>
    public int distributeResourcesAmoungStorages(EResource resource, int amount, LinkedList<BuildingResource> storages, bool calculateStolen, bool effectiveStolenOn)
    {
        if (storages.Count == 0)
        {
            return amount;
        }

        int resourceAllready = amount;
        var buildResourcesToDistribute = new List<BuildingResource>(storages.Count);
        LinkedListNode<BuildingResource> k = storages.First;

        int maxOfAllStorages = int.MaxValue;
        while (k != null)
        {
            BuildingResource building = k.Value;
            Storage storage = building.getStorage(resource);

            if (storage != null)
            {
                int max = storage.getMax();
                storage.set(0);

                if (max < maxOfAllStorages)
                {
                    maxOfAllStorages = max;
                }

                buildResourcesToDistribute.Add(building);
            }

            k = k.Next;
        }

        #region Distribute in storages
        amount = distribute(resource, amount, buildResourcesToDistribute);
        #endregion

        #region StolenFactor

        // When calculateStolen is set, each building in the passed list receives a steal
        // percentage through distributionComplete. That percentage is 1 unless effective stealing
        // is on and the total is positive. In that case TownHallLevelModel computes it from the
        // main base level, the first town hall's level (or the first monster building's), and the
        // defender's player level.
        if (calculateStolen)
        {
            float stolenPercent;

            if (effectiveStolenOn && resourceAllready > 0)
            {
                int townHallLevel = 0;
                if (BattleMap.Instance.getAllBuildingsByTypeLink<Building>(TID.TID_BUILDING_TOWN_HALL).Count > 0)
                {
                    townHallLevel = BattleMap.Instance.getAllBuildingsByTypeLink<Building>(TID.TID_BUILDING_TOWN_HALL).First.Value.buildingModel.Level;
                }
                else
                {
                    townHallLevel = BattleMap.Instance.getAllBuildingsByTypeLink<Building>(TID.TID_BUILDING_MONSTER).First.Value.buildingModel.Level;
                }

                TownHallLevelModel.getStealResourceMax(resource, resourceAllready, false, getMainBaseLevel(), townHallLevel, DataPersistent.Instance.getDefender().getPlayerInfo().getPlayerLevel(), out stolenPercent);
            }
            else
            {
                stolenPercent = 1;
            }

            k = storages.First;

            while (k != null)
            {
                k.Value.distributionComplete(stolenPercent);
                k = k.Next;
            }
        }
        #endregion

        return amount;
    }

    /// <summary>
    /// Fills the smallest storages first. For example, 1000 over capacities 200, 500 and 1000 gives
    /// a fair share of 333. The 200 storage overflows, takes 200 and leaves the list, so the share
    /// becomes 400 for the two left. Both take 400, and nothing remains. A final pass then hands
    /// out at most one unit per remaining storage to place rounding leftovers.
    /// </summary>
    private int distribute(EResource resource, int amount, List<BuildingResource> buildResourcesToDistribute)
    {
        buildResourcesToDistribute.Sort(orderByCapacity);
        int toSetFair = Mathf.FloorToInt(amount / (float)buildResourcesToDistribute.Count);
        Storage storage;
        // Caps the fill loop at about 80 rounds. If the cap is reached, the loop stops and an
        // error is logged.
        int timeOut = 80;
        int i = 0;
        while (i < buildResourcesToDistribute.Count)
        {
            storage = buildResourcesToDistribute[i].getStorage(resource);

            if (!storage.overflow(toSetFair))
            {
                buildResourcesToDistribute[i].addResource(toSetFair, resource);
                amount -= toSetFair;

                i++;
            }
            else
            {
                buildResourcesToDistribute[i].addResource(storage.getMax(), resource);
                amount -= storage.getMax();
                buildResourcesToDistribute.RemoveAt(i);

                toSetFair = Mathf.FloorToInt(amount / (float)buildResourcesToDistribute.Count);
            }

            if (timeOut-- < 0)
            {
                break;
            }
        }

        if (timeOut < 0)
        {
            Debug.LogError("error at distritube items");
        }

        for (int r = 0; amount > 0 && r < buildResourcesToDistribute.Count; r++)
        {
            if (!buildResourcesToDistribute[r].getStorage(resource).overflow(1))
            {
                buildResourcesToDistribute[r].addResource(1, resource);
                amount--;
            }
        }

        return amount;
    }

    /// <summary>
    /// Same steal calculation as for storages, but over collectors: it totals their main storage
    /// contents and passes the collector flag. When effective stealing is on, the result is also
    /// written to the shared Constants.COLLECTOR_EFFECTIVE_STOLEN. Otherwise every collector gets
    /// 1. An empty list does nothing.
    /// </summary>
    public void modifyCollectorsResourceStolen(EResource res, LinkedList<BuildingResource> collectors, bool effectiveStolenOn)
    {
        if (collectors.Count > 0)
        {
            int townHallLevel = 0;
            LinkedListNode<BuildingResource> k = collectors.First;
            int resourceAllready = 0;

            while (k != null)
            {
                resourceAllready += k.Value.getMainStorage().get();
                k = k.Next;
            }

            float stolenPercentage;

            if (effectiveStolenOn)
            {
                if (BattleMap.Instance.getAllBuildingsByTypeLink<Building>(TID.TID_BUILDING_TOWN_HALL).Count > 0)
                {
                    townHallLevel = BattleMap.Instance.getAllBuildingsByTypeLink<Building>(TID.TID_BUILDING_TOWN_HALL).First.Value.buildingModel.Level;
                }
                else
                {
                    townHallLevel = BattleMap.Instance.getAllBuildingsByTypeLink<Building>(TID.TID_BUILDING_MONSTER).First.Value.buildingModel.Level;
                }

                TownHallLevelModel.getStealResourceMax(res, resourceAllready, true, getMainBaseLevel(), townHallLevel, DataPersistent.Instance.getDefender().getPlayerInfo().getPlayerLevel(), out stolenPercentage);
                Constants.COLLECTOR_EFFECTIVE_STOLEN = stolenPercentage;
            }
            else
            {
                stolenPercentage = 1;
            }

            k = collectors.First;

            while (k != null)
            {
                k.Value.distributionComplete(stolenPercentage);
                k = k.Next;
            }
        }
    }

    private int orderByLevel(Building b1, Building b2)
    {
        if (b1.getCommonModel().getLevel() < b2.getCommonModel().getLevel())
        {
            return -1;
        }
        else if (b1.getCommonModel().getLevel() > b2.getCommonModel().getLevel())
        {
            return 1;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Ascending by main storage capacity, so distribute meets the smallest storages first.
    /// </summary>
    private int orderByCapacity(BuildingResource b1, BuildingResource b2)
    {
        if (b1.getMainStorage().getMax() < b2.getMainStorage().getMax())
        {
            return -1;
        }
        else if (b1.getMainStorage().getMax() > b2.getMainStorage().getMax())
        {
            return 1;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Resources without a storage building map to TID_NONE.
    /// </summary>
    private TID getTidBuildingStorageByResource(EResource resource)
    {
        switch (resource)
        {
            case EResource.GOLD:
                return TID.TID_BUILDING_GOLD_STORAGE;
            case EResource.FOOD:
                return TID.TID_BUILDING_FOOD_STORAGE;
            case EResource.STONES:
                return TID.TID_BUILDING_STONE_STORAGE;
            case EResource.MANA:
                return TID.TID_BUILDING_MANA_STORAGE;
            default:
                return TID.TID_NONE;
        }
    }

    private TID getTidBuildingCollectorByResource(EResource resource)
    {
        switch (resource)
        {
            case EResource.GOLD:
                return TID.TID_BUILDING_GOLD_MINE;
            case EResource.FOOD:
                return TID.TID_BUILDING_FOOD_COLLECTOR;
            case EResource.STONES:
                return TID.TID_BUILDING_STONE_COLLECTOR;
            default:
                return TID.TID_NONE;
        }
    }

    public bool checkIfCanBuild(BattleMapGameEntity entity)
    {
        if (entity == null)
        {
            return false;
        }

        Point cellBuildSel = entity.getCell();
        Point buildSelecSize = new Point(entity.width, entity.height);
        return checkIfCanBuild(cellBuildSel, buildSelecSize, entity);
    }

    /// <summary>
    /// Rejects footprints outside the allowed area, or that overlap any other entity. The entity
    /// being checked is skipped so it does not collide with itself. For a 3x3 footprint, x must be
    /// 8 to 149 (160-3-8) and y must be 28 to 169 (180-3-8).
    /// </summary>
    public bool checkIfCanBuild(Point cellBuildSel, Point buildSelecSize, BattleMapGameEntity entityToCheck = null)
    {
        if (cellBuildSel.x < 8 || cellBuildSel.y < 28 || cellBuildSel.x > 160 - buildSelecSize.x - 8 || cellBuildSel.y > 180 - buildSelecSize.y - 8)
        {
            return false;
        }

        IList<BattleMapGameEntity> ents = BattleMapGameEntity.getAllEntities();

        for (int i = 0; i < ents.Count; i++)
        {
            BattleMapGameEntity ent = ents[i];

            if (entityToCheck == ent)
            {
                continue;
            }

            Point entitiesCell = ent.getCell();
            Point entitiesSize = new Point(ent.getWidth(), ent.getHeight());

            if (TileUtils.cellGroupInCellGroup(cellBuildSel.x, cellBuildSel.y, buildSelecSize.x, buildSelecSize.y, entitiesCell.x, entitiesCell.y, entitiesSize.x, entitiesSize.y))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Stores the new main base level and notifies subscribers of OnTownLevelChange with it.
    /// </summary>
    public void setMainBaseLevelUp(int level)
    {
        _currentLevelMainBase = level;

        if (OnTownLevelChange != null)
        {
            OnTownLevelChange(level);
        }
    }

    public int getMainBaseLevel()
    {
        return _currentLevelMainBase;
    }

    public BattleMapGameEntity getCurrentBuilding()
    {
        return _currentEntity;
    }

    public void setCurrentBuilding(BattleMapGameEntity entity)
    {
        _currentEntity = entity;
    }

    public Point getAvailableWorldPosition(ICommonModel commonModel)
    {
        return _buildingPosSetup.getAvaliableCell(commonModel);
    }

    /// <summary>
    /// Clears the built counts and detaches every shared upgrade, remove and repair bar from its
    /// entity, so no bar keeps pointing at an entity from the closed game.
    /// </summary>
    public void onGameClose()
    {
        if (_amountUnitByTID != null)
        {
            _amountUnitByTID.Clear();
        }

        if (GUIManager.Instance)
        {
            BHUDUpgradeBarParent[] upgradeBarParent = GUIManager.Instance.getAllSharedUpgradeBar();

            foreach (BHUDUpgradeBarParent parent in upgradeBarParent)
            {
                parent.setupWith(null, false);
            }

            BHUDRemoveBarParent[] removeBar = GUIManager.Instance.getAllSharedRemoveBar();

            foreach (BHUDRemoveBarParent parent in removeBar)
            {
                parent.setupWith(null, false);
            }

            BHUDRepairBarParent[] repairBar = GUIManager.Instance.getAllSharedRepairBar();

            foreach (BHUDRepairBarParent parent in repairBar)
            {
                parent.setupWith(null, false);
            }
        }
    }

    /// <summary>
    /// Drops every OnTownLevelChange subscriber so they are not kept alive by this destroyed
    /// manager.
    /// </summary>
    void OnDestroy()
    {
        OnTownLevelChange = null;
    }
}
