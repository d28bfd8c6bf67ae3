/*
 * Counts unit deaths reported by a static BattleMapGameEntity event and fires once a given number
 * have died.
 */
namespace EvtaDor.Tutorial
{
    public class TutFSMTIsGoblinAttackFinished : TutorialFSMTransition {

        private int _numberUnits;
        private bool _attackFinished;

        public TutFSMTIsGoblinAttackFinished(UserHelperStateMachine machine, int numberUnits) :
            base(machine)
        {
            // Subscribed in the constructor, so deaths before this state is reached already count.
            BattleMapGameEntity.UnitDiedEvent += onUnitDied;

            _numberUnits = numberUnits;
        }

        private void onUnitDied(Unit unit) {

            // Every death is counted, whichever side the unit belongs to; at zero the handler
            // unsubscribes.
            _numberUnits--;

            if (_numberUnits <= 0)
            {
                BattleMapGameEntity.UnitDiedEvent -= onUnitDied;
                _attackFinished = true;
            }
        }

        public override bool checkChangeState() {

            return _attackFinished;
        }
    }
}
