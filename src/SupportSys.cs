using System.Collections.Generic;
using Prot2D.Game;
using UnityEngine;

public class SupportSys : UnitsSys {
  public delegate void SupportUnitsWhereLoaded();
  public event SupportUnitsWhereLoaded OnSupportUnitsWhereLoaded;

  public delegate void UnitChange(int cur, int max);
  public event UnitChange OnUnitChange;

  private Player p;

  public SupportSys() : base(TID.TID_BIG_MAP_MOVABLE_UNIT_SUPPORT) {
  }

  public SupportSys(Player p) : this() {
    this.p = p;
  }

  public void load(IDictionary<int, UnitProfiles> supportUnitsDict) {
    foreach (int tArmyID in supportUnitsDict.Keys) {
      UnitProfiles uph = supportUnitsDict[tArmyID];
      instantiateUnitAt(uph, new Point(-1, -1), tArmyID);
    }

    if (OnSupportUnitsWhereLoaded != null) {
      OnSupportUnitsWhereLoaded();
    }
  }

  private void sendUnitsToDest(Point cellPos, string nodeDestinationID, UnitProfiles army, UnitProfiles supportArmy) {
    PlayerInfo playerInfo = p.getPlayerInfo();
    string playerID = playerInfo.getPlayerID();
    Point origin = playerInfo.getMapCell();
    string playerName = playerInfo.getPlayerName();

    BigMapMoveInfo moveInfo = new BigMapMoveInfo();
    moveInfo.moveID = AdminID.getNextValidID();
    moveInfo.name = playerName;
    moveInfo.playerID = playerID;
    moveInfo.nodeOriginID = playerID;
    moveInfo.nodeDestinationID = nodeDestinationID;
    moveInfo.origin = origin;
    moveInfo.dest = cellPos;
    moveInfo.army = null;
    moveInfo.supportArmy = supportArmy;
    moveInfo.moveTID = moveTid;
    moveInfo.level = 1;

    string json = moveInfo.asJSON().ToString();
    Client.emitCmd(CMD.DebugCreateMove, json);
  }

  /// <summary>
  /// Send the user units to a destination
  /// And remove that units from the sys
  /// </summary>
  /// <param name="cellPos"></param>
  /// <param name="nodeDestinationID"></param>
  public void sendUnitsToAndRemoveThemFromSystem(Point cellPos, string nodeDestinationID, UnitProfiles unitsToSend, UnitsSys fromSys) {
    sendUnitsToDest(cellPos, nodeDestinationID, null, unitsToSend);

    fromSys.removeAnyUnits(unitsToSend.clone());
    onSupportChange();
  }

  public int getMaxHousingSpace() {
    return HouseBuilding.getTotalHousingSpace(SingletonMono<BattleMap>.Instance.getAllBuildingsByType<HouseBuilding>(TID.TID_BUILDING_SUPPORT_ARMY));
  }

  public void instantiateUnit(UnitProfiles uphOther) {
    if (!SingletonMono<SceneManager>.Instance.isVillage()) {
      return;
    }

    List<HouseBuilding> houseBuildings = SingletonMono<BattleMap>.Instance.getAllBuildingsByType<HouseBuilding>(TID.TID_BUILDING_SUPPORT_ARMY);
    Point spawnPoint = new Point(-1, -1);
    bool canBeLoaded = houseBuildings.Count > 0;

    if (!canBeLoaded) {
      return;
    }

    tryToHouseUnitsAt(uphOther, spawnPoint, houseBuildings);
    onSupportChange();
  }

  private int tryToHouseUnitsAt(UnitProfiles uphOther, Point spawnPoint, List<HouseBuilding> houseBuildings) {
    //The units needs to be sorted by housingSpace, like this we need to iterate the list only once.
    //The list is modified, this means that the values if the container will change, removing the units
    //that were allocated.
    uphOther.sortByHousingSpace();

    IList<UnitProfiles.UnitPrototypeData> unitPrototypes = uphOther.getUnitPrototypes();
    IList<HouseBuilding> housesWereInstancedSomeUnit = new List<HouseBuilding>(houseBuildings.Count);
    int retCode = -2;
    bool useSpawnPoint = spawnPoint.x != -1 && spawnPoint.y != -1;

    //Housing place available.
    int freeHousingPlace = HouseBuilding.getTotalHousingSpace(houseBuildings);

    //Start iterating the units and tryint to house them.
    int unitPrototypeIndex = unitPrototypes.Count;
    while (unitPrototypeIndex-- > 0 && freeHousingPlace > 0) {
      TID tid = unitPrototypes[unitPrototypeIndex].tid;
      int level = unitPrototypes[unitPrototypeIndex].level;
      int count = (int)unitPrototypes[unitPrototypeIndex].count;
      UnitModel unitModel = BaseModel<UnitModel>.getByTID(tid, level);

      //iterate the unit counter of that type of prototype, so we can instance more than one unit.
      while (count-- > 0 && freeHousingPlace > 0) {

        //Check housingSpace that this unit takes, if is bigger thatn de freeHousingPlace
        //It doenst make sense to continue iterating because the list is a ordered list descending.
        if (unitModel.HousingSpace > freeHousingPlace) {
          break;
        }

        freeHousingPlace -= unitModel.HousingSpace;
        HouseBuilding houseBuilding = HouseBuilding.getHouseBuilding(unitModel.HousingSpace, houseBuildings);

        if (houseBuilding != null) {
          if (useSpawnPoint) {
            houseBuilding.createUnitAt(AdminID.getNextValidUnitBattleID(), unitModel, spawnPoint);
          } else {
            houseBuilding.createUnitIn(AdminID.getNextValidUnitBattleID(), unitModel);
          }

          //Remove the unitPrototype of the container
          unitPrototypes[unitPrototypeIndex].count--;

          if (unitPrototypes[unitPrototypeIndex].count == 0) {
            uphOther.removeAt(unitPrototypeIndex);
          }

          //Unit were houses in this village. So persist it
          unitsInVillage.addUnitsInFirstGroupOfType(tid, level, 1);

          //Add the house that has been instanced some unit, so we can invoke a update listener later on.
          if (!housesWereInstancedSomeUnit.Contains(houseBuilding)) {
            housesWereInstancedSomeUnit.Add(houseBuilding);
          }
          retCode = 0;
        } else {
          // No HouseBuilding, so no more unit creation, break the while
          break;
        }
      }
    }

    //invoke the update units listener
    for (int i = 0; i < housesWereInstancedSomeUnit.Count; i++) {
      housesWereInstancedSomeUnit[i].notifyUnitsHouseBuildingMoved();
    }

    onSupportChange();
    return retCode;
  }

  public void instantiateUnitAt(UnitProfiles uphOther, Point spawnPoint, int houseBuildingId) {
    HouseBuilding addToThisBuilding = (HouseBuilding)Singleton<EntityManager>.Instance.getEntityFromID(houseBuildingId);
    IList<UnitProfiles.UnitPrototypeData> unitPrototype = uphOther.getUnitPrototypes();
    bool useSpawnPoint = spawnPoint.x != -1 && spawnPoint.y != -1;

    int uContainerIt = unitPrototype.Count;
    int unitCount = uphOther.getUnitCount();
    while (uContainerIt-- > 0) {
      TID tid = unitPrototype[uContainerIt].tid;
      int level = unitPrototype[uContainerIt].level;
      int count = (int)unitPrototype[uContainerIt].count;
      int iterator = count;
      UnitModel unitModel = BaseModel<UnitModel>.getByTID(tid, level);

      while (iterator-- > 0) {
        if (useSpawnPoint) {
          addToThisBuilding.createUnitAt(AdminID.getNextValidUnitBattleID(), unitModel, spawnPoint, unitCount);
        } else {
          addToThisBuilding.createUnitIn(AdminID.getNextValidUnitBattleID(), unitModel, unitCount);
        }
      }

      //Unit were houses in this village. So persist it
      unitsInVillage.addUnitsInFirstGroupOfType(tid, level, count);
    }
    onSupportChange();
  }

  public override void clearUnitsThatAreInVillage() {
    base.clearUnitsThatAreInVillage();

    IList<Building> buildings = SingletonMono<BattleMap>.Instance.getAllBuildingsByType(TID.TID_BUILDING_SUPPORT_ARMY);

    for (int i = 0; i < buildings.Count; i++) {
      HouseBuilding houseBuilding = (HouseBuilding)buildings[i];
      houseBuilding.clear();
    }

    onSupportChange();
  }

  /// <summary>
  /// Remove units of one type from the village and from the support buildings.
  /// </summary>
  /// <param name="tid"></param>
  /// <param name="removeCount"></param>
  public override void removeAnyUnits(TID tid, int level, int removeCount) {
    if (removeCount <= 0) {
      return;
    }

    base.removeAnyUnits(tid, level, removeCount);

    IList<HouseBuilding> buildings = SingletonMono<BattleMap>.Instance.getAllBuildingsByType<HouseBuilding>(TID.TID_BUILDING_SUPPORT_ARMY);

    for (int i = 0; i < buildings.Count; i++) {

      while (removeCount > 0) {
        HouseBuilding houseBuilding = buildings[i];
        if (houseBuilding.removeUnit(tid, level) == true) {
          removeCount--;
        } else {
          break;
        }
      }
    }
    onSupportChange();
  }

  public void onSupportChange() {
    if (OnUnitChange != null) {
      int curUnits = getHousingSpaceAllUnits();
      int maxHousingSpace = HouseBuilding.getTotalHousingSpace(SingletonMono<BattleMap>.Instance.getAllBuildingsByType<HouseBuilding>(TID.TID_BUILDING_SUPPORT_ARMY));
      OnUnitChange(curUnits, maxHousingSpace);
    }
  }

  public override void dispose() {
    base.dispose();
    OnUnitChange = null;
  }
}
