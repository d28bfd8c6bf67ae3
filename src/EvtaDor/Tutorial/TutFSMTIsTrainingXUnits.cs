/*
 * Transition that fires once current population plus the units in training at one building reaches
 * a target.
 */
using EvtaDor.Production;

namespace EvtaDor.Tutorial
{
    public class TutFSMTIsTrainingXUnits : TutorialFSMTransition {

        private TID _buildingTID;
        private int _numberUnits;

        public TutFSMTIsTrainingXUnits(UserHelperStateMachine machine, TID buildingTID, int numberUnits) :
            base(machine)
        {
            _buildingTID = buildingTID;
            _numberUnits = numberUnits;
        }

        public override bool checkChangeState() {

            // With no production running anywhere, the check is false before the building is
            // looked up.
            if (SingletonMono<UnitProductionManager>.Instance.isAnyProductionOn())
            {
                Building building = SingletonMono<BattleMap>.Instance.getBuildingByTID(_buildingTID);

                if (building != null)
                {
                    // Looks up the production by the building's id and reads the count of the unit
                    // prototype in progress.
                    UnitProduction unitProduction = SingletonMono<UnitProductionManager>.Instance.getProduction(building.getID()) as UnitProduction;

                    int curUnitCount = (int)unitProduction.getUnitProtoypeInProgress().count;

                    int curPopulation = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().getCurrentValue(EResource.POBLATION);

                    // Example: population 3 with 2 units in training and a target of 5 gives 5 >=
                    // 5, so true.
                    return ((curPopulation + curUnitCount) >= _numberUnits);
                }
            }

            return false;
        }
    }
}
