/*
 * Transition that fires while at least one building of a given type is creating and past its
 * pre-creating phase.
 */
using System.Collections.Generic;

namespace EvtaDor.Tutorial
{
    public class TutFSMTIsBuildingBeingBuilt : TutorialFSMTransition {

        private TID _buidingTID;

        public TutFSMTIsBuildingBeingBuilt(UserHelperStateMachine machine, TID buidingTID) :
            base(machine)
        {
            _buidingTID = buidingTID;
        }

        public override bool checkChangeState() {

            List<Building> allBuilding = SingletonMono<BattleMap>.Instance.getAllBuildingsByType(_buidingTID);

            if (allBuilding != null && allBuilding.Count > 0)
            {
                bool theOne = false;

                // Scans from the last building down and stops at the first match.
                for (int i = allBuilding.Count - 1; !theOne && i >= 0; i--)
                {
                    theOne |= allBuilding[i].getController().isPreCreating() == false && allBuilding[i].getController().isCreating();
                }

                return theOne;
            }

            // A null or empty list gives false.
            return false;
        }
    }
}
