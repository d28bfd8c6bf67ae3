/*
 * Turns a stack of path edges into a list of grid points, then walks that list with a cursor.
 * getProcessedPath pops the edges and converts them to grid space. preparePath stores that result,
 * or a copy of a given list, and resets indxPoint to 0. The get and advance methods then read from
 * indxPoint until isPathComplete is true.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HrchPathController 
{
	IList<Point> hrchPoints;

	public int indxPoint;

	public Point cellBeforeWall;

	Unit debugOwner;

	public HrchPathController (Unit owner)
	{
		debugOwner = owner;
	}

	public static IList<Point> getProcessedPath(Stack<PathEdge> hrchPathEdge, int pointsToSave = int.MaxValue, bool presice = false, HrchPathController instance = null, Unit debOwner = null)
	{
		IList<Point> bigScalePaths = new List<Point>(presice ? hrchPathEdge.Count : hrchPathEdge.Count / 2 + 1);
		int ind = 0;
		int initSize = hrchPathEdge.Count;
		
		// This pops from the caller's stack, so the edges are consumed; when pointsToSave stops
		// early, the unread edges stay on it. Because ind < initSize skips the final edge once the
		// stack drains, three edges give the destinations of edges one and two, and edge three's
		// source becomes cellBeforeWall.
		while(hrchPathEdge.Count > 0 && pointsToSave > 0)
		{
			pointsToSave--;
			ind++;
			var edge = hrchPathEdge.Pop();
			if(instance != null && hrchPathEdge.Count == 0) {
				instance.cellBeforeWall =  edge.source.worldSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE);
			}
			if(ind % 1 == 0 && ind < initSize) 
			{
				if(presice) {
					var source = edge.source.worldSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE);
					bigScalePaths.Add(source);
				}
				var dest = edge.destination.worldSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE);
				bigScalePaths.Add(dest);
			}
		}
		
		return bigScalePaths;	
	}

	public void setDebugOwner(Unit owner)
	{
		debugOwner = owner;
	}
	
	public void preparePath(Stack<PathEdge> hrchPath, int pointsSaved = int.MaxValue, bool presice = false)
	{
		hrchPoints = getProcessedPath(hrchPath, pointsSaved, presice, this, debugOwner);
		indxPoint = 0;
	}

	public void preparePath(IList<Point> hrchPoints)
	{
		if(this.hrchPoints == null)
		{
			this.hrchPoints = new List<Point>(hrchPoints.Count);
		}
		else
		{
			this.hrchPoints.Clear();
		}

		for(int i = 0; i < hrchPoints.Count; i++)
		{
			this.hrchPoints.Add(hrchPoints[i]);
		}
		indxPoint = 0;
	}

	/// <summary>
	/// There is no bounds check, so call this only while isPathComplete is false.
	/// </summary>
	public Point getPointAndAdvance()
	{
		Point pt = hrchPoints[indxPoint];
		indxPoint++;
		return pt;
	}
	
	public Point getPoint()
	{
		return hrchPoints[indxPoint];
	}
	
	public bool isPathComplete()
	{
		if(hrchPoints == null)
		{
			return true;
		}
		return indxPoint == hrchPoints.Count;
	}
	
	/// <summary>
	/// Skips every point within dist 5 of cell. If that reaches the last point, the loop breaks
	/// before setting advanced, so the call can return false even though the path is now complete.
	/// </summary>
	public bool advanceIfEqual(Point cell, Point hrchCell)
	{
		if(hrchPoints == null || indxPoint >= hrchPoints.Count) { return false; }
		
		bool advanced = false;
		while(cell.dist(hrchPoints[indxPoint]) <= 5)
		{
			indxPoint++;
			
			if(indxPoint == hrchPoints.Count) { break; }
			
			advanced = true;
		}
		
		return advanced;
	}
	
	public void clear()
	{
		if(hrchPoints != null)
		{
			hrchPoints.Clear();
		}
		indxPoint = 0;
	}
	
	public int getCount()
	{
		if(hrchPoints == null) { return 0; }
		return hrchPoints.Count - indxPoint;
	}
	
	public Point last()
	{
		return hrchPoints[hrchPoints.Count - 1];
	}
	
	public Point get(int indx)
	{
		return hrchPoints[indx];
	}
}
