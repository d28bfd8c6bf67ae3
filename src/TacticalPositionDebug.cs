/*
 * Draws debug circles around one target to show which of its candidate points an entity has state
 * for.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Prot2D.Ai.TPS;

public static class TacticalPositionDebug 
{

	public static void paintUnExistingNormalizedPointsOfEntity
		(BattleMapGameEntity target , int targetCellIndx, Dictionary<int,PointProperties> entityPointStates ,PointMetadata pointMTD, IList<PointMetadata> pointMTDs)
	{

		Point tempPoint = new Point ();

		DebugUtils.drawCircle (target.getBlockingCenter (), 0.2f , Color.red);

		GridExtensions.indxToCell (ref tempPoint, pointMTD.normalizedIndx + targetCellIndx, Constants.BATTLE_MAP_GRID_SPACE);

		DebugUtils.drawCircle (tempPoint ,0.05f , Color.red);

		// Each point's cell is its offset plus targetCellIndx, but entityPointStates is looked up
		// by the offset alone, so green marks points present under their normalized index and red
		// marks the missing ones.
		for(int i = 0; i < pointMTDs.Count; ++i)
		{
			GridExtensions.indxToCell (ref tempPoint, pointMTDs[i].normalizedIndx + targetCellIndx, Constants.BATTLE_MAP_GRID_SPACE);
			bool hasPoint =  entityPointStates.ContainsKey ( pointMTDs [i].normalizedIndx );
			DebugUtils.drawCircle (tempPoint ,0.05f , (hasPoint ? Color.green : Color.red));
		}

		Debug.LogError (string.Empty);
	}
}
