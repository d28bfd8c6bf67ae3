/*
 * Keeps a list of buildings without duplicates and answers housing-space queries over it. It
 * returns the first building, in insertion order, whose available housing space is at least the
 * amount asked for. Every building in the group must be a HousingSpaceHolder, because the search
 * casts each one.
 */
using System.Collections.Generic;

//------------------------------------------------------------------------
public class BuildingGroup
{
	//------------------------------------------------------------------------
	private IList<Building> buildings;
	//------------------------------------------------------------------------
	public BuildingGroup ()
	{
		buildings = new List<Building>();
	}
	//------------------------------------------------------------------------
	public void addBuilding (Building b)
	{
		if(!buildings.Contains(b))
			buildings.Add(b);
	}
	//------------------------------------------------------------------------
	public void removeBuilding (Building b)
	{
		buildings.Remove (b);
	}
	//------------------------------------------------------------------------
	public IList<Building> getBuildings ()
	{
		return buildings;
	}
	//------------------------------------------------------------------------
	public int getNextAvaliable()
	{
		// This is just the current count, so after a removal it can equal a value already returned
		// before.
		return buildings.Count;
	}
	//------------------------------------------------------------------------
	public bool canHoldHousingSpace (int housingSpace)
	{
		return (indexOfFirstBuildingWithHousingSpace (housingSpace) != -1);
	}
	//------------------------------------------------------------------------
	public Building getBuildingCanHoldHS (int housingSpace)
	{
		int index = indexOfFirstBuildingWithHousingSpace (housingSpace);
		// Null means no building has enough free space.
		if(index == -1)
			return null;
		return buildings[index];
	}
	//------------------------------------------------------------------------
	//------------------------------------------------------------------------
	private int indexOfFirstBuildingWithHousingSpace (int hs)
	{		
		int numFounds = 0;
		for(int i=0;i<buildings.Count;i++)
		{
			// The direct cast throws InvalidCastException for a building that is not a
			// HousingSpaceHolder.
			HousingSpaceHolder b = (HousingSpaceHolder)buildings[i];
			numFounds = b.getHousingSpaceAvaliable ();
			if(numFounds >= hs)
				return i;
		}
		
		return -1;
	}
	//------------------------------------------------------------------------
	public void clear()
	{
		buildings.Clear ();
	}
}
