/*
 * Transition that fires when GUIManager reports no pop-up open.
 */
namespace EvtaDor.Tutorial
{
    public class TutFSMTIsNoneGuiOpened : TutorialFSMTransition {

        public TutFSMTIsNoneGuiOpened(UserHelperStateMachine machine) :
            base(machine)
        {

        }

        public override bool checkChangeState() {

            return SingletonMono<GUIManager>.Instance.isSomePopUpOpen() == false;
        }
    }
}
