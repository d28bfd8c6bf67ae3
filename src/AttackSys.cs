/*
 * The main player's trained army: the units waiting in the army camps for the next attack. It
 * starts from the game state's "au" list [{t,l,c}] and grows with each unit that a unit
 * production (attack station, barrack) finishes. The units take housing space: the player's
 * POBLATION resource holds the space taken (current) and the army camps' housing space (max), so
 * training pauses when the camps are full. Removing units gives their space back.
 */
using EvtaDor.Production;
using SimpleJSON;
using System.Collections.Generic;

public class AttackSys : UnitsSys
{
    private Player p;
    private bool _listeningProduction;
    private bool _listeningBuildings;

    public AttackSys(Player p) : base(TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY)
    {
        this.p = p;

        if (p.isMainPlayer())
        {
            listenProduction();
            listenBuildings();
        }
    }

    //------------------------------------------------------------------------
    /// <summary>
    /// The units of the game state's "au" list.
    /// </summary>
    public void load(JSONNode attackUnitsNode)
    {
        unitsInVillage.clear();

        JSONArray units = attackUnitsNode != null ? attackUnitsNode.AsArray : null;
        if (units != null)
        {
            for (int i = 0; i < units.Count; i++)
            {
                TID tid = (TID)units[i]["t"].AsInt;
                int level = units[i]["l"].AsInt;
                int count = units[i]["c"].AsInt;
                if (tid != TID.TID_NONE && count > 0)
                {
                    unitsInVillage.addUnitsInFirstGroupOfType(tid, level <= 0 ? 1 : level, count);
                }
            }
        }

        updateHousingSpace();
    }

    //------------------------------------------------------------------------
    // Housing space
    //------------------------------------------------------------------------
    /// <summary>
    /// Housing space of the built army camps.
    /// </summary>
    public int getMaxHousingSpace()
    {
        int max = 0;
        List<Building> camps = p.getEntitties().getAllBuildingsByType(TID.TID_BUILDING_ARMY_CAMP);
        for (int i = 0; i < camps.Count; i++)
        {
            BattleMapEntityController controller = camps[i].getController();
            bool built = controller == null || (!controller.isCreating() && !controller.isPreCreating());
            if (built)
            {
                max += camps[i].buildingModel.HousingSpace;
            }
        }
        return max;
    }

    /// <summary>
    /// Sets POBLATION: the camps' housing space as the maximum, the army's as the current value.
    /// </summary>
    public void updateHousingSpace()
    {
        ResourceManager resourceManager = p.getResourceManager();
        if (resourceManager == null)
        {
            return;
        }

        resourceManager.setMaxValue(EResource.POBLATION, getMaxHousingSpace());
        resourceManager.setCurrentValue(EResource.POBLATION, getHousingSpaceAllUnits());
    }

    private void listenBuildings()
    {
        if (!_listeningBuildings)
        {
            _listeningBuildings = true;
            p.getEntitties().OnBuildingAdded += onBuildingAdded;
            p.getEntitties().OnBuildingRemoved += onBuildingRemoved;
        }
    }

    private void onBuildingAdded(Building building)
    {
        if (building.buildingModel.TID == TID.TID_BUILDING_ARMY_CAMP && building.getController() != null)
        {
            building.getController().getListeners().removeFinishUpgradeListener(onArmyCampFinishUpgrade);
            building.getController().getListeners().addFinishUpgradeListener(onArmyCampFinishUpgrade);
            building.getController().getListeners().removeFinishLoadListener(onArmyCampFinishUpgrade);
            building.getController().getListeners().addFinishLoadListener(onArmyCampFinishUpgrade);

            // a camp built at once is finished before it is added
            if (!building.getController().isCreating() && !SingletonMono<SceneManager>.Instance.isLoadingScene())
            {
                updateHousingSpace();
            }
        }
    }

    private void onBuildingRemoved(Building building)
    {
        if (building.buildingModel.TID == TID.TID_BUILDING_ARMY_CAMP)
        {
            updateHousingSpace();
        }
    }

    private void onArmyCampFinishUpgrade(bool ok)
    {
        if (ok && !SingletonMono<SceneManager>.Instance.isLoadingScene())
        {
            updateHousingSpace();
        }
    }

    //------------------------------------------------------------------------
    // Production
    //------------------------------------------------------------------------
    private void listenProduction()
    {
        UnitProductionManager production = SingletonMono<UnitProductionManager>.Instance;
        if (production != null && !_listeningProduction)
        {
            _listeningProduction = true;
            production.OnProduceAUnit -= onProduceAUnit;
            production.OnProduceAUnit += onProduceAUnit;
        }
    }

    /// <summary>
    /// After a battle the production manager is reset and forgets its listeners; the village
    /// loader listens again.
    /// </summary>
    public void listenProductionAgain()
    {
        _listeningProduction = false;
        listenProduction();
    }

    private void onProduceAUnit(int buildingID, TID tid, int level, int unitID)
    {
        if (!tid.isUnit())
        {
            return; // mana and other resources
        }

        unitsInVillage.addUnitsInFirstGroupOfType(tid, level <= 0 ? 1 : level, 1);
    }

    //------------------------------------------------------------------------
    /// <summary>
    /// Takes units out of the army and gives their housing space back.
    /// </summary>
    public override void removeAnyUnits(TID tid, int level, int removeCount)
    {
        if (removeCount <= 0)
        {
            return;
        }

        int before = getHousingSpaceAllUnits();
        base.removeAnyUnits(tid, level, removeCount);
        int freed = before - getHousingSpaceAllUnits();

        if (freed > 0 && p.getResourceManager() != null && p.isMainPlayer())
        {
            p.getResourceManager().modifyCurrentValue(EResource.POBLATION, -freed);
        }
    }

    public override void clearUnitsThatAreInVillage()
    {
        base.clearUnitsThatAreInVillage();
        if (p.getResourceManager() != null && p.isMainPlayer())
        {
            p.getResourceManager().setCurrentValue(EResource.POBLATION, 0);
        }
    }

    public override void dispose()
    {
        base.dispose();

        if (_listeningProduction)
        {
            _listeningProduction = false;
            UnitProductionManager production = SingletonMono<UnitProductionManager>.Instance;
            if (production != null)
            {
                production.OnProduceAUnit -= onProduceAUnit;
            }
        }

        if (_listeningBuildings)
        {
            _listeningBuildings = false;
            p.getEntitties().OnBuildingAdded -= onBuildingAdded;
            p.getEntitties().OnBuildingRemoved -= onBuildingRemoved;
        }
    }
}
