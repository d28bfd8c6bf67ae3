/*
 * Transition that fires after the player clicks the tutorial background, counting only clicks
 * after its first check.
 */
namespace EvtaDor.Tutorial
{
    public class TutFSMTClickInBackground : TutorialFSMTransition {

        private bool _backgroundClicked = false;
        private bool _firstLoop = true;

        public TutFSMTClickInBackground(UserHelperStateMachine machine) :
            base(machine)
        {

        }

        private void onClickInBackground()
        {
            // The flag is never reset, so once set the transition keeps returning true.
            _backgroundClicked = true;

            if (SingletonMono<TutorialManager>.Instance != null)
            {
                // Asks the manager to clear its background listener once the click has been
                // recorded.
                SingletonMono<TutorialManager>.Instance.clearListenerForBackground();
            }
        }

        public override bool checkChangeState() {

            // Registered on the first check rather than in the constructor, so a graph built up
            // front does not listen until this transition is actually checked.
            if (_firstLoop)
            {
                SingletonMono<TutorialManager>.Instance.addListenerForBackground(this.onClickInBackground);
                _firstLoop = false;
            }

            return _backgroundClicked;
        }
    }
}
