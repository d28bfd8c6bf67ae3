/*
 * Transition that fires when BuildingManager has no current building, logging a message on each
 * check where that holds.
 */
using UnityEngine;

namespace EvtaDor.Tutorial
{
    public class TutFSMTIsBuildingBeingCreatedCanceled : TutorialFSMTransition {

        public TutFSMTIsBuildingBeingCreatedCanceled(UserHelperStateMachine machine) :
            base(machine)
        {

        }

        public override bool checkChangeState()
        {
            if (Singleton<BuildingManager>.Instance.getCurrentBuilding() == null)
            {
                Debug.Log("TutFSMTIsBuildingBeingCreatedCanceled ");
            }

            // getCurrentBuilding is read a second time here, separately from the logging check.
            return Singleton<BuildingManager>.Instance.getCurrentBuilding() == null;
        }
    }
}
