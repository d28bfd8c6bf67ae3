/*
 * Transition that fires once at least a given number of buildings of one type, default 1, are
 * neither pre-creating nor creating.
 */
using System.Collections.Generic;

namespace EvtaDor.Tutorial
{
    public class TutFSMTIsBuildingBuilt : TutorialFSMTransition {

        private TID _buidingTID;
        private int _number;

        public TutFSMTIsBuildingBuilt(UserHelperStateMachine machine, TID buidingTID, int number = 1) :
            base(machine)
        {
            _buidingTID = buidingTID;
            _number = number;
        }

        public override bool checkChangeState()
        {
            int numberBuidings = 0;

            List<Building> allBuilding = SingletonMono<BattleMap>.Instance.getAllBuildingsByType(_buidingTID);

            if (allBuilding != null && allBuilding.Count > 0)
            {
                // theOne is not changed inside the loop, so every building is scanned; it only
                // carries the final comparison.
                bool theOne = true;

                for (int i = allBuilding.Count - 1; theOne && i >= 0; i--)
                {
                    if (allBuilding[i].getController().isPreCreating() == false && allBuilding[i].getController().isCreating() == false)
                    {
                        numberBuidings++;
                    }
                }

                // Example: 3 buildings with one still creating and _number 2 gives a count of 2,
                // so the result is true.
                theOne = numberBuidings >= _number;

                return theOne;
            }

            // A null or empty list gives false even when _number is 0.
            return false;
        }
    }
}
