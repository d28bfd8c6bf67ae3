/*
 * Transition that fires after the player clicks the tutorial text-box button, counting only clicks
 * after its first check.
 */
namespace EvtaDor.Tutorial
{
    public class TutFSMTClickInTextBoxButton : TutorialFSMTransition {

        private bool _buttonClicked = false;
        private bool _firstLoop = true;

        public TutFSMTClickInTextBoxButton(UserHelperStateMachine machine) :
            base(machine)
        {

        }

        private void onClickInTextBoxButton()
        {
            // The flag is never reset, so once set the transition keeps returning true.
            _buttonClicked = true;

            if (SingletonMono<TutorialManager>.Instance != null)
            {
                // Asks the manager to clear its text-box listeners after the click is recorded.
                SingletonMono<TutorialManager>.Instance.clearListenersForTextBox();
            }
        }

        public override bool checkChangeState() {

            // Registered on the first check, not in the constructor, so earlier clicks are not
            // seen by this callback.
            if (_firstLoop)
            {
                SingletonMono<TutorialManager>.Instance.addListenerForTextBox(this.onClickInTextBoxButton);
                _firstLoop = false;
            }

            return _buttonClicked;
        }
    }
}
