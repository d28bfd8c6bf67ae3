/*
 * Boosts the same player's boostable defense buildings whose footprints fall within this tower's
 * attack-range ellipse, and draws a tagged lightning effect to each one. Boosted buildings are
 * kept in boosterBuildings, and the effect tags in effectTags. In the village, boosts are
 * re-evaluated when a boostable building changes state or when any building moves. During loading,
 * boosting waits for the map loader's buildings-loaded event. Deactivation, losing all hit points,
 * and each refresh undo the boosts and their effects.
 */
using System.Collections.Generic;
using UnityEngine;

public class BoosterTower : DefenseBuilding {
    /// <summary>
    /// Holds one tag per lightning effect on screen. It is created together with boosterBuildings
    /// on the first boost pass.
    /// </summary>
    List<int> effectTags;

    public override bool init(BattleMap world, BuildingModel buildingInfo, Player p, Point cell, int id, bool readyForBattle) {
        bool loaded = base.init(world, buildingInfo, p, cell, id, readyForBattle);
        if (SceneManager.Instance.isVillage()) {
            TouchController.Instance.getTouchOnBattleMapEntity().OnBattleMapEntityChangedCell += handleOnBattleMapEntityChangedCell;
            BattleMapGameEntity.BuildingStateChangeEvent += onBuildingStateChangeHandler;
        }
        return loaded;
    }

    private void onBuildingStateChangeHandler(Building building)
    {
        if (building.buildingModel.CanBeBoosted)
        {
            refreshBoost();
        }
    }

    public override void initDefense() {
        // While loading, the tower starts inactive and defers boosting until every building
        // exists, because a boost pass scans the player's full building list.
        if (SceneManager.Instance.isLoadingScene()) {
            base.initDefense();
            stateMachine.setCurrentState(InactiveState.Instance);
            Singleton<DataPersistent>.Instance.getGameStateLoader().getMapLoader().OnBuildingsWereLoaded += handleOnBuildingsWereLoaded;
        }
        else if (SceneManager.Instance.isVillage()) {
            base.initDefense();
            boostAllBuildingsInRange();
        }
    }

    protected override void desactivateDefense() {
        base.desactivateDefense();
        if (SceneManager.Instance.isLoadingScene()) {
            Singleton<DataPersistent>.Instance.getGameStateLoader().getMapLoader().OnBuildingsWereLoaded -= handleOnBuildingsWereLoaded;
        }
        else if (SceneManager.Instance.isVillage()) {
            unBoostAll();
        }
    }

    public override void unBoostAll() {
        base.unBoostAll();
        removeAllEffects();
    }

    public override void destroy() {
        base.destroy();
        if (SceneManager.Instance.isVillage()) {
            TouchController.Instance.getTouchOnBattleMapEntity().OnBattleMapEntityChangedCell -= handleOnBattleMapEntityChangedCell;
            BattleMapGameEntity.BuildingStateChangeEvent -= onBuildingStateChangeHandler;
        }
    }

    /// <summary>
    /// Does nothing while this tower is being created or upgraded. If the moved entity is this
    /// tower, all boosts are rebuilt. If it is another defense building, any boost between the two
    /// is removed on both sides and then retried at the building's new cell.
    /// </summary>
    void handleOnBattleMapEntityChangedCell(BattleMapGameEntity entity) {
        if (battleMapEntityController.isCreating() || battleMapEntityController.isUpgrading()) {
            return;
        }
        if (entity.getID() == id) {
            refreshBoost();
        }
        else if (entity.getCommonModel().getTID().isBuildingDefense()) {
            DefenseBuilding df = (DefenseBuilding)entity;
            if (unBoost(df)) {
                df.unBoost(this);
            }
            tryBoost(df);
        }
    }

    void refreshBoost() {
        unBoostAll();
        boostAllBuildingsInRange();
    }

    void handleOnBuildingsWereLoaded() {
        // Unsubscribes first, so this handler runs one boost pass per subscription.
        Singleton<DataPersistent>.Instance.getGameStateLoader().getMapLoader().OnBuildingsWereLoaded -= handleOnBuildingsWereLoaded;
        boostAllBuildingsInRange();
    }

    void boostAllBuildingsInRange() {
        IList<Building> ownPlayerBuildings = player.getEntitties().getBuildings();
        if (boosterBuildings == null) {
            boosterBuildings = new LinkedList<DefenseBuilding>();
            effectTags = new List<int>(4);
        }
        for (int i = 0; i < ownPlayerBuildings.Count; ++i) {
            tryBoost(ownPlayerBuildings[i]);
        }
    }

    /// <summary>
    /// Rejects buildings that cannot be boosted, that are upgrading or being created, that are this
    /// tower, or that are not defenses. The range test compares both buildings' pivot cells and
    /// footprint sizes against AttackRange, using less-or-equal.
    /// </summary>
    bool tryBoost(Building b) {
        if (!b.buildingModel.CanBeBoosted || b.getController().isUpgrading() || b.getController().isCreating() 
            || b.getID() == id || !b.buildingModel.TID.isBuildingDefense()) {
            return false;
        }
        bool insideRange = TileUtils.insideRangeEllipse(getBlockingPivotCell(), buildingModel.BuildingW, buildingModel.BuildingH, 
                                                        b.getBlockingPivotCell(), b.buildingModel.BuildingW, b.buildingModel.BuildingH, 
                                                        buildingModel.AttackRange, Comparation.lessOrEqual);
        if (insideRange) {
            DefenseBuilding df = (DefenseBuilding)b;
            df.boost(this);
            boosterBuildings.AddLast(df);
            createAndAddEffect(df);
        }
        return insideRange;
    }

    void createAndAddEffect(DefenseBuilding df) {
        Vector2 origin = getBlockingCenter();
        origin.y += 0.2f; //Correction
        var dest = df.getBlockingCenter();
        int tag = idToTag(df.getID());
        // The tag identifies the effect for later removal. destroy_on_finish 0 keeps the effect on
        // screen until it is removed by tag.
        Locator.getEffectSys().playEffect("Booster Tower Lighting", new EffectArgs() {
            { EffKey.tag, tag },
            { EffKey.origin_x, origin.x },
            { EffKey.origin_y, origin.y },
            { EffKey.dest_x, dest.x },
            { EffKey.dest_y, dest.y },
            { EffKey.color_a, 0.6f },
            { EffKey.destroy_on_finish, 0 }
        });
        effectTags.Add(tag);
    }

    /// <summary>
    /// Packs this tower's id and the target's id into one tag. For example, tower id 3 and building
    /// id 7 give (3 &lt;&lt; 5) + 7 = 103.
    /// </summary>
    int idToTag(int defBuildingId) {
        return (id << 5) + defBuildingId; //We assume that the defbuilding ids are always 16 or lower.
    }

    /// <summary>
    /// Scans backwards and removes only the first matching tag. Returns false if no tag matches.
    /// </summary>
    bool removeEffect(DefenseBuilding df) {
        for (int i = effectTags.Count; i-- > 0;) {
            if (effectTags[i] == idToTag(df.getID())) {
                Locator.getEffectSys().removeEffectByTag(effectTags[i]);
                effectTags.RemoveAt(i);
                return true;
            }
        }
        return false;
    }

    void removeAllEffects() {
        // effectTags stays null until the first boost pass, so there may be nothing to remove.
        if (effectTags != null) {
            for (int i = effectTags.Count; i-- > 0;) {
                Locator.getEffectSys().removeEffectByTag(effectTags[i]);
            }
            effectTags.Clear();
        }
    }

    protected override void takeHitPoints(int val, int senderId) {
        // Only the hit that takes hit points from positive to zero or below removes the boosts.
        // Later hits on a tower with no hit points are ignored entirely.
        if (hitPoints > 0) {
            base.takeHitPoints(val, senderId);
            if (hitPoints <= 0) {
                unBoostAll();
            }
        }
    }

    public override bool unBoost(DefenseBuilding defBuilding) {
        // The effect is removed only when the building was actually in the boosted list.
        bool ok = boosterBuildings.Remove(defBuilding);
        if (ok)
            removeEffect(defBuilding);
        return ok;
    }
}
