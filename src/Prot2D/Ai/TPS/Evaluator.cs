/*
 * Picks one attack spot for a unit from a precomputed ring of candidate points around its target.
 * evaluatePMTD builds condition and weight flags from the query's generic dictionaries, decides
 * whether the search must also match a range-package id, and calls findBestSpot. findBestSpot maps
 * the requester's side of the target to a starting index on the ring and shifts it by a per-unit
 * offset. It then hands off to one of two outward searches, both of which test candidates with
 * validSpotForPuppet. The package-matching search reads rangePackCached, rangePackIDCached and
 * unitRequester, which only getRangePackID fills, so it must run after that call.
 */
using System;
using System.Collections.Generic;
using Cocos2D;
using UnityEngine;

namespace Prot2D.Ai.TPS
{
	public class Evaluator
	{
		TacticalPositionSystem TPSystem;

		/// <summary>
		/// Range package for the current target building and the requester's attack range;
		/// getRangePackID writes it and findClossestValidSpotEqualPackageId reads it.
		/// </summary>
		HrchyAttackRangeHelper.RangePackage rangePackCached;

		/// <summary>
		/// Package id of the requester's path end node, or -1 when any lookup in getRangePackID
		/// fails; it is reset on every call to getRangePackID.
		/// </summary>
		int rangePackIDCached;

		PointDb pointDb;

		/// <summary>
		/// Requester stored by getRangePackID for later use by the package-matching search;
		/// evaluatePMTD declares a local of the same name, so only getRangePackID writes this
		/// field.
		/// </summary>
		Unit unitRequester;

		public Evaluator (TacticalPositionSystem TPSystem, PointDb pointDb)
		{
			this.TPSystem = TPSystem;
			this.pointDb = pointDb;
		}

		/// <summary>
		/// Returns the chosen spot or null. The package-matching search is picked only when the
		/// unit's term policies take ranges into account, the target is a building, and the end
		/// node's package id is neither -1 nor 0; otherwise the plain closest search runs.
		/// </summary>
		public PointMetadata evaluatePMTD (List<PointMetadata> pointMTDGroup, Query query)
		{
			var floatDic = query.genericFloatDic;
			var boolDic = query.genericBoolDic;
			var shortDic = query.genericShortDic;
			ConditionFilter conditionFilter = createConditionFilter (floatDic, boolDic, shortDic);
			WeightFilter weightFilter = createWeightFilter (floatDic, boolDic);

			// The requester must be a Unit, because the result of the as cast is dereferenced on
			// the next line.
			Unit unitRequester = query.entityRequester as Unit;
			bool takeRangePacks = unitRequester.getPathPlanner ().getUnitTermPolices ().takeAccountRanges ();
			SpotEvaluatorOpions seOptions = SpotEvaluatorOpions.FindClossest;
			if (takeRangePacks && (query.entityTarget.getCommonModel ().getTID ()).isBuilding ()) {
				int currectPackId = getRangePackID (query);
				if (currectPackId != -1 && currectPackId != 0) {
					seOptions = SpotEvaluatorOpions.FindClossestEqualPackageId;
				}
			}
			PointMetadata pointMTD = findBestSpot (pointMTDGroup, query, conditionFilter, weightFilter, shortDic, query.genericFloatDic, seOptions);
			return pointMTD;
		}

		/// <summary>
		/// Walks target building id, then the requester's attack range, then the path planner's end
		/// node through the nested range-package maps, caching the package on the way. It returns
		/// -1 if the building has no packages, if none exists for this attack range, or if the end
		/// node is not in the package.
		/// </summary>
		int getRangePackID (Query query)
		{
			rangePackIDCached = -1;
			var rangePacks = TPSystem.getHrchAttackRangeHelper ().getBuildingToRangePack ();
			Dictionary<int, HrchyAttackRangeHelper.RangePackage> rangePack = null;
			if (rangePacks.TryGetValue (query.entityTarget.getID (), out rangePack)) {
				unitRequester = query.entityRequester as Unit;
				int attRange = unitRequester.unitModel.AttackRange;
				if (rangePack.TryGetValue (attRange, out rangePackCached)) {
					Point endNode = unitRequester.getPathPlanner ().getEndNode ();
					byte packID = 0;
					if (rangePackCached.tryGetValue (endNode, out packID)) {
						rangePackIDCached = packID;
					}
				}
			}
			return rangePackIDCached;
		}

		/// <summary>
		/// A true "empty_for_puppet" entry adds that flag, and a "sides_from_attentionTarget" short
		/// is cast straight into flag bits and OR-ed in; missing entries leave
		/// ConditionFilter.none.
		/// </summary>
		ConditionFilter createConditionFilter (IDictionary<string, float> genericDic, IDictionary<string, bool> genericBoolDic, IDictionary<string, short> genericShortDic)
		{
			ConditionFilter condition = ConditionFilter.none;
			bool emptyForPuppet = false;
			genericBoolDic.TryGetValue ("empty_for_puppet", out emptyForPuppet);
			if (emptyForPuppet) {
				condition |= ConditionFilter.empty_for_puppet;
			}

			short side = 0;
			if (genericShortDic.TryGetValue ("sides_from_attentionTarget", out side)) {
				condition |= (ConditionFilter)side;
			}

			return condition;
		}

		/// <summary>
		/// Only the sign of "distance_from_puppet" matters: -2 gives min_distance_from_puppet, 3
		/// gives max_distance_from_puppet, and 0 or a missing key gives none.
		/// </summary>
		WeightFilter createWeightFilter (IDictionary<string, float> genericDic, IDictionary<string, bool> genericBoolDic)
		{
			WeightFilter weight = WeightFilter.none;
			float sideFromPuppet = 0;
			genericDic.TryGetValue ("distance_from_puppet", out sideFromPuppet);
			if (sideFromPuppet < 0) {
				weight = WeightFilter.min_distance_from_puppet;
			} else if (sideFromPuppet > 0) {
				weight = WeightFilter.max_distance_from_puppet;
			}
			return weight;
		}

		/// <summary>
		/// Candidate indices are relative to targetCellIndx, which is a building's blocking pivot
		/// cell or, for any other target, its own cell; the starting index comes from where the
		/// requester stands relative to the target.
		/// </summary>
		public PointMetadata findBestSpot (List<PointMetadata> pointMTDs, Query query, ConditionFilter conditionFilter, WeightFilter weightFilter, IDictionary<string, short> genericShortDic, IDictionary<string, float> genericFloatDic, SpotEvaluatorOpions SEOptions)
		{
			BattleMapGameEntity entityRequester = query.entityRequester;
			BattleMapGameEntity entityTarget = query.entityTarget;

			Point pointTarget = new Point ();
			if (entityTarget.getCommonModel ().getTID ().isBuilding ()) {
				pointTarget = ((Building)entityTarget).getBlockingPivotCell ();
			} else {
				pointTarget = entityTarget.cell;
			}

			bool predictingPath = false;
			bool isFlying = false;
			bool canJumpWalls = false;
			int attackRange = 1;
			Unit unit = null;
			// Requesters that are not units keep the defaults: no path prediction, not flying, no
			// wall jumping and attack range 1.
			if (entityRequester.getCommonModel ().getTID ().isUnit ()) {
				unit = entityRequester as Unit;
				predictingPath = unit.getPathPlanner ().predictPath;
				canJumpWalls = unit.unitModel.JumpWalls;
				attackRange = unit.unitModel.AttackRange;
				isFlying = unit.unitModel.IsFlying;
			}

			int entityWidth = entityRequester.cellsCollW;
			int entityHeight = entityRequester.cellsCollH;
			int targetWidth = entityTarget.cellsCollW;
			int targetHeight = entityTarget.cellsCollH;
			int countPointMTD = pointMTDs.Count;
			// Assumes the ring holds 2*width + 2*height + 4*corner points and solves for the
			// corner count. A 3x2 target with 14 points gives (14 - 14)/4 + 1 = 1; with 22 points
			// it gives (22 - 14)/4 + 1 = 3.
			int neighboursAtCorner = (countPointMTD - (targetWidth * 2 + targetHeight * 2 + 4)) / (4) + 1;
			int targetCellIndx = GridExtensions.cellToIndx (pointTarget, Constants.BATTLE_MAP_GRID_SPACE);
			bool emptyForPuppet = isEmptyForPuppet (conditionFilter);
			// Indexer lookup, so the query must contain "sides_from_attentionTarget" or this
			// throws KeyNotFoundException.
			Side conditionSide = (Side)genericShortDic ["sides_from_attentionTarget"];
			Side side = SideUtils.isAtSideOfOther (entityRequester.cell, entityWidth, entityHeight, pointTarget, targetWidth, targetHeight);
			int offSets = 0;
			// Captains start exactly at the side-derived index; other units are spread along the
			// ring by a sequence offset from UnitVariation.
			if (unit.getPathPlanner ().captain) {
				offSets = 0;
			} else {
				offSets = UnitVariation.getTPSseq (entityRequester.TPSSeq);    
			}

			int staringIndx = getStartingIndx (pointMTDs, side, neighboursAtCorner, entityRequester.cell, entityWidth, entityHeight, 
				                  targetCellIndx, pointTarget, targetWidth, targetHeight, offSets);
			var pointMTD = pointMTDs [staringIndx];
			Point cell = new Point ();
			GridExtensions.indxToCell (ref cell, pointMTD.normalizedIndx + targetCellIndx, Constants.BATTLE_MAP_GRID_SPACE);
			var pointHrchyCell = GridExtensions.gridSpaceToGridSpace (cell, Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
			bool obstructedSearchSelectedSide = false;
			// The starting spot counts as obstructed when its hierarchy cell lies inside the 40 by
			// 45 hierarchy grid and holds either of two marked values.
			if (GridExtensions.validCell (pointHrchyCell.x, pointHrchyCell.y, 40, 45)) {
				obstructedSearchSelectedSide = (SingletonMono<BattleMap>.Instance.map.hrchyNavGrid.isValue (pointHrchyCell.x, pointHrchyCell.y, 10010) ||
				SingletonMono<BattleMap>.Instance.map.hrchyNavGrid.isValue (pointHrchyCell.x, pointHrchyCell.y, 10063));
				// For non-flying units with attack range above 1, the offset steps one toward zero
				// and the index is recomputed until the spot is clear or the offset reaches 0, so
				// the loop runs at most |offSets| times; melee units, flying units and captains
				// keep the first index.
				while (obstructedSearchSelectedSide && attackRange > 1 && offSets != 0 && !isFlying) {
					staringIndx = getStartingIndx (pointMTDs, side, neighboursAtCorner, entityRequester.cell, entityWidth, entityHeight, 
						targetCellIndx, pointTarget, targetWidth, targetHeight, offSets > 0 ? (--offSets) : (++offSets));
					pointMTD = pointMTDs [staringIndx % pointMTDs.Count];
					GridExtensions.indxToCell (ref cell, pointMTD.normalizedIndx + targetCellIndx, Constants.BATTLE_MAP_GRID_SPACE);
					pointHrchyCell = GridExtensions.gridSpaceToGridSpace (cell, Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
					obstructedSearchSelectedSide = GridExtensions.validCell (pointHrchyCell.x, pointHrchyCell.y, 40, 45) &&
					(SingletonMono<BattleMap>.Instance.map.hrchyNavGrid.isValue (pointHrchyCell.x, pointHrchyCell.y, 10010) ||
					SingletonMono<BattleMap>.Instance.map.hrchyNavGrid.isValue (pointHrchyCell.x, pointHrchyCell.y, 10063));
				}
			}

			// Both searches may return null when no candidate passes.
			if (SEOptions == SpotEvaluatorOpions.FindClossest) {
				return findClossestValidSpot (pointMTDs, staringIndx, conditionSide, entityWidth, entityHeight, emptyForPuppet, entityTarget.getID (), targetCellIndx, predictingPath, isFlying, canJumpWalls);
			} else {
				return findClossestValidSpotEqualPackageId (pointMTDs, staringIndx, conditionSide, entityWidth, entityHeight, emptyForPuppet, entityTarget.getID (), targetCellIndx, predictingPath, isFlying, canJumpWalls);
			}


		}

		/// <summary>
		/// Tests the start spot, then alternates one step forward and one step back around the
		/// ring, wrapping at both ends, for Count/2 rounds, and returns the first valid spot or
		/// null. With 8 points and start 2 the order is 2, 3, 1, 4, 0, 5, 7, 6, 6.
		/// </summary>
		PointMetadata findClossestValidSpot (List<PointMetadata> pointMTDs, int startIndx, Side conditionSide, int eWidth, int eHeight, bool emptyForPuppet, int targetId, int targetCellIndx, bool predictingPath, bool isFlying, bool canJumpWalls)
		{
			var pointMTDsCount = pointMTDs.Count;
			Point cell = new Point ();
			var entityPointStates = pointDb.getPointProperties (targetId);
			var selectedPointMTD = pointMTDs [startIndx];
			if (validSpotForPuppet (ref cell, selectedPointMTD, entityPointStates, targetCellIndx, conditionSide, emptyForPuppet, eWidth, eHeight, predictingPath, isFlying, canJumpWalls)) {
				return selectedPointMTD;
			} else {
				int indx = 1;
				int valuesToLook = pointMTDs.Count / 2;
				while (valuesToLook-- > 0) {
					selectedPointMTD = pointMTDs [(startIndx + indx) % pointMTDsCount];
					if (validSpotForPuppet (ref cell, selectedPointMTD, entityPointStates, targetCellIndx, conditionSide, emptyForPuppet, eWidth, eHeight, predictingPath, isFlying, canJumpWalls)) {
						return selectedPointMTD;
					}
					// Backward wrap adds Count to a negative index, so start 0 with step 1 reads
					// the last element.
					selectedPointMTD = pointMTDs [startIndx - indx < 0 ? (startIndx - indx + pointMTDsCount) : (startIndx - indx)];
					if (validSpotForPuppet (ref cell, selectedPointMTD, entityPointStates, targetCellIndx, conditionSide, emptyForPuppet, eWidth, eHeight, predictingPath, isFlying, canJumpWalls)) {
						return selectedPointMTD;
					}
					indx++;
				}
			}
			return null;
		}

		/// <summary>
		/// Uses the same alternating walk as findClossestValidSpot, with stricter rules for a spot.
		/// Besides passing validSpotForPuppet, a spot needs the path planner's destination
		/// hierarchy cell to be unset or equal to the spot's hierarchy cell, and that cell must be
		/// in rangePackCached. A spot whose package id equals rangePackIDCached is returned at
		/// once. The first one with a different id becomes the fallback returned when the walk
		/// ends.
		/// </summary>
		PointMetadata findClossestValidSpotEqualPackageId (List<PointMetadata> pointMTDs, int startIndx, Side conditionSide, int eWidth, int eHeight, bool emptyForPuppet, int targetId, int targetCellIndx, bool isPredictingPath, bool isFlying, bool canJumpWalls)
		{
			var pointMTDsCount = pointMTDs.Count;
			Point cell = new Point ();
			var entityPointStates = pointDb.getPointProperties (targetId);
			var selectedPointMTD = pointMTDs [startIndx];
			PointMetadata backupPiontMTD = null;
			// Each of the three flags turns true when its direction (start spot, forward or
			// backward) yields a usable spot with a different package id; a flagged side is
			// skipped from then on.
			bool foundSamePackIdRight = false;
			bool foundSamePackIdLeft = false;
			bool foundSamePackIdInMiddle = false;
			// No limit applies until a fallback exists; once one is set, the walk continues for at
			// most 10 more rounds.
			int rangeOffsetLimit = Int32.MaxValue;
			if (validSpotForPuppet (ref cell, selectedPointMTD, entityPointStates, targetCellIndx, conditionSide, emptyForPuppet, eWidth, eHeight, isPredictingPath, isFlying, canJumpWalls)) {
				Point cellHrchy = cell.gridSpaceToGridSpace (Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
				bool validStartPoint = !unitRequester.getPathPlanner ().IsDestHrchCellSet () || (unitRequester.getPathPlanner ().IsDestHrchCellSet () && unitRequester.getPathPlanner ().getEndNode () == cellHrchy);
				if (validStartPoint) {
					byte packID = 255;
					if (rangePackCached.tryGetValue (cellHrchy, out packID)) {
						if (packID == rangePackIDCached) {
							return selectedPointMTD;
						} else {
							backupPiontMTD = selectedPointMTD;
							rangeOffsetLimit = 10;
							foundSamePackIdInMiddle = true;
						}
					}
				}

			}
			int indx = 1;
			int valuesToLook = pointMTDs.Count / 2;
			while (valuesToLook-- > 0 && (rangeOffsetLimit--) > 0) {
				selectedPointMTD = pointMTDs [(startIndx + indx) % pointMTDsCount];
				if (!foundSamePackIdRight && validSpotForPuppet (ref cell, selectedPointMTD, entityPointStates, targetCellIndx, conditionSide, emptyForPuppet, eWidth, eHeight, isPredictingPath, isFlying, canJumpWalls)) {
					Point hrchCellRight = cell.gridSpaceToGridSpace (Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
					bool validRight = !unitRequester.getPathPlanner ().IsDestHrchCellSet () || (unitRequester.getPathPlanner ().IsDestHrchCellSet () && unitRequester.getPathPlanner ().getEndNode () == hrchCellRight);
					if (validRight) {
						byte packID = 255;
						if (rangePackCached.tryGetValue (hrchCellRight, out packID)) {
							if (packID == rangePackIDCached) {
								return selectedPointMTD;
							} else {
								// The walk stops early once the start spot and both directions
								// have each produced a spot with a different package id.
								if (foundSamePackIdLeft && foundSamePackIdInMiddle) {
									break;
								} else {
									foundSamePackIdRight = true;
									if (backupPiontMTD == null) {
										backupPiontMTD = selectedPointMTD;
										rangeOffsetLimit = 10;
									}
								}
							}
						}
					}
				}
				selectedPointMTD = pointMTDs [startIndx - indx < 0 ? (startIndx - indx + pointMTDsCount) : (startIndx - indx)];
				if (!foundSamePackIdLeft && validSpotForPuppet (ref cell, selectedPointMTD, entityPointStates, targetCellIndx, conditionSide, emptyForPuppet, eWidth, eHeight, isPredictingPath, isFlying, canJumpWalls)) {
					Point hrchCellLeft = cell.gridSpaceToGridSpace (Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
					byte packID = 255;
					bool validLeft = !unitRequester.getPathPlanner ().IsDestHrchCellSet () || (unitRequester.getPathPlanner ().IsDestHrchCellSet () && unitRequester.getPathPlanner ().getEndNode () == hrchCellLeft);
					if (validLeft && rangePackCached.tryGetValue (hrchCellLeft, out packID)) {
						if (packID == rangePackIDCached) {
							return selectedPointMTD;
						} else {
							if (foundSamePackIdRight && foundSamePackIdInMiddle) {
								break;
							} else {
								foundSamePackIdLeft = true;
								if (backupPiontMTD == null) {
									backupPiontMTD = selectedPointMTD;
									rangeOffsetLimit = 10;
								}
							}
						}
					}
				}
				indx++;
			}
			// Null when no usable spot inside the cached package was seen.
			return backupPiontMTD;
		}


		/// <summary>
		/// The offsets assume this ring layout: bottom-left corner block, bottom edge, bottom-right
		/// corner, right edge, top-right corner, top edge, top-left corner, left edge. Each corner
		/// block has neighboursAtCorner points and each edge has width or height points.
		/// startIndxDirty is the per-unit offset added on top, and the result is wrapped once by
		/// moduleIndex.
		/// </summary>
		int getStartingIndx (List<PointMetadata> pointMTDs, Side side, int neighboursAtCorner, Point entityCell, int eWidth, int eHeight, int targetCellIndx, 
		                             Point targetCell, int targetWidth, int targetHeight, int startIndxDirty)
		{
			int startIndx = 0;
			switch (side) {
			case Side.bottom_side:
				// Straight edges add the distance along that edge between the target cell and the
				// entity cell. On the bottom with 1 point per corner, a target x that is 4 greater
				// than the entity x gives 1 + 4 = 5 at offset 0.
				startIndx = neighboursAtCorner + Mathf.Abs (targetCell.x - entityCell.x) + startIndxDirty;
				break;
			case Side.left_side:
				// Left and top edges count back from the end of their segment and subtract the
				// entity's height or width, so the entity's near edge is measured.
				startIndx = (neighboursAtCorner + targetWidth) + (neighboursAtCorner + targetHeight) + (neighboursAtCorner + targetWidth) + (neighboursAtCorner + targetHeight) - 
					 Mathf.Abs (targetCell.y - entityCell.y - eHeight) + startIndxDirty;
				break;
			case Side.right_side:
				startIndx = neighboursAtCorner + targetWidth + (neighboursAtCorner) + (Mathf.Abs (targetCell.y - entityCell.y)) + startIndxDirty;
				break;
			case Side.top_side:
				startIndx = (neighboursAtCorner + targetWidth) + (neighboursAtCorner + targetHeight) + (neighboursAtCorner + targetWidth) -
					Mathf.Abs (targetCell.x - entityCell.x - eWidth) + startIndxDirty;
				break;
			case Side.bottom_left_side:
				// Corners start in the middle of their block. With more than one point per corner,
				// the index is nudged by how far the entity lies past the corner cell that the
				// middle point maps to.
				startIndx = (neighboursAtCorner / 2) + startIndxDirty;
				if (neighboursAtCorner > 1) {
					startIndx = moduleIndex (startIndx, pointMTDs.Count);
					Point bottomLeftCell = new Point ();
					GridExtensions.indxToCell (ref bottomLeftCell, pointMTDs [startIndx].normalizedIndx + targetCellIndx, Constants.BATTLE_MAP_GRID_SPACE);
					// There is no nudge when the entity lies fully beyond that cell diagonally;
					// otherwise the index moves toward the adjacent edge the entity overlaps, by
					// the x or y gap.
					if (!(entityCell.x <= bottomLeftCell.x && entityCell.y <= bottomLeftCell.y)) {
						if (entityCell.x >= bottomLeftCell.x &&	entityCell.y < bottomLeftCell.y) {
							startIndx += (entityCell.x - bottomLeftCell.x + 1);							
						} else {
							startIndx -= (entityCell.y - bottomLeftCell.y + 1);
						}
					}
				}
				break;
			case Side.bottom_right_side:
				startIndx = neighboursAtCorner + targetWidth + (neighboursAtCorner / 2) + startIndxDirty;
				if (neighboursAtCorner > 1) {
					startIndx = moduleIndex (startIndx, pointMTDs.Count);
					Point bottomRightCell = new Point ();
					GridExtensions.indxToCell (ref bottomRightCell, pointMTDs [startIndx].normalizedIndx + targetCellIndx, Constants.BATTLE_MAP_GRID_SPACE);
					if (!(entityCell.x >= bottomRightCell.x && entityCell.y <= bottomRightCell.y)) {
						if (entityCell.x >= bottomRightCell.x && entityCell.y > bottomRightCell.y) {
							startIndx += (entityCell.y - bottomRightCell.y);							
						} else {
							startIndx -= (bottomRightCell.x - entityCell.x);
						}
					}
				}
				break;
			case Side.top_left_side:
				startIndx = (neighboursAtCorner + targetWidth) + (neighboursAtCorner + targetHeight) + (neighboursAtCorner + targetWidth) + (neighboursAtCorner / 2) +
					startIndxDirty;
				if (neighboursAtCorner > 1) {
					startIndx = moduleIndex (startIndx, pointMTDs.Count);
					Point topLeftCell = new Point ();
					GridExtensions.indxToCell (ref topLeftCell, pointMTDs [startIndx].normalizedIndx + targetCellIndx, Constants.BATTLE_MAP_GRID_SPACE);
					if (!(entityCell.x <= topLeftCell.x && entityCell.y >= topLeftCell.y)) {
						if (entityCell.x >= topLeftCell.x && entityCell.y >= topLeftCell.y) {
							startIndx -= (entityCell.x - topLeftCell.x) + 1;							
						} else {
							startIndx += ((topLeftCell.y - entityCell.y) + 1);
						}
					}
				}
				break;
			case Side.top_right_side:
				startIndx = (neighboursAtCorner + targetWidth) + (neighboursAtCorner + targetHeight) + (neighboursAtCorner / 2) + startIndxDirty;
				if (neighboursAtCorner > 1) {
					startIndx = moduleIndex (startIndx, pointMTDs.Count);
					Point topRightCell = new Point ();
					GridExtensions.indxToCell (ref topRightCell, pointMTDs [startIndx].normalizedIndx + targetCellIndx, Constants.BATTLE_MAP_GRID_SPACE);
					if (!(entityCell.x >= topRightCell.x && entityCell.y >= topRightCell.y)) {
						if (entityCell.x >= topRightCell.x && entityCell.y < topRightCell.y) {
							startIndx -= (topRightCell.y - entityCell.y);							
						} else {
							startIndx += (topRightCell.x - entityCell.x);
						}
					}
				}
				break;
			}
			return moduleIndex (startIndx, pointMTDs.Count);
		}

		/// <summary>
		/// Wraps only once, so idx must be in [-maxCount, 2*maxCount); with 20 points, -3 becomes
		/// 17 and 23 becomes 3.
		/// </summary>
		int moduleIndex (int idx, int maxCount)
		{
			if (idx < 0) {
				idx = maxCount + idx;
			} else if (idx >= maxCount) {
				idx -= maxCount;
			}
			return idx;            
		}

		/// <summary>
		/// Writes the candidate's absolute fine-grid cell into cell for the caller to reuse. The
		/// spot passes only if the target's stored state for this index is empty, its side bits are
		/// a subset of conditionSide, and emptyForPuppet is set. Its hierarchy cell must then be
		/// inside the 40 by 45 grid. If that cell's value is not 0, the world position must also be
		/// unobstructed for this movement mode.
		/// </summary>
		public bool validSpotForPuppet (ref Point cell, PointMetadata pointMTD, Dictionary<int, PointProperties> entityPointStates, int targetCellIndx,
		                               Side conditionSide, bool emptyForPuppet, int eWidth, int eHeight, bool isPredictingPath, bool isFlying, bool canJumpWalls)
		{
			GridExtensions.indxToCell (ref cell, pointMTD.normalizedIndx + targetCellIndx, Constants.BATTLE_MAP_GRID_SPACE);
			// The indexer throws if createStatesForEntity never added this normalized index for
			// the target.
			bool isValid = entityPointStates [pointMTD.normalizedIndx].isValid () &&
			               ((pointMTD.side & conditionSide) == pointMTD.side &&
			emptyForPuppet);
				if (isValid) {
					var hrchCell = GridExtensions.gridSpaceToGridSpace (cell, Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
					if (!GridExtensions.validCell(hrchCell.x,hrchCell.y, 40, 45)) {
						return false;
					}
					if (!SingletonMono<BattleMap>.Instance.map.hrchyNavGrid.isValue (hrchCell.x, hrchCell.y, 0)) {
					var vec2Cell = GridExtensions.gridSpaceToWorldSpace (cell, Constants.BATTLE_MAP_GRID_SPACE);
					isValid = !SingletonMono<BattleMap>.Instance.isPointObstructed (vec2Cell, isPredictingPath, isFlying, canJumpWalls);
			}
			}
			return isValid;
		}

		/// <summary>
		/// Tests only the empty_for_puppet bit; other bits in the filter are ignored.
		/// </summary>
		public static bool isEmptyForPuppet (ConditionFilter emptyForPuppet)
		{
			return (emptyForPuppet & ConditionFilter.empty_for_puppet) == ConditionFilter.empty_for_puppet;
		}


	}
}
