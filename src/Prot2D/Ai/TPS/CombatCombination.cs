/*
 * Builds de-duplicated lists of combat situations, each made of attacker width, attack range and
 * target width: one list for unit against unit and one for unit against building. Each create
 * method replaces its list, skips models with zero attack range, pairs every attacker with every
 * target, and adds a CombatData only when no equal entry exists. Equality is checked field by
 * field through a linear search, so a pass costs attackers times targets times list length. The
 * unit-versus-building list stays null until its create method runs.
 */
using System.Collections.Generic;
using UnityEngine;


//Combat Combination Generator using MatchMl for Algebra Solver System
namespace Prot2D.Ai.TPS
{
    public class CombatCombination
    {
        /// <summary>
        /// Turns on a Debug.Log line for every newly added combination.
        /// </summary>
        private static bool SHOW_DEBUGGING_MESSAGES = false;

        public List<CombatData> unitVsUnitCombatData;
        public List<CombatData> unitVsBuildingCombatData;

        /// <summary>
        /// Only the unit list is created here; getUnitVsBuildingCombatData returns null until
        /// createUnitsVsBuildingCombinationsCombatData has run.
        /// </summary>
        public CombatCombination()
        {
        	unitVsUnitCombatData = new List<CombatData>();
        }

        public void createUnitsVsUnitsCombinationsCombatData(IList<UnitModel> unitModels)
        {
            // A fresh list on each call, so entries from an earlier model set never mix in.
            unitVsUnitCombatData = new List<CombatData>();

            int unitCounter = unitModels.Count;
            for (int i = 0; i < unitCounter; i++) //Owner - Attacker
            {
                UnitModel uOwner = unitModels[i];
                if (uOwner.AttackRange == 0)
                	continue;
                // j starts at 0, so each attacker is also paired with its own width. Example: A
                // (width 1, range 3), B (width 1, range 3) and C (width 2, range 0) yield only
                // (1,3,1) and (1,3,2). The repeated pairs from A and B are dropped, and C is
                // skipped for its zero range.
                for (int j = 0; j < unitCounter; j++)        //Target - Attackee
                {
                    UnitModel uTarget = unitModels[j];
                    // build Set of Units for Owner and Target to have combat sets
                    CombatData cbD = createCombatData(uOwner.Width, uOwner.AttackRange, uTarget.Width);

                    if (addCombatDataIfNotAdded(cbD, unitVsUnitCombatData)) // add only unique units size and attack informations - if same type of skeletons are present twice, it is a lost of time
                    {
                        if (SHOW_DEBUGGING_MESSAGES)
                        {
                            Debug.Log("Added UnitvsUnit: " + cbD.toString());
                        }
                    }
                }
            }
        }

        public void createUnitsVsBuildingCombinationsCombatData(IList<UnitModel> unitModels, IList<BuildingModel> buildingModels)
        {
            unitVsBuildingCombatData = new List<CombatData>();

            int unitCounter = unitModels.Count;
            int defenseBuildingCounter = buildingModels.Count; //Only the size matters hence searching is not necessary
            for (int i = 0; i < unitCounter; i++)
            {
                UnitModel uOwner = unitModels[i];
                if (uOwner.AttackRange == 0)
                	continue;

                for (int j = 0; j < defenseBuildingCounter; j++)
                {
                	BuildingModel bOwner = buildingModels[j];
                    // build Set of Units for Owner and Target to have combat sets
                    CombatData cbD = createCombatData(uOwner.Width, uOwner.AttackRange, bOwner.BuildingW);
                    if (addCombatDataIfNotAdded(cbD, unitVsBuildingCombatData)) // add only unique units size and attack informations - if same type of skeletons are present twice, it is a lost of time
                    {
                        if (SHOW_DEBUGGING_MESSAGES)
                        {
                            Debug.Log("Added UnitVsBuilding: " + cbD.toString());
                        }
                    }
                }
            }
        }

        public List<CombatData> getUnitVsBuildingCombatData()
        {
            return unitVsBuildingCombatData;
        }

        public List<CombatData> getUnitVsUnitCombatData()
        {
            return unitVsUnitCombatData;
        }

        private CombatData createCombatData(int width, int attackRange, int targetWidth)
        {
            CombatData cbD = new CombatData(width, attackRange, targetWidth);
            return cbD;
        }

        /// <summary>
        /// Every isntance of Unit will create combat combination unique for its width & attack range
        /// </summary>
        /// <param name="combatD"></param>
        /// <param name="combatDts"></param>
        /// <returns> true if size and attack info were added as an unique rule
        ///       false if such a rule already exists
        /// </returns>
        private bool addCombatDataIfNotAdded(CombatData combatD, IList<CombatData> combatDts)
        {
            // Returns true only when the entry was new; the callers use that only to decide
            // whether to log.
            if (!contains(combatDts, combatD))
            {
                combatDts.Add(combatD);
                return true;
            }
            return false;
        }

        private bool contains(IList<CombatData> combatCombinations, CombatData combatData)
        {
            for (int i = 0; i < combatCombinations.Count; i++)
            {
                var cb = combatCombinations[i];
                if (cb.equals(combatData))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A value type, so the lists hold copies. equals compares all three fields, so two
        /// combinations are the same when width, range and target width all match.
        /// </summary>
        public struct CombatData
        {
            public int ownerSize;  //Owner may represent unit size or building size
            public int ownerRange; //Owner attack range
            public int targetSize;   //Target - unit width 

            public CombatData(int ownerSize, int ownerRange, int targetSize)
            {
                this.ownerSize = ownerSize;
                this.ownerRange = ownerRange;
                this.targetSize = targetSize;
            }

            public bool equals(CombatData other)
            {
                return ownerSize == other.ownerSize &&
                       ownerRange == other.ownerRange &&
                       targetSize == other.targetSize;
            }

            /// <summary>
            /// Named toString rather than ToString, so it does not override object.ToString and
            /// must be called explicitly, as the log lines do.
            /// </summary>
            public string toString()
            {
                return "OwnerSize " + ownerSize + " OnwerRange " + ownerRange + " TargetSize " + targetSize;
            }

            internal class DesendingSortComp : IComparer<CombatData>
            {
                public int Compare(CombatData x, CombatData y)
                {
                    // Returns -1 when x has the larger range and 0 when ranges match, so sorting puts larger
                    // ranges first. For ranges 2 and 5, Compare(2, 5) is 1, which places 5 before
                    // 2.
                    return y.ownerRange.CompareTo(x.ownerRange);
                }
            }
        } //...Combat stuct
    }
}
