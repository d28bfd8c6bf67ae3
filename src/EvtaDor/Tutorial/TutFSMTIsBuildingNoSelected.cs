/*
 * Transition that fires when the building found for a type exists and is not selected.
 */
namespace EvtaDor.Tutorial
{
    public class TutFSMTIsBuildingNoSelected : TutorialFSMTransition {

        private TID _buidingTID;

        public TutFSMTIsBuildingNoSelected(UserHelperStateMachine machine, TID buidingTID) :
            base(machine)
        {
            _buidingTID = buidingTID;
        }

        public override bool checkChangeState()
        {
            Building building = SingletonMono<BattleMap>.Instance.getBuildingByTID(_buidingTID);

            if (building != null)
            {
                return !building.getController().isSelected();
            }

            // A missing building gives false, so it does not count as deselected.
            return false;
        }
    }
}
