/*
 * Transition that fires when a given dialog's object exists and is active.
 */
namespace EvtaDor.Tutorial
{
    public class TutFSMTIsDialogOpened : TutorialFSMTransition {

        private GUIManager.EDialogs _dialog;

        public TutFSMTIsDialogOpened(UserHelperStateMachine machine, GUIManager.EDialogs dialog) :
            base (machine)
        {
            _dialog = dialog;
        }

        public override bool checkChangeState() {

            GUIDialogContent dialog = SingletonMono<GUIManager>.Instance.getGUIDialogContent(_dialog);

            // activeSelf ignores the parents, so this can be true while a parent object is
            // inactive.
            if (dialog != null && dialog.gameObject.activeSelf)
            {
                return true;
            }

            return false;
        }
    }
}
