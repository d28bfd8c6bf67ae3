/*
 * Transition that fires whenever GUIManager reports any pop-up open.
 */
namespace EvtaDor.Tutorial
{
    public class TutFSMTIsSomeGuiOpened : TutorialFSMTransition {

        public TutFSMTIsSomeGuiOpened(UserHelperStateMachine machine) :
            base(machine)
        {

        }

        public override bool checkChangeState() {

            return SingletonMono<GUIManager>.Instance.isSomePopUpOpen();
        }
    }
}
