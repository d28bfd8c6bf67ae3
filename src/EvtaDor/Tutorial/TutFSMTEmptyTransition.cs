/*
 * Transition that is always true, so a state holding it leaves on its first check.
 */
namespace EvtaDor.Tutorial
{
    public class TutFSMTEmptyTransition : TutorialFSMTransition {

        public TutFSMTEmptyTransition(UserHelperStateMachine machine) :
            base (machine)
        {

        }

        public override bool checkChangeState() {

            return true;
        }
    }
}
