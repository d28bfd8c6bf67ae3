/*
 * Transition that fires while BuildingManager's current building is in its pre-creating phase.
 */
namespace EvtaDor.Tutorial
{
    public class TutFSMTIsBuildingBeingCreated : TutorialFSMTransition {

        public TutFSMTIsBuildingBeingCreated(UserHelperStateMachine machine) :
            base(machine)
        {
        }

        public override bool checkChangeState() {

            BattleMapGameEntity currentBuilding = Singleton<BuildingManager>.Instance.getCurrentBuilding();

            if (currentBuilding != null)
            {
                return currentBuilding.getController().isPreCreating();
            }

            // With no current building the check is false.
            return false;
        }
    }
}
