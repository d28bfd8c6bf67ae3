/*
 * Transition that fires when no active object named CampaignScene is found.
 */
using UnityEngine;

namespace EvtaDor.Tutorial
{
    public class TutFSMTIsPVEBattleClosed : TutorialFSMTransition {

        public TutFSMTIsPVEBattleClosed(UserHelperStateMachine machine) :
            base(machine)
        {

        }

        public override bool checkChangeState() {

            // GameObject.Find searches by name among active objects and runs on every check.
            return (GameObject.Find("CampaignScene") == null);
        }
    }
}
