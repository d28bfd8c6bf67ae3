/*
 * Replaces the defender's first building of a given type with a newly created copy. The copy keeps
 * the old building's model, owner, id and cell, and forAttack is passed to BattleMap.create. When
 * no building of that type exists, it only logs an error.
 */
using UnityEngine;

namespace EvtaDor.Tutorial {
    public class RecreateBuildingForBattle {
        public RecreateBuildingForBattle(TID tid, bool forAttack) {
            recreateBuildingForAttack(tid, forAttack);
        }

        public void recreateBuildingForAttack(TID tid, bool forAttack) {
            System.Collections.Generic.List<Building> buildings = Singleton<DataPersistent>.Instance.getDefender().getEntitties().getBuildings();

            Building tutBuilding = null;
            for(int i = 0; i < buildings.Count; i++) {
                if(buildings[i].buildingModel.TID == tid) {
                    tutBuilding = buildings[i];
                    break;
                }
            }

            if(tutBuilding != null) {
                // Captured before removal so the replacement reuses the same identity and
                // position.
                Point pivotCell = tutBuilding.cell;
                BuildingModel buildingModel = tutBuilding.buildingModel;
                Player player = tutBuilding.player;
                int buildingId = tutBuilding.getID();
                BattleMap world = tutBuilding.battleMap;

                world.remove(tutBuilding);
                Building bd = world.create(buildingModel, player, buildingId, pivotCell, forAttack);
                world.buildingClassesCounter.Add(bd, 1);
                world.add(bd);
            }
            else {
                Debug.LogError("Building of type: "+tid+ " not found!");
            }
        }
    }
}
