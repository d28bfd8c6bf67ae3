/*
 * Tracks the gems the player has bought and turns each filled gem bar into a pending reward. A
 * reward is either a gem payout or a level of the gem collector building. addGemPurchase queues
 * rewards in _toCollect before it raises the running total. Both the total and the queue are saved
 * through SaveSys and reloaded by onGetValues. collectGems pays out the gem rewards, and
 * finishBuildBuilding consumes the building rewards when a build or an upgrade of the collector
 * finishes. An entry counts as a building reward when its model's Building is non-empty, and as
 * gems otherwise.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Prot2D.Game;
using UnityEngine;

[System.Serializable]
public class GemSystem
    {
    public const TID BuildingTID = TID.TID_BUILDING_GEM_COLLECTOR;
    /// <summary>
    /// Splits names from counts in the saved queue, which updateDataToCollect writes as
    /// Name@count@Name@count@.
    /// </summary>
    const char _separator = '@';
    /// <summary>
    /// Stored as an ObscuredInt and converted implicitly to and from int wherever it is read or
    /// assigned.
    /// </summary>
    private ObscuredInt _totalGems;
    private GUIShop _shop;
    /// <summary>
    /// Pending rewards: each bar model maps to how many times that bar was filled and not yet
    /// claimed.
    /// </summary>
    private Dictionary<GemBarSystemModel, int> _toCollect;
    /// <summary>
    /// buildBuilding assigns this directly, replacing any earlier handler, and finishBuildBuilding
    /// invokes it only after a successful build.
    /// </summary>
    public event GenericDelegates.VoidDelegate _callWhenFinish;

    public GemSystem(GUIShop shop)
    {
        _shop = shop;
        _toCollect = new Dictionary<GemBarSystemModel, int>();
        // Save data may arrive after construction, so loading runs either now or from the server
        // callback.
        if (Singleton<SaveSys>.Instance.isValueSettedFromServer())
        {
            onGetValues();
        }
        else
        {
            Singleton<SaveSys>.Instance.OnGetValuesFromServer += onGetValues;
        }

        // While the game is still starting, the battle map may not be ready yet, so the building
        // lookup and the check wait for the scene load.
        if (SingletonMono<SceneManager>.Instance.isStartingTheGame())
            SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapLoad;
        else
            onBattleMapLoad(null);
    }

    void onBattleMapLoad(GameScene newScene)
    {
        List<Building> listOfBuildings = SingletonMono<BattleMap>.Instance.getAllBuildingsByType(TID.TID_BUILDING_GEM_COLLECTOR);
        if (listOfBuildings.Count > 0)
        {
            // Only the first collector on the map gets the listener, so its finished upgrades also
            // clear pending building rewards.
            listOfBuildings[0].getController().getListeners().addFinishUpgradeListener(finishBuildBuilding);
        }
        securityCheck();
    }

    private void onGetValues()
    {
        if (Singleton<SaveSys>.Instance.existKey("PURCHASE_TOTAL_GEMS", string.Empty))
        {
            _totalGems = Convert.ToInt32(Singleton<SaveSys>.Instance.getString("PURCHASE_TOTAL_GEMS", string.Empty, SaveSys.Mode.Local).Trim());
        }

        if (Singleton<SaveSys>.Instance.existKey("GEM_ITEM_TO_COLLECT", string.Empty))
        {
            string strings = Singleton<SaveSys>.Instance.getString("GEM_ITEM_TO_COLLECT", string.Empty, SaveSys.Mode.Local).Trim();
            // For "A@2@B@1@" the split gives A, 2, B, 1 and a trailing empty string, which the
            // empty check below skips.
            var pairs = strings.Split(_separator);
            for (int i = 0; i < pairs.Length; i++)
            {
                if (!string.IsNullOrEmpty(pairs[i]))
                {
                    int value = int.Parse(pairs[i + 1]);
                    GemBarSystemModel model = GemBarSystemModel.FindByName(pairs[i], 1);
                    if (_toCollect.ContainsKey(model))
	                {
                        // A name that appears twice has its counts summed instead of overwritten.
                        _toCollect[model] += value;
                    }
                    else
	                {
                        _toCollect.Add(model, value);
                    }
                    // Steps past the count just read, so the loop lands on the next name.
                    i++;
                }
            }
        }
    }

    /// <summary>
    /// Check if something is wrong with the data
    /// </summary>
    private void securityCheck()
    {
        int toCollectLevelMax = 0;
        int currentBuildingLevel = 0;
        int buildingLevelInBattleMap = 0;
        // Finds the highest BuildingLevel among all pending entries, including gem entries.
        foreach (KeyValuePair<GemBarSystemModel, int> pair in _toCollect)
	    {
            if (toCollectLevelMax < pair.Key.BuildingLevel)
                toCollectLevelMax = pair.Key.BuildingLevel;
	    }
        
        int currentBarIndex;
        GemBarSystemModel currentModel = GemBarSystemModel.getCurrentLevel(_totalGems, out currentBarIndex);

        // The bar before the current one is found by reading the current Name as a number and
        // subtracting one. If the current BuildingLevel is 1 or less, currentBuildingLevel stays 0
        // and the condition below cannot pass.
        if (currentModel.BuildingLevel > 1)
        {
            GemBarSystemModel modelBeforeCurrent = GemBarSystemModel.FindByName((int.Parse(currentModel.Name)-1).ToString(), 1);
            currentBuildingLevel = modelBeforeCurrent.BuildingLevel;
        }
        List<Building> listOfBuildings = SingletonMono<BattleMap>.Instance.getAllBuildingsByType(TID.TID_BUILDING_GEM_COLLECTOR);
        if (listOfBuildings.Count > 0)
        {
            buildingLevelInBattleMap = listOfBuildings[0].getCommonModel().getLevel();
        }
        
        // Adds one pending entry for the previous bar only when the map collector is below that
        // bar's level and nothing pending reaches it. Example: map level 2, previous bar level 3,
        // highest pending 2.
        if (buildingLevelInBattleMap>0 && currentBuildingLevel>0 && buildingLevelInBattleMap<currentBuildingLevel && toCollectLevelMax<currentBuildingLevel)
        {
            GemBarSystemModel model = GemBarSystemModel.FindByName((int.Parse(currentModel.Name)-1).ToString(), 1);
            // It has been stopped in the middle
            if (_toCollect.ContainsKey(model))
	        {
		        _toCollect[model]++;
	        }
            else
	        {
		        _toCollect.Add(model, 1);
	        }            
        }
    }

    public void addGemPurchase(int gems)
    {
        // Runs before the total is raised, so bars are measured from the old total.
        checkIfGemBarLevelUp(gems);
        _totalGems = _totalGems + gems;
        // The total goes both to PlayerPrefs and to SaveSys; onGetValues reads back only the
        // SaveSys copy.
        PlayerPrefs.SetString("PURCHASE_TOTAL_GEMS", _totalGems.ToString());
        Singleton<SaveSys>.Instance.setString("PURCHASE_TOTAL_GEMS", _totalGems.ToString(), SaveSys.Mode.LocalAndServer, null);
    }

    public void checkIfGemBarLevelUp(int gems)
    {
        int currentGems = (int)_totalGems;
        bool addElementToLevel = true;
        // Caps the loop at 199 passes; a run that uses them all leaves deep at 0, which logs an
        // error.
        int deep = 200;
        bool hasBeenPurchased = false;
        while (addElementToLevel && (--deep)>0)
        {
            addElementToLevel = false;
            int currentBarIndex;
            GemBarSystemModel currentLevel = GemBarSystemModel.getCurrentLevel(currentGems, out currentBarIndex);
            // Example: if getCurrentLevel reports index 30 with Threshold 50 and 40 gems are
            // added, 70 >= 50. One entry is queued, currentGems rises by 20 and 20 gems carry to
            // the next pass.
            if (currentBarIndex + gems >= currentLevel.Threshold)
            {
                if (_toCollect.ContainsKey(currentLevel))
                {
                    _toCollect[currentLevel]++;
                }
                else
                {
                    _toCollect.Add(currentLevel, 1);
                }

                addElementToLevel = true;
                hasBeenPurchased = true;
                // Moves to the start of the next bar and keeps only the surplus gems for the next
                // comparison.
                currentGems += currentLevel.Threshold - currentBarIndex;
                gems -= currentLevel.Threshold - currentBarIndex;
            }
        }
        if (deep==0)
        {
            Debug.LogError("Something wrong ");
        }
        // The saved queue is rewritten only when at least one entry was added.
        if(hasBeenPurchased)
            updateDataToCollect();
    }

    private void updateDataToCollect()
    {
        string s = string.Empty;
        foreach (KeyValuePair<GemBarSystemModel, int> pair in _toCollect)
        {
            s += pair.Key.Name + _separator + pair.Value.ToString() + _separator;
        }
        Singleton<SaveSys>.Instance.setString("GEM_ITEM_TO_COLLECT", s, SaveSys.Mode.LocalAndServer, null);
    }

    public void buildBuilding(GenericDelegates.VoidDelegate callWhenFinish = null)
    {
        _callWhenFinish = callWhenFinish;
        // Builds at the highest pending building level, or level 1 when none is pending.
        int level = getBuildingLevel();
        var model = BuildingModel.getByTID(TID.TID_BUILDING_GEM_COLLECTOR, level);
        SingletonMono<GUIManager>.Instance.createBuilding(model);
        // Listens on the building the GUI just placed, so finishBuildBuilding runs when its
        // construction ends.
        Singleton<BuildingManager>.Instance.getCurrentBuilding().getListenersInterface().addFinishUpgradeListener(finishBuildBuilding);
    }

    private void finishBuildBuilding(bool finishOk)
    {
        // A failed build keeps its pending entries, but the shop count is refreshed either way.
        if (finishOk)
        {
            if (_callWhenFinish != null)
                _callWhenFinish();
            // With false, only building entries are removed and gem payouts stay queued.
            removeFromToCollect(false);
        }
        _shop.updateNumberBuildingNotBuilt();
    }

    public void upgradeBuilding()
    {
        List<Building> listOfBuildings = SingletonMono<BattleMap>.Instance.getAllBuildingsByType(TID.TID_BUILDING_GEM_COLLECTOR);
        if (listOfBuildings != null && listOfBuildings.Count > 0)
        {
            int level = getBuildingLevel();
            // Upgrades the first collector on the map to the highest pending building level.
            Singleton<BuildingManager>.Instance.checkUpgradeEntity(listOfBuildings[0], false, level);
        }
    }

    void checkAsBuilt()
    {
        removeFromToCollect(false);
        _shop.updateNumberBuildingNotBuilt();
    }

    public void collectGems()
    {
        int number = 0;
        foreach (KeyValuePair<GemBarSystemModel, int> toRemove in _toCollect)
        {
            if (string.IsNullOrEmpty(toRemove.Key.Building))
            {
                // Only gem entries count, each as Gems times fills; for example, 50 gems filled
                // twice adds 100.
                number += toRemove.Key.Gems*toRemove.Value;
            }
        }
        // Sends the amount in the third of four resource slots to the server, then applies it to
        // the local player.
        Client.sendCmd(CMD.AddResource, this, new string[] { "0", "0", number.ToString(), "0" }); //sendCmd para acumular los recursos, a través de la clase Client.
        Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().modifyCurrentValue(EResource.GEMS, number, null);
        // With true, only gem entries are removed, leaving building rewards for the build flow.
        removeFromToCollect(true);

        _shop.updateNumberBuildingNotBuilt();
    }

    void removeFromToCollect(bool removeGems)
    {
        // Keys are gathered first because a Dictionary cannot be changed while it is being
        // enumerated.
        List<GemBarSystemModel> toRemove = new List<GemBarSystemModel>();
        foreach (KeyValuePair<GemBarSystemModel, int> toRemoveKey in _toCollect)
        {
            if (removeGems)
            {
                if (string.IsNullOrEmpty(toRemoveKey.Key.Building))
                {
                    toRemove.Add(toRemoveKey.Key);
                }
            }
            else
            {
               if(!string.IsNullOrEmpty(toRemoveKey.Key.Building))
                {
                    toRemove.Add(toRemoveKey.Key);
                }
            }            
        }
        for (int i = toRemove.Count - 1; i >= 0; i--)
        {
            _toCollect.Remove(toRemove[i]);
        }
        // Rewrites the saved queue even when nothing was removed.
        updateDataToCollect();
    }

    public int getTotalGems()
    {
        return _totalGems;
    }

    public Dictionary<GemBarSystemModel, int> getElementsToCollect()
    {
        // Returns the live dictionary, so any changes a caller makes alter the pending queue.
        return _toCollect;
    }

    public bool hasSomethingToCollect()
    {
        return _toCollect.Count>0;
    }

    public bool hasBuildingToCollect()
    {
        foreach (KeyValuePair<GemBarSystemModel, int> pair in _toCollect)
	    {
            if (!string.IsNullOrEmpty(pair.Key.Building))
	        {
                return true;
            }
        }
        return false;
    }

    public bool hasGemsToCollect()
    {
        foreach (KeyValuePair<GemBarSystemModel, int> pair in _toCollect)
        {
            if (string.IsNullOrEmpty(pair.Key.Building))
            {
                return true;
            }
        }
        return false;
    }

    public int getBuildingLevel()
    {
        // Starts at 1, so with no building entries the result is still level 1.
        int levelMax = 1;
        foreach (KeyValuePair<GemBarSystemModel,int> pair in _toCollect)
        {
            if (!string.IsNullOrEmpty(pair.Key.Building) && pair.Key.BuildingLevel>levelMax)
                levelMax = pair.Key.BuildingLevel;
        }
        return levelMax;
    }

    public GemBarSystemModel getCurrentModel()
    {
        int index;
        return GemBarSystemModel.getCurrentLevel(_totalGems, out index);
    }
}
