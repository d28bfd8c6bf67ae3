/*
 * One leg of a unit's path, in world space: from source to destination, and how the unit goes
 * along it (NavGraphEdge.Flags: walking, up onto a wall, down from a wall).
 */
using UnityEngine;

public class PathEdge
{
	public Vector2 source;
	public Vector2 destination;
	private NavGraphEdge.Flags behavior;

	public PathEdge(Vector2 source, Vector2 destination)
		: this(source, destination, NavGraphEdge.Flags.normal)
	{
	}

	public PathEdge(Vector2 source, Vector2 destination, NavGraphEdge.Flags behavior)
	{
		this.source = source;
		this.destination = destination;
		this.behavior = behavior;
	}

	public NavGraphEdge.Flags getBehavior()
	{
		return behavior;
	}

	public void setBehavior(NavGraphEdge.Flags behavior)
	{
		this.behavior = behavior;
	}

	public override string ToString()
	{
		return source + " -> " + destination + " (" + behavior + ")";
	}
}
