/*
 * Transition that fires while the building found for a type exists and is upgrading.
 */
namespace EvtaDor.Tutorial
{
    public class TutFSMTIsBuildingUpgrading : TutorialFSMTransition {

        private TID _buidingTID;

        public TutFSMTIsBuildingUpgrading(UserHelperStateMachine machine, TID buidingTID) :
            base(machine)
        {
            _buidingTID = buidingTID;
        }

        public override bool checkChangeState()
        {
            Building building = SingletonMono<BattleMap>.Instance.getBuildingByTID(_buidingTID);

            if (building != null)
            {
                return building.getController().isUpgrading();
            }
            
            // A missing building gives false.
            return false;
        }
    }
}
