/*
 * Builds a battle map from its JSON node in a fixed order: environment entities from "e",
 * buildings from "b", traps from "t", resumed environment removal timers, then defense units.
 * Listeners are told when the buildings start and finish loading and when the defense units are
 * in.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleMapLoader
{
    TrapsLoader trapsLoader;
    BuildingsLoader buildingsLoader;
    UnitsLoader unitsLoader;
    EnvLoader envLoader;

    public delegate void Loading();
    public event Loading OnBuildingsStartLoading;
    public event Loading OnBuildingsWereLoaded;
    public event Loading OnDefUnitsWereLoaded;

    public BattleMapLoader()
    {
        trapsLoader = new TrapsLoader();
        buildingsLoader = new BuildingsLoader();
        unitsLoader = new UnitsLoader();
        envLoader = new EnvLoader();
    }

    public void loadBattleMap(SimpleJSON.JSONNode battleMap, SimpleJSON.JSONNode gameState, IDictionary<int, UnitProfiles> supportUnitsDict, LinkedList<BuildingResource>[,] storageAndCollectors, Player p, bool readyForAttack)
    {
        envLoader.loadEnvEntities(battleMap["e"], p);
        // Each event is null-checked because any of them may have no subscribers.
        if (OnBuildingsStartLoading != null)
        {
            OnBuildingsStartLoading();
        }
        buildingsLoader.load(battleMap["b"], gameState, supportUnitsDict, storageAndCollectors, p, readyForAttack);
        if (OnBuildingsWereLoaded != null)
        {
            OnBuildingsWereLoaded();
        }
        var traps = battleMap["t"];
        trapsLoader.load(traps, p);
        // This looks up environment entities by id, so it must run after loadEnvEntities has
        // created them from the same "e" node.
        envLoader.checkIfAnyWasUpgarding(battleMap["e"], p);
        // Defense units are loaded from the global BattleMap.Instance, not from the JSON, after
        // buildings and traps are in place.
        unitsLoader.loadDefenseUnits(BattleMap.Instance);
        if (OnDefUnitsWereLoaded != null)
        {
            OnDefUnitsWereLoaded();
        }
    }
}
