/*
 * Base types for tutorial state machines. TutorialFSM calls hideGUI from its constructor, so each
 * step's HUD setup runs before its own constructor builds states. TutorialFSMHierarchyState runs a
 * nested sequence inside one state: each update it updates the current inner state, checks that
 * state's transitions in order and moves along the first one that fires. It calls finish when the
 * current state has no transitions, or when a fired transition has no next state of this type.
 * TutorialFSMState and TutorialFSMTransition are thin bases over the user-helper types that pass
 * the machine through.
 */
using EvtaDor.BanditCampaign;
using System.Collections.Generic;

namespace EvtaDor.Tutorial
{
    public abstract class TutorialFSM : UserHelperStateMachine
    {
        /// <summary>
        /// A virtual call in a constructor runs the derived override before the derived constructor
        /// body, so hideGUI must not rely on fields that body sets.
        /// </summary>
        protected TutorialFSM() {
            hideGUI();
        }

        protected abstract void hideGUI();
    }

    public abstract class TutorialFSMHierarchyState : TutorialFSMState
    {
        /// <summary>
        /// Index of the transition that fired in update; nextState reads it to pick the next state.
        /// </summary>
        protected int _index;
        /// <summary>
        /// Null until setFirstState is called; update does nothing while it is null.
        /// </summary>
        protected TutorialFSMState _currentState;
        protected List<TutorialFSMState> _states;

        public TutorialFSMHierarchyState(UserHelperStateMachine machine) :
            base(machine)
        {

        }

        public override void update(float time)
        {
            base.update(time);

            if (_currentState == null)
            {
                return;
            }

            // The inner state is updated before its transitions are checked, so a transition sees
            // that tick's changes.
            _currentState.update(time);

            if (_currentState.getTransitions().Count > 0)
            {
                // Transitions are checked in the order they were added, and the first that returns
                // true wins.
                for (_index = 0; _index < _currentState.getTransitions().Count; _index++)
                {
                    if (_currentState.getTransitions()[_index].checkChangeState())
                    {
                        nextState();
                        return;
                    }
                }
            }
            else
            {
                // A current state with no transitions calls finish on every update while it stays
                // current.
                finish();
            }
        }

        public virtual void nextState()
        {
            // The current state is finished before the next one is chosen and initialised.
            _currentState.finish();

            if (_currentState.getTransitions().Count > 0)
            {
                // Relies on _index set by update; an outside caller must make sure it still points
                // at a valid transition of the current state.
                _currentState = _currentState.getTransitions()[_index].getNextState() as TutorialFSMState;

                if (_currentState != null)
                {
                    _currentState.init();
                }
                else
                {
                    // A next state that is null or not a TutorialFSMState ends this hierarchy
                    // state.
                    finish();
                }
            }
        }

        /// <summary>
        /// Initialises the first state immediately, so this must be called after that state can
        /// safely run init.
        /// </summary>
        public virtual void setFirstState(TutorialFSMState firstState)
        {
            _currentState = firstState;
            _currentState.init();
        }
    }

    /// <summary>
    /// Thin base that passes the machine to UserHelperState.
    /// </summary>
    public abstract class TutorialFSMState : UserHelperState
    {
        public TutorialFSMState(UserHelperStateMachine machine) :
            base(machine)
        {

        }
    }

    /// <summary>
    /// Thin base that passes the machine to UserHelperTransition.
    /// </summary>
    public abstract class TutorialFSMTransition : UserHelperTransition
    {
        public TutorialFSMTransition(UserHelperStateMachine machine) :
            base(machine)
        {

        }
    }
}
