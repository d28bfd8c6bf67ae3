/*
 * Transition that fires once the main player's population resource reaches a given value.
 */
namespace EvtaDor.Tutorial
{
    public class TutFSMTIsPopulationXUnits : TutorialFSMTransition {

        private int _numberUnits;

        public TutFSMTIsPopulationXUnits(UserHelperStateMachine machine, int numberUnits) :
            base(machine)
        {
            _numberUnits = numberUnits;
        }

        public override bool checkChangeState() {

            int population = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().getCurrentValue(EResource.POBLATION);

            // Uses >=, so with a target of 5 a population of 6 also passes.
            return population >= _numberUnits;
        }
    }
}
