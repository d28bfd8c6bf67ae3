/*
 * Transition that fires when a given dialog's object exists and is inactive.
 */
namespace EvtaDor.Tutorial
{
    public class TutFSMTIsDialogClosed : TutorialFSMTransition {

        private GUIManager.EDialogs _dialog;

        public TutFSMTIsDialogClosed(UserHelperStateMachine machine, GUIManager.EDialogs dialog) :
            base (machine)
        {
            _dialog = dialog;
        }

        public override bool checkChangeState() {

            GUIDialogContent dialog = SingletonMono<GUIManager>.Instance.getGUIDialogContent(_dialog);

            // activeSelf reads only the object's own flag, not its parents'; a dialog that does
            // not exist never counts as closed.
            if (dialog != null && dialog.gameObject.activeSelf == false)
            {
                return true;
            }

            return false;
        }
    }
}
