/*
 * Transition that fires as soon as TutorialManager's current step differs from the one it saw when
 * it was built.
 */
namespace EvtaDor.Tutorial
{
    public class TutFSMTChangeTutorialStep : TutorialFSMTransition {

        private TutorialManager.TutorialSteps _currentState;

        public TutFSMTChangeTutorialStep(UserHelperStateMachine machine) :
            base(machine)
        {
            // The snapshot is taken at construction, not at the first check, so a step change in
            // between already counts.
            _currentState = SingletonMono<TutorialManager>.Instance.getCurrentState();
        }

        public override bool checkChangeState() {

            return _currentState != SingletonMono<TutorialManager>.Instance.getCurrentState();
        }
    }
}
