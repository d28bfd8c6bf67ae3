/*
 * Transition that fires once the tutorial's set-name dialog object is inactive.
 */
namespace EvtaDor.Tutorial
{
    public class TutFSMTIsNameSetted : TutorialFSMTransition {

        public TutFSMTIsNameSetted(UserHelperStateMachine machine) :
            base(machine)
        {

        }

        public override bool checkChangeState()
        {
            return !SingletonMono<TutorialManager>.Instance.getSetNameDialog().gameObject.activeSelf;
        }
    }
}
