/*
 * Counts attacker unit spawns reported by a static BattleMapGameEntity event and fires once a
 * given number have spawned.
 */
namespace EvtaDor.Tutorial
{
    public class TutFSMTIsAllUnitSpawned : TutorialFSMTransition {

        private int _numberUnits;
        private bool _allUnitSpawned;

        public TutFSMTIsAllUnitSpawned(UserHelperStateMachine machine, int numberUnits) :
            base(machine)
        {
            // Subscribed in the constructor, so spawns before this transition's state is reached
            // already count.
            BattleMapGameEntity.UnitPostSpawnEvent += this.onUnitSpawn;

            _numberUnits = numberUnits;
        }

        private void onUnitSpawn(Unit unit) {

            if (!unit.player.isAttacker())
            {
                return;
            }

            // Units whose path planner has predictPath set are not counted.
            if (unit.getPathPlanner().predictPath)
            {
                return;
            }

            _numberUnits--;

            // Example: with numberUnits 3 the third counted spawn sets the flag and unsubscribes;
            // with numberUnits 0 it still waits for one counted spawn.
            if (_numberUnits <= 0)
            {
                BattleMapGameEntity.UnitPostSpawnEvent -= this.onUnitSpawn;
                _allUnitSpawned = true;
            }
        }

        public override bool checkChangeState() {

            return _allUnitSpawned;
        }
    }
}
