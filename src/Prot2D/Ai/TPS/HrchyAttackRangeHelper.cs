/*
 * Projects each building's attack range onto the coarse hierarchical range grid and splits the
 * reachable cells into numbered packages. fillRange picks, for each building, the combat data
 * matching its width and calls process, which converts TPS points to hierarchical cells, writes
 * range or overlap codes into hrchyRangeGrid, records owners in rangeHrchCellToBuildings and walks
 * a line from each cell toward the building's center. createRangePackage then stores, per building
 * ID and range, which package each cell is in, with walls and blocked cells splitting packages.
 * The grid and owner map live on the battle map and are shared, so processing order decides which
 * building claims an empty cell first.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Prot2D.Ai.TPS
{
    public class HrchyAttackRangeHelper
    {
        /// <summary>
        /// Maps each hierarchical cell reachable from one building at one range to the ID of the
        /// package it belongs to.
        /// </summary>
        public class RangePackage
        {
            IDictionary<Point, byte> hrchPointToID;
            public Color colorDebug;

            public RangePackage(int nPoints)
            {
                hrchPointToID = new Dictionary<Point, byte>(nPoints);
                colorDebug = ColorExtensions.getRandomColor();
            }

            public void addPoint(Point newPoint, byte id)
            {
                // Dictionary.Add throws on a point already present, so each point can be added
                // only once.
                hrchPointToID.Add(newPoint, id);
            }

            public void removePoint(Point newPoint)
            {
                hrchPointToID.Remove(newPoint);
            }

            public byte getPackID(Point p)
            {
                // Throws KeyNotFoundException for an unknown point; tryGetPackID does not throw.
                return hrchPointToID[p];
            }

            public byte tryGetPackID(Point p)
            {
                byte id = 0;
                if (hrchPointToID.TryGetValue(p, out id)) {
                    return id;                
                }
                return 255;
            }

            public byte setPackID(Point p, byte id)
            {
                return hrchPointToID[p] = id;
            }

            public bool containsPoint(Point p)
            {
                return hrchPointToID.ContainsKey(p);
            }

            public bool tryGetValue(Point p, out byte id)
            {
                return hrchPointToID.TryGetValue(p, out id);
            }

            public ICollection<Point> getPoints()
            {
                // Keys and Values are live views, so later addPoint or removePoint calls show up
                // in them.
                return hrchPointToID.Keys;
            }

            public ICollection<byte> getPackages()
            {
                return hrchPointToID.Values;
            }
        }

        /// <summary>
        /// Matches the ID createRangePackage gives every cell when no block splits the range.
        /// </summary>
        public const byte ID_OF_ONLY_ONE_RANGE_PACKAGE = 0 ;
        private const int archerRangeFAKE = 1;
        /// <summary>
        /// Building ID to a map from attacker range to that building's package.
        /// </summary>
        IDictionary<int, Dictionary<int, RangePackage>> buildingToRangePacks;

        public HrchyAttackRangeHelper() 
        {
            buildingToRangePacks = new Dictionary<int, Dictionary<int, RangePackage>>();
        }

        private void process(Building building, bool isFillingRange, CombatCombination.CombatData unitVSBuildingCombatData)
        {
            IDictionary<Point, List<Building>> rangeHrchCellToBuildings = building.battleMap.map.rangeHrchCellToBuildings;
            Grid hrchNav = building.battleMap.map.hrchyNavGrid;
            Grid hrchRange = building.battleMap.map.hrchyRangeGrid;
            TacticalPositionSystem TPS = building.battleMap.getTPS();
            Point blockingPivotCell = building.getBlockingPivotCell();
            // TPS points are stored as offsets from this flat index, so adding the two gives each
            // candidate cell's index.
            int indxPivotCell = GridExtensions.cellToIndx(building.getBlockingPivotCell(), Constants.BATTLE_MAP_GRID_SPACE);
            Point newCell = new Point();
            IList<Point> hrchCells = new List<Point>();
            IList<Point> hrchCellOverlaps = new List<Point>();
            IList<Point> hrchBlocks = new List<Point>();
            Point centerBlockingHrchCell = building.getBlockingCenterCell().gridSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);

            int rangeCode = building.buildingModel.TID.getRangeCodeOf(unitVSBuildingCombatData.ownerRange);

            IList<PointMetadata> possiblePoints = TPS.retrieveNormalizedPoints(unitVSBuildingCombatData.ownerSize, unitVSBuildingCombatData.ownerRange, building.cellsCollW);
            for (int j = 0; j < possiblePoints.Count; j++)
            {
                GridExtensions.indxToCell(ref newCell, possiblePoints[j].normalizedIndx + indxPivotCell, Constants.BATTLE_MAP_GRID_SPACE);

                if(newCell.distSq(blockingPivotCell) >= 2500)
                {
                    continue;
                }               

                Point hrchCell = newCell.gridSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);

                // Many fine cells fall into one hierarchical cell, so each is kept once; it is
                // recorded before the bounds check, so cells outside the grid still end up in the
                // package.
                if (!hrchCells.Contains(hrchCell))
                {
                    hrchCells.Add(hrchCell);
                }

                if (!GridExtensions.validCell(hrchCell.x, hrchCell.y, hrchRange.nCols, hrchRange.nRows))
                {
                    continue;
                }

                int hrchRangeValue = hrchRange.getValue(hrchCell.x, hrchCell.y);

                if (isFillingRange)
                {
                    // An empty cell is claimed with this building's range code, and the line
                    // toward the center is filled too.
                    if (hrchRangeValue == 0)
                    {
                        addRangeTIDAndBuilding(hrchRange, rangeHrchCellToBuildings, rangeCode, hrchCell, building);
                        fillFromHrchCellToHrchCellCenter(hrchRange, rangeHrchCellToBuildings, hrchCellOverlaps, rangeCode, hrchCell, centerBlockingHrchCell, building);
                    }
                    else
                    {
                        bool isOverlapRange = hrchRangeValue.isOverlapRangeCode();
                        int buildingID = -1;

                        // A plain code with exactly one owner becomes an overlap only if that
                        // owner is another building; a cell this building already owns is left as
                        // it is.
                        if(isOverlapRange == false && rangeHrchCellToBuildings[hrchCell].Count == 1) {
                            buildingID = rangeHrchCellToBuildings[hrchCell][0].getID();
                        }

                        if (isOverlapRange || (buildingID != -1 && buildingID != building.getID()))
                        {
                            setOverlapRangeAndAddBuilding(hrchRange, rangeHrchCellToBuildings, hrchCellOverlaps, hrchCell, building, unitVSBuildingCombatData.ownerRange);
                        }
                    }

                    // The nav grid value at the same hierarchical cell is read as a TID to find
                    // walls and blocked cells, which later split packages.
                    TID tid = (TID) hrchNav.getValue(hrchCell.x, hrchCell.y);

                    // Mark block point
                    if (TID.TID_BUILDING_WALL.isTid(tid) || TID.TID_BUILDING_STONE_WALL.isTid(tid) || TID.TID_BLOCKED.isTid(tid))
                    {
                        if (!hrchBlocks.Contains(hrchCell))
                        {
                            hrchBlocks.Add(hrchCell);
                        }
                    }

                    // Repeating the walk for every cell leaves cells this building owns unchanged,
                    // and the Contains checks in setOverlapRangeAndAddBuilding keep the lists free
                    // of duplicates.
                    fillFromHrchCellToHrchCellCenter(hrchRange, rangeHrchCellToBuildings, hrchCellOverlaps, rangeCode, hrchCell, centerBlockingHrchCell, building);
                }
            }

            // A package is made only when some candidate cell exists and the overlap list differs
            // in size from the cell list.
            if (isFillingRange && hrchCells.Count != 0 && hrchCells.Count != hrchCellOverlaps.Count) {
                createRangePackage(hrchCellOverlaps, hrchCells, hrchBlocks, building, unitVSBuildingCombatData.ownerRange);
            }

        }

        private void addRangeTIDAndBuilding(Grid hrchyRangeGrid, IDictionary<Point, List<Building>> rangeHrchCellToBuildings, int rangeCode, Point hrchCell, Building building)
        {
            // Makes this building the cell's sole owner, dropping any owners listed before.
            hrchyRangeGrid.setValue(hrchCell.x, hrchCell.y, rangeCode);

            if (!rangeHrchCellToBuildings.ContainsKey(hrchCell))
            {
                List<Building> cellToBuilding = new List<Building>(1) { building };
                rangeHrchCellToBuildings.Add(hrchCell, cellToBuilding);
            }
            else
            {
                rangeHrchCellToBuildings[hrchCell].Clear();
                rangeHrchCellToBuildings[hrchCell].Add(building);
            }
        }

        private void setOverlapRangeAndAddBuilding(Grid grid, IDictionary<Point, List<Building>> rangeHrchCellToBuildings, IList<Point> hrchCellOverlaps, Point hrchCell, Building building, int range)
        {
            // The overlap code is derived from the attacker range itself, not from a range code.
            int overlapRangeCode = range.getOverlapRangeCode();
            grid.setValue(hrchCell.x, hrchCell.y, overlapRangeCode);

            if (!rangeHrchCellToBuildings[hrchCell].Contains(building))
            {
                rangeHrchCellToBuildings[hrchCell].Add(building);
            }

            if (!hrchCellOverlaps.Contains(hrchCell))
            {
                hrchCellOverlaps.Add(hrchCell);
            }
        }

        private void fillFromHrchCellToHrchCellCenter(Grid hrchyRangeGrid, IDictionary<Point, List<Building>> rangeHrchCellToBuildings, IList<Point> hrchCellOverlaps, int rangeCode, Point hrchCell, Point centerHrchCell, Building building)
        {
            int dx = hrchCell.x - centerHrchCell.x;
            int dy = hrchCell.y - centerHrchCell.y;

            // Steps one cell per axis toward the center until both offsets are zero, moving
            // diagonally until one axis lines up, then straight. From (4,1) toward (1,3) it visits
            // (3,2), (2,3), (1,3); the start cell is not revisited and the center is handled last.
            while (Mathf.Abs(dx) > 0 || Mathf.Abs(dy) > 0)
            {
                if (dx < 0) {
                    hrchCell.x++;
                }
                else if (dx > 0) {
                    hrchCell.x--;
                }

                if (dy < 0) {
                    hrchCell.y++;
                }
                else if (dy > 0) {
                    hrchCell.y--;
                }

                int hrchRange = hrchyRangeGrid.getValue(hrchCell.x, hrchCell.y);
                int range = rangeCode.getRangeOfRangeCode();

                if (hrchRange == 0) {
                    addRangeTIDAndBuilding(hrchyRangeGrid, rangeHrchCellToBuildings, rangeCode, hrchCell, building);
                }
                else if (hrchRange.isRangeCode())
                {
                    bool isOverlapRange = hrchRange.isOverlapRangeCode();
                    int buildingID = -1;

                    if (isOverlapRange == false && rangeHrchCellToBuildings[hrchCell].Count == 1) {
                        buildingID = rangeHrchCellToBuildings[hrchCell][0].getID();
                    }

                    if (isOverlapRange || (buildingID != -1 && buildingID != building.getID()))
                    {
                        setOverlapRangeAndAddBuilding(hrchyRangeGrid, rangeHrchCellToBuildings, hrchCellOverlaps, hrchCell, building, range);
                    }
                }

                dx = hrchCell.x - centerHrchCell.x;
                dy = hrchCell.y - centerHrchCell.y;
            }
        }

        private void createRangePackage(IList<Point> hrchCellOverlaps, IList<Point> possibleHrchCells, IList<Point> blocks, Building building, int range)
        {
            RangePackage rangePackage = null;            
            Dictionary<int, RangePackage> rangeToPackage = null;            

            // The first call for a building and range wins; later calls with the same pair return
            // without changing anything.
            if (buildingToRangePacks.TryGetValue(building.getID(), out rangeToPackage))
            {
                if (rangeToPackage.TryGetValue(range, out rangePackage))
                {
                    return;
                }

                // Capacity counts only unblocked cells, since block cells get no entry.
                rangePackage = new RangePackage(possibleHrchCells.Count - blocks.Count);
                rangeToPackage.Add(range, rangePackage);
            }
            else
            {
                rangePackage = new RangePackage(possibleHrchCells.Count - blocks.Count);
                rangeToPackage = new Dictionary<int, RangePackage> { { range, rangePackage } };
                buildingToRangePacks.Add(building.getID(), rangeToPackage);
            }

            if (blocks.Count == 0)
            {
                // With no blocks the whole range is one package with ID 0.
                for (int i = 0; i < possibleHrchCells.Count; i++)
                {
                    rangePackage.addPoint(possibleHrchCells[i], 0);
                }
            }
            else
            {
                // Numbering starts at the first non-block cell after the run of blocks containing
                // blocks[0]; if none follows before the end of the list, it starts at index 0.
                Point mark = blocks[0];
                int j = 0;
                int n = possibleHrchCells.Count;

                bool isFirstCell = false;
                for (; j < n; j++)
                {
                    if (isFirstCell == false)
                    {
                        isFirstCell = (mark.x == possibleHrchCells[j].x && mark.y == possibleHrchCells[j].y);
                    }
                    else if (!blocks.Contains(possibleHrchCells[j]))
                    {
                        break;
                    }
                }

                if (j == n)
                {
                    j = 0;
                }


                int sequentialBlockCount = 0;
                int id = 1;

                // Walks all n cells once, wrapping at the end, and gives each non-block cell the
                // current ID. Example with cells A to F, blocks B and E, start at C, and D not a
                // neighbour of F: C and D get 1, E raises the ID, and F and A get 2.
                while (n-- > 0)
                {
                    bool isHrchCellBlock = blocks.Contains(possibleHrchCells[j]);

                    if (isHrchCellBlock)
                    {
                        sequentialBlockCount++;
                        if (sequentialBlockCount == blocks.Count)
                        {
                            id = 1;                         
                        }
                        else
                        {
                            int indxHrchCellForward = j + 1;
                            if (indxHrchCellForward == possibleHrchCells.Count)
                            {
                                indxHrchCellForward = 0;
                            }

                            int indxHrchCellBackward = j - 1;
                            if (indxHrchCellBackward == -1)
                            {
                                indxHrchCellBackward = possibleHrchCells.Count - 1;
                            }

                            // A block between two touching cells does not split the package; a
                            // block right after another block, or a gap between the cells on
                            // either side, raises the ID, so IDs can skip values.
                            bool shouldMark = blocks.Contains(possibleHrchCells[indxHrchCellBackward]) || !possibleHrchCells[indxHrchCellBackward].isNeighbourOf(possibleHrchCells[indxHrchCellForward]);

                            if (shouldMark)
                            {
                                id++;
                            }
                        }                                                
                    }
                    else
                    {
                        rangePackage.addPoint(possibleHrchCells[j], (byte) id);
                    }

                    j++;
                    if (j == possibleHrchCells.Count)
                    {
                        j = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Fills the hierarchical range grid and the range packages of each building for every
        /// unit-versus-building combination made for the building's width (the points of the
        /// other widths were not generated for it).
        /// </summary>
        public void fillRange(List<Building> buildings, TacticalPositionSystem TPS)
        {
            // Without a combat combination or its data, no range is filled.
            CombatCombination combatCombination = TPS.getCombatCombination();
            IList<CombatCombination.CombatData> combatData = combatCombination != null ? combatCombination.getUnitVsBuildingCombatData() : null;
            if (combatData == null)
            {
                return;
            }

            for (int i = 0; i < buildings.Count; i++)
            {
                for (int k = 0; k < combatData.Count; k++)
                {
                    if (combatData[k].targetSize == buildings[i].cellsCollW)
                    {
                        process(buildings[i], true, combatData[k]);
                    }
                }
            }
        }

        public IDictionary<int, Dictionary<int, RangePackage>> getBuildingToRangePack()
        {
            // The stored dictionary itself is returned, so callers see and can change the
            // packages.
            return buildingToRangePacks;
        }

        public void clear()
        {
            // Only the packages are dropped; the range grid and the cell-to-building map on the
            // battle map keep their values.
            buildingToRangePacks.Clear();
        }

        public void onGUI()
        {
        }
    };
}
