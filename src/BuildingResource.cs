/*
 * Models a village building that either produces one resource over time or stores one or more
 * resources, and links it to the owning player's resource manager. init picks the role from the
 * hourly production rate and builds a five-slot storage array indexed gold, food, mana,
 * population, stones. It then hooks selection, upgrade and load listeners, waiting for the battle
 * map scene to finish loading if it is still loading. Upgrades and loads run updateStorage, which
 * resizes the slots and either restarts the collector or adds the change in capacity to the
 * player's maximum. Selection and resource-manager changes drive the collect signal through
 * checkSignal, and collectResource moves stock into the player's totals. distributionComplete and
 * takeHitPoints work out and hand out loot during raids.
 */
using Prot2D.Game;
using System;
using UnityEngine;

public class BuildingResource : Building, HousingSpaceHolder
{
    /// <summary>
    /// Fraction of the main slot that must be filled before checkSignal shows the collect signal.
    /// With a maximum of 500, 5 units (0.01 * 500) are enough.
    /// </summary>
    private const float _pencentageToShowSignal = 0.01f;

    //Contains the GOLD, FOOD, MANA, POBLATION or STONES storages depending on the 
    //building
    protected StorageType[] goldFoodManaACStorages;

    /// <summary>
    /// One loot entry per storage slot, at the same indices as the storage array. It stays null
    /// until distributionComplete builds it, and entries for empty slots stay null.
    /// </summary>
    private StolenLoot[] _goldFoodManaStolenLoot;
    /// <summary>
    /// Index of the slot treated as main. Every branch in initStorages and updateStorages reassigns
    /// it, so a storage holding several resources ends on the last match in the order gold, food,
    /// mana, population, stones. As a byte it starts at 0, the gold slot.
    /// </summary>
    private byte mainStorageIdx;

    /// <summary>
    /// Only created for collectors. It is built over the main slot and fills it over time at the
    /// per-second rate.
    /// </summary>
    private Collector collector;

    /// <summary>
    /// True when the model produces anything per hour. It chooses between the collector and storage
    /// paths throughout the class.
    /// </summary>
    private bool isCollector;
    /// <summary>
    /// Model of the produced resource. Only collectors set it, so takeHitPoints checks it for null
    /// before playing steal effects.
    /// </summary>
    private ResourceModel _resourceModel;

    /// <summary>
    /// Tracks the last value sent through OnShowSignal, so repeated checks raise the event only
    /// when the state changes.
    /// </summary>
    private bool _showingSignal;

    /// <summary>
    /// Cached result of checkIfMaxStorageIsFull. It is true when the player's total for the main
    /// resource has reached its maximum, or when that maximum is zero or less.
    /// </summary>
    private bool generalStoragesFull;

    /// <summary>
    /// Set when a collector is tapped while the player's general storage is full. While it is true
    /// checkSignal does nothing; changeInResource clears it once there is room, and a scene reload
    /// also clears it.
    /// </summary>
    private bool _signalRemoved;

    /// <summary>
    /// Raised with the general-full flag each time checkSignal gets past its early return.
    /// </summary>
    public event CollectorFull OnCollectorFull;

    /// <summary>
    /// Raised with true to show the signal over the building and false to hide it.
    /// </summary>
    public event ShowSignal OnShowSignal;

    /// <summary>
    /// Raised with the amount that actually reached the player's totals on a collection.
    /// </summary>
    public event Collect OnCollect;

    /// <summary>
    /// Raised with the building's stored amount after a change: the new total, or the amount set by
    /// setResource.
    /// </summary>
    public event AddCapacity OnAddCapacity;

    /// <summary>
    /// Base init runs first; the storage array must exist before addListeners, which reads the main
    /// slot. In the village scene, listeners attach now unless the scene is still loading, in which
    /// case onBattleMapWasLoaded attaches them later.
    /// </summary>
    public override bool init(BattleMap world, BuildingModel bModel, Player p, Point cell, int id, bool readyForBattle)
    {
        bool ret = base.init(world, bModel, p, cell, id, readyForBattle);

        bool inVillageMapScene = SingletonMono<SceneManager>.Instance.isVillage();

        // A zero or negative hourly rate makes this a storage building.
        isCollector = bModel.ResourcePerHour > 0;

        initStorages(isCollector);

        if (inVillageMapScene)
        {
            if (isCollector)
            {
                // Each collector tick passes through OnCollectorCollect so the signal follows the
                // fill level.
                collector.OnCollect += OnCollectorCollect;
            }

            if (SingletonMono<SceneManager>.Instance.isLoadingScene())
            {
                SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapWasLoaded;
            }
            else
            {
                //If its the first time here this part is called
                addListeners();
            }

            // Only a storage that is already built, neither pre-creating nor creating, adds its
            // full maxima here, and only during a scene load. At other times updateStorage adds
            // just the difference in capacity.
            if (!battleMapEntityController.isCreating() && !battleMapEntityController.isPreCreating()
                && !isCollector && SingletonMono<SceneManager>.Instance.isLoadingScene())
            {
                //The following code is necessary to fill the ResourceManager stock. For example, the following scenario:
                //When the player is building a GOLD building, he has 100K | 200K max. After he bought/finished the construction, 50+K left.
                //Since when finishing the construction we call ResourceManager.setResource, the _before variable and the _after variable
                //were the same, so we didnt update the resource maximum. Then if the user accelerate or if the construction finish, the resources go back to 100K | 100K
                modifyResourceManagerMaxCapacity();
            }
        }

        // Army camps join the army camp building group here and leave it in destroy.
        if (buildingModel.TID == TID.TID_BUILDING_ARMY_CAMP)
        {
            //Add this building to the disabled army camp group
            battleMap.getBuildingGroup(TID.TID_BUILDING_ARMY_CAMP).addBuilding(this);
        }

        return ret;
    }

    /// <summary>
    /// Slots are created with a zero maximum; updateStorages sets the real maxima later.
    /// </summary>
    protected virtual void initStorages(bool isCollector)
    {
        // Fixed layout: 0 gold, 1 food, 2 mana, 3 population, 4 stones. Other methods rely on it,
        // for example getGoldLootCanBeStolen reads index 0.
        goldFoodManaACStorages = new StorageType[5];

        if (isCollector)
        {
            string resourceStr = buildingModel.ProducesResource;
            // The model's resource name is upper-cased so that it matches the enum member names.
            // For example "Gold" becomes GOLD and goes to slot 0.
            EResource res = ParseUtils.parseEnum<EResource>(resourceStr.ToUpper(), string.Empty);

            _resourceModel = BaseModel<ResourceModel>.getByTID(ResourceManager.EResourceToTID(res));

            if (res == EResource.GOLD)
            {
                // The assignment inside the index both records the main slot and fills it.
                goldFoodManaACStorages[mainStorageIdx = 0] = new StorageType(EResource.GOLD, 0);
            }
            else if (res == EResource.FOOD)
            {
                goldFoodManaACStorages[mainStorageIdx = 1] = new StorageType(EResource.FOOD, 0);
            }
            else if (res == EResource.MANA)
            {
                goldFoodManaACStorages[mainStorageIdx = 2] = new StorageType(EResource.MANA, 0);
            }
            else if (res == EResource.STONES)
            {
                goldFoodManaACStorages[mainStorageIdx = 4] = new StorageType(EResource.STONES, 0);
            }

            // The collector is given the main slot, so what it produces is what getStorage,
            // setResource and the loot code see.
            collector = new Collector(goldFoodManaACStorages[mainStorageIdx]);
            collector.calculateResourcePerSecond(buildingModel.ResourcePerHour);
        }
        else //If it is a storage building
        {
            // A storage gets a slot for each resource whose model maximum is positive. An army
            // camp always gets the population slot, whatever its stored maxima are.
            if (buildingModel.MaxStoredGold > 0)
            {
                goldFoodManaACStorages[mainStorageIdx = 0] = new StorageType(EResource.GOLD, 0);
            }
            if (buildingModel.MaxStoredFood > 0)
            {
                goldFoodManaACStorages[mainStorageIdx = 1] = new StorageType(EResource.FOOD, 0);
            }
            if (buildingModel.MaxStoredMana > 0)
            {
                goldFoodManaACStorages[mainStorageIdx = 2] = new StorageType(EResource.MANA, 0);
            }
            if (buildingModel.TID == TID.TID_BUILDING_ARMY_CAMP)
            {
                goldFoodManaACStorages[mainStorageIdx = 3] = new StorageType(EResource.POBLATION, 0);
            }
            if (buildingModel.MaxStoredStone > 0)
            {
                goldFoodManaACStorages[mainStorageIdx = 4] = new StorageType(EResource.STONES, 0);
            }
        }//End else for collector
    }//End initstorage

    /// <summary>
    /// Takes a snapshot of each slot's maximum, with 0 for empty slots. updateStorage takes it
    /// before updateStorages so that getStorageMaxCapDiff can tell how much capacity changed.
    /// </summary>
    private int[] maxCapacityOfStorages()
    {
        int[] prevMax = new int[goldFoodManaACStorages.Length];

        for (int i = 0; i < goldFoodManaACStorages.Length; i++)
        {
            if (goldFoodManaACStorages[i] != null)
            {
                prevMax[i] = goldFoodManaACStorages[i].getMax();
            }
        }
        return prevMax;
    }

    /// <summary>
    /// Each slot gets its current maximum minus the snapshot, and null slots stay 0. For example, a
    /// gold storage upgraded from 100000 to 150000 gives 50000 in slot 0, and only that amount is
    /// added to the player's maximum.
    /// </summary>
    private int[] getStorageMaxCapDiff(int[] prevMax)
    {
        int[] maxStorage = new int[goldFoodManaACStorages.Length];
        for (int i = 0; i < goldFoodManaACStorages.Length; i++)
        {
            if (goldFoodManaACStorages[i] != null)
            {
                int diff = goldFoodManaACStorages[i].getMax() - prevMax[i];
                maxStorage[i] = diff;
            }
        }
        return maxStorage;
    }

    /// <summary>
    /// Applies the current level's maxima to the slots. A collector's main slot takes ResourceMax;
    /// a storage's slots take the model's per-resource maxima, and an army camp's slot takes its
    /// housing space.
    /// </summary>
    private void updateStorages()
    {
        if (isCollector)
        {
            //Building is using the whole container volume
            goldFoodManaACStorages[mainStorageIdx].setMax(buildingModel.ResourceMax);
        }
        else
        {
            if (buildingModel.MaxStoredGold > 0)
            {
                goldFoodManaACStorages[mainStorageIdx = 0].setMax(buildingModel.MaxStoredGold);
            }
            if (buildingModel.MaxStoredFood > 0)
            {
                goldFoodManaACStorages[mainStorageIdx = 1].setMax(buildingModel.MaxStoredFood);
            }
            if (buildingModel.MaxStoredMana > 0)
            {
                // Mana is the only slot created here when it is missing, so a storage that gains
                // mana capacity gets a mana slot that starts at the new maximum.
                mainStorageIdx = 2;
                if (goldFoodManaACStorages[mainStorageIdx] == null)
                {
                    goldFoodManaACStorages[mainStorageIdx] = new StorageType(EResource.MANA, buildingModel.MaxStoredMana);
                }
                else
                {
                    goldFoodManaACStorages[mainStorageIdx].setMax(buildingModel.MaxStoredMana);
                }
            }
            if (buildingModel.TID == TID.TID_BUILDING_ARMY_CAMP)
            {
                goldFoodManaACStorages[mainStorageIdx = 3].setMax(buildingModel.HousingSpace);
            }
            if (buildingModel.MaxStoredStone > 0)
            {
                goldFoodManaACStorages[mainStorageIdx = 4].setMax(buildingModel.MaxStoredStone);
            }
        }
    }

    /// <summary>
    /// Adds each slot's full maximum, not a difference, to the player's maximum for that resource.
    /// </summary>
    private void modifyResourceManagerMaxCapacity()
    {
        for (int i = 0; i < goldFoodManaACStorages.Length; i++)
        {
            if (goldFoodManaACStorages[i] != null)
            {
                player.getResourceManager().modifyMaxValue(goldFoodManaACStorages[i].getResType(), goldFoodManaACStorages[i].getMax());
            }
        }
    }

    /// <summary>
    /// Equivalent to full or not selected. A selected collector that is not yet full skips the
    /// check, so the signal stays off while the player is looking at it.
    /// </summary>
    private void OnCollectorCollect(int amount)
    {
        bool checkSignal = (collector.isFull() || (!collector.isFull() && !getController().isSelected()));
        if (checkSignal)
        {
            this.checkSignal(generalStoragesFull);
        }
    }

    /// <summary>
    /// Builds a fresh loot entry for each existing slot. Each entry works out what can be stolen
    /// from effectiveStolen, from whether the battle counts as PvP (PvP, fake PvP or showdown), and
    /// from the building's hit points. takeHitPoints only hands out loot after this has run.
    /// </summary>
    public void distributionComplete(float effectiveStolen)
    {
        PlayerInfo playerInfo = player.getPlayerInfo();
        bool pvpOrFakePVP = playerInfo.getTID().isPVP_or_FakePVP() || playerInfo.getTID().isShowdown();
        _goldFoodManaStolenLoot = new StolenLoot[goldFoodManaACStorages.Length];
        for (int i = 0; i < goldFoodManaACStorages.Length; i++)
        {
            if (goldFoodManaACStorages[i] != null)
            {
                _goldFoodManaStolenLoot[i] = new StolenLoot(goldFoodManaACStorages[i]);
                _goldFoodManaStolenLoot[i].calculateLootyCanBeStolen(effectiveStolen, pvpOrFakePVP, buildingModel.Hitpoints);
            }
        }
    }

    /// <summary>
    /// Only acts in the village scene. Selection goes to setSelected, the start of an upgrade stops
    /// the collector, and the end of an upgrade or a load runs updateStorage. Changes to the
    /// player's main resource call changeInResource, and destroy removes that resource-manager
    /// listener.
    /// </summary>
    private void addListeners()
    {
        if (SingletonMono<SceneManager>.Instance.isVillage())
        {
            battleMapEntityController.getListeners().addSelectedListener(setSelected, 0);
            battleMapEntityController.getListeners().addStartUpgradeListener(startUpgrade);
            battleMapEntityController.getListeners().addFinishUpgradeListener(updateStorage);
            battleMapEntityController.getListeners().addFinishLoadListener(updateStorage);

            if (goldFoodManaACStorages[mainStorageIdx] != null)
            {
                player.getResourceManager().addListener(getMainResource(), changeInResource);
            }
        }
    }

    /// <summary>
    /// Resetting both flags lets the rebuilt entity decide the signal from scratch. checkResources
    /// then refreshes the full flag and the signal.
    /// </summary>
    private void onBattleMapWasLoaded(GameScene gameScene)
    {
        _signalRemoved = false;
        _showingSignal = false;

        //Once the scene is finally loaded, we have to attach the listeners again
        //since in prepareBattleMap() we destroy this BattleMapGameEntity and
        //recreate a new one.
        addListeners();
        checkResources();

        if (isCollector)
        {
            // If a collector is being created or upgraded and has no recorded upgrade start, the
            // start is rebuilt as the completion time minus the next level's total upgrade
            // seconds. For example, completion at 10000 s and a 3600 s upgrade give a start of
            // 6400.
            if (battleMapEntityController.isCreating()
                || battleMapEntityController.isUpgrading())
            {
                if (collector.getStartUpgradeTS() == 0)
                {
                    double completedTimeSec = battleMapEntityController.getBarHelper().getCompletedTimeSec();
                    double startUpgradeTS = completedTimeSec - buildingModel.getNextLevel().getTotalUpgradeInSec();
                    collector.setStartUpgradeTS(startUpgradeTS);
                }
            }
        }
    }

    /// <summary>
    /// A collector stops producing while it is upgraded; updateStorage restarts it when the upgrade
    /// finishes.
    /// </summary>
    private void startUpgrade()
    {
        if (isCollector)
        {
            collector.stop();
        }
    }

    /// <summary>
    /// Runs when an upgrade or load finishes, and does nothing while the building is pre-creating
    /// or creating. The snapshot must be taken before updateStorages so that the differences are
    /// measured against the old maxima.
    /// </summary>
    public void updateStorage(bool ok)
    {
        if (battleMapEntityController != null)
        {
            if (battleMapEntityController.isPreCreating() || battleMapEntityController.isCreating())
            {
                return;
            }
        }

        int[] prevMax = maxCapacityOfStorages();

        updateStorages();

        if (player.getResourceManager() != null)
        {
            if (isCollector)
            {
                collector.calculateResourcePerSecond(buildingModel.ResourcePerHour); //updateresource per sec
                // The level passed is at least 1, so a level-0 model still supplies a valid
                // upgrade time.
                collector.updateNextCollectCT(buildingModel.getTotalUpgradeInSec(Mathf.Max(1, buildingModel.Level)), ok);//update time to get the upcoming resource taking in consideration the actual res
                addResource(0, getResourceStored());// we add 0 because we only want to avoid the next check if the storage is full or not
                collector.start(); //Build time completed so we can re-start the collector
            }//end if is collector
            else
            {
                // Only the gained capacity is added, so repeated upgrades do not add up the full
                // maxima again.
                int[] storageMax = getStorageMaxCapDiff(prevMax);
                for (int i = 0; i < goldFoodManaACStorages.Length; i++)
                {
                    if (goldFoodManaACStorages[i] != null)
                    {
                        player.getResourceManager().modifyMaxValue(goldFoodManaACStorages[i].getResType(), storageMax[i]);
                    }
                }
            }
            // Refreshes generalStoragesFull for both roles after the maxima change.
            checkIfMaxStorageIsFull();
        }//End if hasplayer
    }//End updateStorage

    /// <summary>
    /// Returns the live array, null slots included, so any change made by a caller affects this
    /// building.
    /// </summary>
    public StorageType[] getStorageTypes()
    {
        return goldFoodManaACStorages;
    }

    /// <summary>
    /// Requires the main slot to exist; it is read directly, with no null check.
    /// </summary>
    public EResource getMainResource()
    {
        return goldFoodManaACStorages[mainStorageIdx].getResType();
    }

    public StorageType getMainStorage()
    {
        return goldFoodManaACStorages[mainStorageIdx];
    }

    /// <summary>
    /// Searches the five slots in order and returns the first slot holding res, or null when the
    /// building does not hold that resource.
    /// </summary>
    public StorageType getStorage(EResource res)
    {
        for (int i = 0; i < goldFoodManaACStorages.Length; i++)
        {
            if (goldFoodManaACStorages[i] != null && goldFoodManaACStorages[i].getResType() == res)
            {
                return goldFoodManaACStorages[i];
            }
        }
        return null;
    }

    public StolenLoot[] getLootCanBeStolen()
    {
        return _goldFoodManaStolenLoot;
    }

    /// <summary>
    /// Reads slot 0, the gold slot. It returns null before distributionComplete, and the entry is
    /// null when the building has no gold slot.
    /// </summary>
    public StolenLoot getGoldLootCanBeStolen()
    {
        if (_goldFoodManaStolenLoot != null)
        {
            return _goldFoodManaStolenLoot[0];
        }
        return null;
    }

    /// <summary>
    /// A collector has one slot, so the first non-null entry holds its stolen amount. It returns 0
    /// before distributionComplete. Any other path, including every storage building, throws.
    /// </summary>
    public int getLootyStolen()
    {
        if (isCollector)
        {
            if (_goldFoodManaStolenLoot == null)
            {
                return 0;
            }

            for (int i = 0; i < _goldFoodManaStolenLoot.Length; i++)
            {
                if (_goldFoodManaStolenLoot[i] != null)
                {
                    return _goldFoodManaStolenLoot[i].getLootyStolen();
                }
            }
        }
        throw new Exception("This function can only be called if this is a collector");
    }


    /// <summary>
    /// Gives the same result as getMainResource.
    /// </summary>
    public EResource getResourceStored()
    {
        return goldFoodManaACStorages[mainStorageIdx].getResType();
    }

    /// <summary>
    /// Method to get the amount of resource per second that can be collected
    /// if this building is a collector.
    /// </summary>
    public float getResourcePerSecond()
    {
        // Float division keeps fractions, so 1800 per hour gives 0.5 per second.
        return (buildingModel.ResourcePerHour / 3600.0f);
    }

    /// <summary>
    /// Method to get the amount of resource per hour that can be collected
    /// if this building is a collector.
    /// </summary>
    public int getResourcePerHour()
    {
        return buildingModel.ResourcePerHour;
    }

    /// <summary>
    /// Method to be over load if this class has storable resources. It is taking  hitpoints
    /// from the stolen loot in that case.
    /// </summary>
    protected override void takeHitPoints(int val, int senderId)
    {
        // Loot is handed out before base.takeHitPoints runs, so each entry is given the hitPoints
        // value from before this hit. Any positive amount is reported through onResourceStolen. A
        // collector of Gold or Stones also plays a steal effect tied to this building's id;
        // storages have no resource model, so they play none.
        if (_goldFoodManaStolenLoot != null)
        {
            for (int i = 0; i < _goldFoodManaStolenLoot.Length; i++)
            {
                if (_goldFoodManaStolenLoot[i] != null)
                {
                    int moneyStolen = _goldFoodManaStolenLoot[i].takeResourceStolen(val, hitPoints);
                    if (moneyStolen > 0)
                    {
                        onResourceStolen(this, _goldFoodManaStolenLoot[i].getResType(), moneyStolen);
                        if (_resourceModel != null)
                        {
                            if (_resourceModel.Name == "Gold")
                            {
                                Locator.getEffectSys().playEffect("Steal Gold", new EffectArgs() { { EffKey.owner_id, getID() } });
                            }
                            if (_resourceModel.Name == "Stones")
                            {
                                Locator.getEffectSys().playEffect("Steal Stones", new EffectArgs() { { EffKey.owner_id, getID() } });
                            }
                        }
                    }
                }
            }//End for correspoding storages
        }//End if there is loot

        base.takeHitPoints(val, senderId);
    }

    /// <summary>
    /// Returns at once while the signal has been removed or an upgrade is running. Otherwise it
    /// raises OnCollectorFull and then shows or hides the signal.
    /// </summary>
    public void checkSignal(bool generalIsFull)
    {
        if (_signalRemoved || battleMapEntityController.isUpgrading())
        {
            return;
        }

        if (OnCollectorFull != null)
        {
            OnCollectorFull(generalIsFull);
        }

        //Check if we have to show the signal
        if (generalIsFull)
        {
            if (!_showingSignal)
            {
                _showingSignal = true;
                if (OnShowSignal != null)
                    OnShowSignal(_showingSignal);
            }
        }
        else
        {
            int maximum = goldFoodManaACStorages[mainStorageIdx].getMax();
            int currentValue = goldFoodManaACStorages[mainStorageIdx].get();

            // The main slot must be at least 1% full and the building unselected. With a maximum
            // of 1000, a value of 10 gives 0.01 and shows the signal, while 9 hides it. A maximum
            // of 0 always hides it.
            if (maximum > 0 && (((float)currentValue / maximum) >= _pencentageToShowSignal) && !getController().isSelected())
            {

                if (!_showingSignal)
                {

                    if (OnShowSignal != null)
                        OnShowSignal(true);

                    _showingSignal = true;
                }

            }
            else //If we have the signal on it has to be removed
            {
                if (_showingSignal)
                {
                    //We have to quit the signal
                    if (OnShowSignal != null)
                        OnShowSignal(false);
                    _showingSignal = false;
                }
            }
        }
    }

    /// <summary>
    /// In edit mode it returns true at once and changes nothing. The tap-to-collect path below is
    /// the only one that returns false.
    /// </summary>
    public bool setSelected(bool selected)
    {
        if (LevelEditorManager.isInEditMode())
        {
            return true;
        }

        if (isCollector)
        {
            if (selected)
            {
                // A collector showing its signal is collected on tap unless it is still
                // pre-creating. If the player's storage is full, the signal is also marked
                // removed, so it does not come back until there is room.
                if (_showingSignal) //If there is a signal on over this building and we tap on it we get the resources
                {
                    _showingSignal = false;
                    if (generalStoragesFull)
                    {
                        _signalRemoved = true;
                    }

                    if (!getController().isPreCreating())
                    {
                        if (OnShowSignal != null)
                            OnShowSignal(false);

                        collectResource();
                    }
                    return false;
                }
            }
            else
            {
                //When the building is deselected, we check again whether the signal
                //has to be shown, unless it was removed
                if (_signalRemoved)
                {
                    return true;
                }
                // Deselecting a collector recomputes the signal with the cached full flag.
                checkSignal(generalStoragesFull);
            }
        }//end if it is a collector
        else
        {
            if (selected)
            {
                if (_showingSignal) //We have the signal on. Stop showing it
                {
                    if (OnShowSignal != null)
                        OnShowSignal(false);
                    _showingSignal = false;
                }
            }
            else
            {
                // A storage shows its signal when deselected only if its main slot is full.
                if (goldFoodManaACStorages[mainStorageIdx].full() && !_showingSignal)
                {
                    if (OnShowSignal != null)
                        OnShowSignal(true);
                    _showingSignal = true;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Must only be called on a collector, since it uses collector and _resourceModel without null
    /// checks.
    /// </summary>
    public void collectResource()
    {
        // A full collector's next collection is set one unit's worth of time from now. At 1800 per
        // hour that is 0.5 per second, so 2 seconds.
        if (collector.isFull())
        {
            collector.setNextCollectTimeStamp(GlobalTimePlanner.Instance.nowSec() + (1.0f / getResourcePerSecond()));
        }

        if (!generalStoragesFull)
        {
            // The resource manager returns what did not fit. For example, if the building holds
            // 500 and the manager accepts 300, it returns 200: 300 counts as collected, and 200 is
            // written back into the building.
            int amountCollected = collector.takeAll();
            int remainingToCollect = player.getResourceManager().modifyCurrentValue(getMainResource(), amountCollected);
            int totalOfCollected = amountCollected - remainingToCollect;

            if (OnCollect != null)
            {
                OnCollect(totalOfCollected);
            }

            setResource(remainingToCollect, getMainResource());

            // The server is sent the building id and the amount that actually reached the player,
            // not the amount taken out of the building.
            Client.sendCmd(CMD.CollectResources, this, new string[] { getID().ToString(), totalOfCollected.ToString() });

            Locator.getEffectSys().playEffect(_resourceModel.CollectEffect);

            if (getMainResource() == EResource.GOLD)
            {
                player.getTriggerSys().trigger(TriggerSlot.sl_Gold_Changed, amount: totalOfCollected);
            }
        }
        else
        {
            //Show storage full
            if (OnShowSignal != null)
                OnShowSignal(false);

            _showingSignal = false;

            if (GUIManager.Instance != null)
            {
                string description = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_STORAGE_FULL);
                SingletonMono<BothGUIManager>.Instance.showMessage(description, Color.red);
            }
        }
    }

    /// <summary>
    /// Sets the specified amount for the given resource in this building.
    /// </summary>
    public void setResource(int amount, EResource resType)
    {
        // The building must hold resType, since getStorage returns null otherwise. Listeners
        // receive the amount that was set.
        Storage stor = getStorage(resType);
        stor.set(amount);
        if (OnAddCapacity != null)
        {
            OnAddCapacity(amount);
        }
    }

    /// <summary>
    /// Adds the specified amount to the given resource in this building.
    /// </summary>
    public void addResource(int amount, EResource resType)
    {
        // Listeners receive the total after the addition, not the delta. updateStorage adds 0 only
        // to raise this event.
        Storage stor = getStorage(resType);
        stor.add(amount);
        if (OnAddCapacity != null)
        {
            OnAddCapacity(stor.get());//We want to know the actual amount
        }
    }

    /// <summary>
    /// Sets the collector with the accurate amount of resource depending 
    /// of the volume the player puts the game in.
    /// </summary>
    public void startWithVolume(float volume)
    {
        // The collector works out its amount from the volume, and listeners receive that amount.
        collector.startWithVolume(volume);
        if (OnAddCapacity != null)
        {
            OnAddCapacity(collector.getAmount());
        }
    }

    /// <summary>
    /// Reads the player's current and maximum amount of the main resource, and runs
    /// changeInResource only when the maximum is positive.
    /// </summary>
    public void checkResources()
    {
        if (goldFoodManaACStorages[mainStorageIdx] != null)
        {
            int prevResource = player.getResourceManager().getCurrentValue(getMainResource());
            int maxResource = player.getResourceManager().getMaxValue(getMainResource());
            if (maxResource > 0)
            {
                changeInResource(prevResource, maxResource);
            }
        }
    }

    /// <summary>
    /// Updates the resource storage signal. Unlike the checkIfMaxStorageIsFull()
    /// this function shows the signal additionally
    /// </summary>
    private void changeInResource(int currentResource, int maxResource)
    {
        // Matches the resource-manager listener signature (current, maximum). Once there is room
        // again, _signalRemoved is cleared so the signal can come back.
        checkIfMaxStorageIsFull(currentResource, maxResource);
        if (!generalStoragesFull)
        {
            _signalRemoved = false;
        }

        if (!battleMapEntityController.isUpgrading())
        {
            checkSignal(generalStoragesFull);
        }
    }

    /// <summary>
    /// Checks whether the player's general storage of the main resource is full.
    /// </summary>
    private void checkIfMaxStorageIsFull(int currentResource = 0, int maxResource = 0)
    {
        //If the resource manager is not null means that the player is set in this building
        if (player.getResourceManager() != null)
        {
            if (currentResource <= 0)
            {
                currentResource = player.getResourceManager().getCurrentValue(getMainResource());
            }
            if (maxResource <= 0)
            {
                maxResource = player.getResourceManager().getMaxValue(getMainResource());
            }
            generalStoragesFull = !(maxResource > 0 && (currentResource < maxResource));
        }//end hasPlayer
    }

    //if true then is a building for collecting a resource over time
    public bool isBuildingCollector()
    {
        return isCollector;
    }

    public ResourceModel getResourceModel()
    {
        return _resourceModel;
    }

    /// <summary>
    /// Called when the building is destroyed. At this point all listeners should
    /// be disconnected.
    /// </summary>
    public override void destroy()
    {
        // Base is destroyed first. The collector is then stopped and disposed, the army camp
        // leaves its group, and all event handlers are cleared so that subscribers get no further
        // calls.
        base.destroy();

        if (isCollector)
        {
            collector.stop();
            collector.dispose();
        }

        if (buildingModel.TID == TID.TID_BUILDING_ARMY_CAMP)
        {
            battleMap.getBuildingGroup(TID.TID_BUILDING_ARMY_CAMP).removeBuilding(this);
        }

        OnCollectorFull = null;
        OnShowSignal = null;
        OnCollect = null;
        OnAddCapacity = null;

        // During a quit/reload none of the following makes sense
        // We wouldn't want to receive the callback into a destroyed object
        if (GameApplication.reLoading || GameApplication.quitting)
        {
            // During a quit or reload it returns before unsubscribing from the scene manager and
            // the resource manager.
            return;
        }

        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapWasLoaded;

        if (SingletonMono<SceneManager>.Instance.isVillage() && goldFoodManaACStorages[mainStorageIdx] != null)
        {
            player.getResourceManager().removeListener(getMainResource(), changeInResource);
        }
    }

    #region HousingSpaceHolder

    /// <summary>
    /// True when adding hs would not overflow the main slot.
    /// </summary>
    public bool canHoldHousingSpace(int hs)
    {
        return !goldFoodManaACStorages[mainStorageIdx].overflow(hs);
    }

    /// <summary>
    /// Adds housing space to the main slot and reports the new total to listeners.
    /// </summary>
    public void addHousingSpace(int hs)
    {
        goldFoodManaACStorages[mainStorageIdx].add(hs);

        if (OnAddCapacity != null)
        {
            OnAddCapacity(goldFoodManaACStorages[mainStorageIdx].get());
        }
    }

    /// <summary>
    /// Gives the room left in the main slot.
    /// </summary>
    public int getHousingSpaceAvaliable()
    {
        return goldFoodManaACStorages[mainStorageIdx].getRemaining();
    }
    #endregion
}
