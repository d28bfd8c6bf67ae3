/*
 * Keeps found path results in a list keyed by fingerId and spawnFrame. path appends a record, and
 * tryGetPath returns the first record whose pair matches, or null, until clear empties the list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PathCache
{
	List<PathToTarget> pathsToTarget = new List<PathToTarget>();
	
	public PathCache() {}
	
	/// <summary>
	/// Duplicate keys aren't checked, so a repeated key leaves the earlier record as the one found.
	/// The stacks are stored by reference, and getProcessedPath pops whatever stack it is given.
	/// </summary>
	public void path(int fingerId, int spawnFrame, Building target, bool wallFound, List<Building> walls, Stack<PathEdge> pathToTarget, Stack<PathEdge> pathToWall)
	{
		PathToTarget pathToAdd = new PathToTarget();
		pathToAdd.fingerId = fingerId;
		pathToAdd.spawnFrame = spawnFrame;
		pathToAdd.target = target;
		pathToAdd.pathToTarget = pathToTarget;
		pathToAdd.walls = walls;
		pathToAdd.pathToWall = pathToWall;
		pathToAdd.wallFound = wallFound;
		pathsToTarget.Add(pathToAdd);
	}
	public PathToTarget tryGetPath(int fingerId, int spawnFrame)
	{
		for(int i = 0; i < pathsToTarget.Count; i++)
		{
			if(pathsToTarget[i].fingerId == fingerId && pathsToTarget[i].spawnFrame == spawnFrame)
			{
				return pathsToTarget[i];
			}
		}
		return null;
	}
	public void clear()
	{
		pathsToTarget.Clear();
	}

    public class PathToTarget
	{
		public int fingerId, spawnFrame;
		public bool wallFound;
		public Building target;
		public Stack<PathEdge> pathToTarget;
		public Stack<PathEdge> pathToWall;
		public List<Building> walls;
	}
}
