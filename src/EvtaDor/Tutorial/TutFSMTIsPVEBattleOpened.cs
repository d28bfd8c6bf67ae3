/*
 * Transition that fires when an active object named CampaignScene is found.
 */
using UnityEngine;

namespace EvtaDor.Tutorial
{
    public class TutFSMTIsPVEBattleOpened : TutorialFSMTransition {

        public TutFSMTIsPVEBattleOpened(UserHelperStateMachine machine) :
            base(machine)
        {

        }

        public override bool checkChangeState() {

            return (GameObject.Find("CampaignScene") != null);
        }
    }
}
