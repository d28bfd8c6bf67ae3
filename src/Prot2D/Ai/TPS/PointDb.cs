/*
 * Stores candidate-point data in three nested dictionaries: raw lists by entity, range and size;
 * normalized lists by owner size, owner range and target size; and per-target state for each
 * normalized index. Normalized lists are shared by every target of the same size, while states are
 * kept per target id. createStatesForEntity must therefore run for a target before Evaluator reads
 * its states. clear empties all three.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;


namespace Prot2D.Ai.TPS
{
	public class PointDb
	{
		/// <summary>
		/// Keyed entityId, then range, then size.
		/// </summary>
		private IDictionary<int,Dictionary<int,Dictionary<int,List<PointMetadata>>>> 
						pointMTDs = new Dictionary<int, Dictionary<int, Dictionary<int, List<PointMetadata>>>>() ;

		/// <summary>
		/// Keyed owner size, then owner range, then target size; Generator.generatePointMTD reads
		/// it.
		/// </summary>
		private IDictionary<int,Dictionary<int,Dictionary<int,List<PointMetadata>>>> 
						normalizedPointMTDs =  new Dictionary<int, Dictionary<int, Dictionary<int, List<PointMetadata>>>>() ;

		//Has the target state with regard the point mtds [entityId[indx, state]
		private IDictionary<int,Dictionary<int,PointProperties>> 
						pointMTDStates = new Dictionary<int, Dictionary<int, PointProperties>>();  

		public PointDb()
		{
		}

		/// <summary>
		/// Throws if the entity has no states, while an unknown index is ignored. PointProperties
		/// is a class, so the stored entry changes in place.
		/// </summary>
		public void setPointState( int entityId , int indxPoint , byte state)
		{
			PointProperties pointProperty;

			if( pointMTDStates[entityId].TryGetValue(indxPoint ,out pointProperty) )
			{
				pointProperty.state = state;
			}
		}

		/// <summary>
		/// Puts x in the upper 32 bits and adds y: x 1 and y 2 give 4294967298.
		/// </summary>
		long uniqueId(int x, int y) {
		    return (((long)x << 32) + y );
		}

		/// <summary>
		/// Both overloads use indexers and throw KeyNotFoundException on a missing id or index.
		/// </summary>
		public PointProperties getPointProperties(int entityId, int indxPoint)
		{
			return pointMTDStates[entityId][indxPoint];
		}

		public Dictionary<int,PointProperties> getPointProperties(int entityId)
		{
			return pointMTDStates[entityId];
		}

		/// <summary>
		/// Creates any missing dictionary level and replaces an existing list for the same key
		/// triple.
		/// </summary>
		public void savePoints(int entityId , int range, int size, List<PointMetadata> indxPoints ) 
		{

			if( pointMTDs.ContainsKey(entityId) )
			{
				if( pointMTDs[entityId].ContainsKey(range) )
				{ 
					if( pointMTDs[ entityId ][ range ].ContainsKey( size ) )
					{
						pointMTDs[ entityId ][ range ][ size ] = indxPoints;

					}else
					{
						pointMTDs[ entityId ][ range ].Add( size , indxPoints);
					}
				}
				else
				{
					Dictionary<int,List<PointMetadata>> entitySizes = new Dictionary<int , List<PointMetadata> >();
					entitySizes.Add( size , indxPoints);
					pointMTDs[ entityId].Add(range , entitySizes);
				}

			

			}else
			{
				//Create a map of sizes
				Dictionary<int,List<PointMetadata>> entitySizes = new Dictionary<int , List<PointMetadata> >();
				entitySizes.Add( size , indxPoints);

				//Add to Dic
				Dictionary<int ,Dictionary<int ,List<PointMetadata> > > entityRanges = new Dictionary<int ,Dictionary<int , List<PointMetadata>> >();
				entityRanges.Add(range, entitySizes);

				pointMTDs.Add(entityId, entityRanges);
			}
		}

			
		/// <summary>
		/// Same create-or-replace pattern as savePoints.
		/// </summary>
		public void saveNormalizedPointMTDs(int ownerSize ,int ownerRange, int targetSize, List<PointMetadata> indxPoints ) 
		{

			if( normalizedPointMTDs.ContainsKey(ownerSize) )
			{
				
				if( normalizedPointMTDs[ownerSize].ContainsKey(ownerRange) )
				{

					if( normalizedPointMTDs[ ownerSize ][ ownerRange ].ContainsKey( targetSize ) )
					{
						normalizedPointMTDs[ ownerSize ][ ownerRange ][targetSize ] = indxPoints;

					}else
					{
						normalizedPointMTDs[ ownerSize ][ ownerRange ].Add( targetSize , indxPoints);
					}

				}else
				{
					Dictionary<int,List<PointMetadata>> targetSizeRange = new Dictionary<int , List<PointMetadata> >();
					targetSizeRange.Add( targetSize , indxPoints);
					normalizedPointMTDs[ownerSize ].Add(ownerRange , targetSizeRange);
				}

				
				
			}else
			{
				Dictionary<int,List<PointMetadata>> targetSizeRange = new Dictionary<int , List<PointMetadata> >();
				targetSizeRange.Add( targetSize , indxPoints);

				Dictionary<int ,Dictionary<int ,List<PointMetadata> > > ownerRangeTargetSizeRange = new Dictionary<int ,Dictionary<int , List<PointMetadata>> >();
				ownerRangeTargetSizeRange.Add(ownerRange, targetSizeRange);

				normalizedPointMTDs.Add(ownerSize, ownerRangeTargetSizeRange);
			}
		}

		/// <summary>
		/// For a building, each index is offset by the blocking pivot cell. The point gets state 1
		/// (STATE_OCCUPIED) when its squared distance from the pivot is 2500 or more, it lies
		/// outside the fine grid, or its hierarchy cell is water or blocked. Otherwise a wall or
		/// stone-wall hierarchy cell records that wall building. Non-buildings get state 0 for
		/// every point, with no checks.
		/// </summary>
		public void createStatesForEntity( bool isBuilding , int entityId ,List<PointMetadata> indxPoints , bool print = false )
		{
			int startIndx = 0;
			Point center = new Point ();

			if (isBuilding) {
				Building building = (Building)Singleton<EntityManager>.Instance.getEntityFromID (entityId);
				center = building.getBlockingPivotCell ();
				startIndx = center.cellToIndx (Constants.BATTLE_MAP_GRID_SPACE);
			}

			Map battleMap = SingletonMono<BattleMap>.Instance.map;
			Grid battleMapHrchyGrid = battleMap.hrchyNavGrid;

			for (int i = 0; i < indxPoints.Count; i++) {

				PointProperties pointProperty = new PointProperties ();
				pointProperty.state = 0;	
				pointProperty.wallPoint = false;

				if (isBuilding) {

					Point cell = GridExtensions.indxToCell (indxPoints [i].normalizedIndx + startIndx, Constants.BATTLE_MAP_GRID_SPACE);

					bool beyondRange = cell.distSq (center) >= 2500;
					//check if the point is viable ()
					//Convert to grid space Exploring Grid
					bool cellInMap = GridExtensions.validCell(cell.x, cell.y, Constants.BATTLE_MAP_GRID_SPACE.numCols,Constants.BATTLE_MAP_GRID_SPACE.numRows);

					if (cellInMap) {
						Point hrchGridCell = cell.gridSpaceToGridSpace (Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
						TID hrchTID = (TID)battleMapHrchyGrid.getValue (hrchGridCell.x, hrchGridCell.y);
						cellInMap = !(hrchTID == TID.TID_ENV_WATER || hrchTID == TID.TID_BLOCKED);
					}

					if (beyondRange || !cellInMap) {
						pointProperty.state = 1;
					} else {

						Point hrchGridCell = cell.gridSpaceToGridSpace (Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
						TID hrchTID = (TID)battleMapHrchyGrid.getValue (hrchGridCell.x, hrchGridCell.y);

						if (hrchTID == TID.TID_BUILDING_WALL || hrchTID == TID.TID_BUILDING_STONE_WALL) {
							pointProperty.wallPoint = true;
							// Indexer, so the map must hold a building for every wall hierarchy
							// cell.
							pointProperty.wall = battleMap.hrchCellToBuilding [hrchGridCell];
						}

					}
				}


				//If point properites does not have the entity , then create one. 
				Dictionary<int ,PointProperties> pointMapProperties = null;
				// Existing entries are kept, so a second call only adds new indices and never
				// refreshes states; for a duplicate index the first entry wins.
				bool hasEntityPointProperties = pointMTDStates.TryGetValue (entityId, out pointMapProperties);
				if (!hasEntityPointProperties) {
					pointMapProperties = new Dictionary<int ,PointProperties> ();
					pointMapProperties.Add (indxPoints [i].normalizedIndx, pointProperty);
					pointMTDStates.Add (entityId, pointMapProperties);
				} else {
					//else , check if the point does not exist , to add it. 
					PointProperties pointProp = null;
					if (!pointMapProperties.TryGetValue (indxPoints [i].normalizedIndx , out pointProp)) {
						pointMapProperties.Add (indxPoints [i].normalizedIndx, pointProperty);
					}
				}
			}
		}

	

		/// <summary>
		/// Throws if any level is missing; areNormalizedPointMTDsLoaded or the try variant avoid
		/// that.
		/// </summary>
		public List<PointMetadata> retrieveNormalizedPointMTDs(int ownerSize ,int ownerRange, int targetSize) 
		{
			return normalizedPointMTDs[ ownerSize ][ ownerRange ][ targetSize ];
		}

		public bool areNormalizedPointMTDsLoaded(int ownerSize ,int ownerRange, int targetSize) 
		{

			Dictionary<int,Dictionary<int,List<PointMetadata>>> ownerRangeTargetSizeRanges = null;
				if (normalizedPointMTDs.TryGetValue (ownerSize, out ownerRangeTargetSizeRanges)) {

				Dictionary<int ,List<PointMetadata>> targetSizeRangesByPointMtds = null;
				if (ownerRangeTargetSizeRanges.TryGetValue (ownerRange, out targetSizeRangesByPointMtds)) {

					return targetSizeRangesByPointMtds.ContainsKey (targetSize);
				}
				}

			return false;
		}

		/// <summary>
		/// Returns null when any of the three keys is missing.
		/// </summary>
		public List<PointMetadata> tryToRetreiveNormalizedPointMTDsLoaded(int ownerSize ,int ownerRange, int targetSize) 
		{
			List<PointMetadata> ans = null;

			Dictionary<int,Dictionary<int,List<PointMetadata>>> ownerRangeTargetSizeRanges = null;
			if (normalizedPointMTDs.TryGetValue (ownerSize, out ownerRangeTargetSizeRanges)) {

				Dictionary<int ,List<PointMetadata>> targetSizeRangesByPointMtds = null;

				if (ownerRangeTargetSizeRanges.TryGetValue (ownerRange, out targetSizeRangesByPointMtds)) {
					targetSizeRangesByPointMtds.TryGetValue (targetSize ,out ans);
				}
			}

			return ans;
		}

		public void clear()
		{
			pointMTDs.Clear ();
			normalizedPointMTDs.Clear ();
			pointMTDStates.Clear ();
		}
	}

}
