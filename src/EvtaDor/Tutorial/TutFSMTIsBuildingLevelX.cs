/*
 * Transition that fires when the building found for a type has reached at least a given level.
 */
namespace EvtaDor.Tutorial
{
    public class TutFSMTIsBuildingLevelX : TutorialFSMTransition {

        private TID _buidingTID;
        private int _level;

        public TutFSMTIsBuildingLevelX(UserHelperStateMachine machine, TID buidingTID, int level) :
            base(machine)
        {
            _buidingTID = buidingTID;
            _level = level;
        }

        public override bool checkChangeState()
        {
            Building building = SingletonMono<BattleMap>.Instance.getBuildingByTID(_buidingTID);

            if (building != null)
            {
                // Uses >=, so with _level 2 a building at level 3 also passes.
                return building.buildingModel.getLevel() >= _level;
            }

            // No building found gives false.
            return false;
        }
    }
}
