/*
 * Builds display strings for a building from its model and from English text entries looked up by
 * name. Templates with a "<number>" placeholder are filled with model values.
 */
using System.Text;
using System;

public class BuildingInformation
{
	//------------------------------------------------------------------------
	protected const String NUMBER_KEY_WORD = "<number>";
	//------------------------------------------------------------------------
	protected const String RESOURCE_KEY_WORD = "<resource>";
	//------------------------------------------------------------------------
	protected Building building;
	//------------------------------------------------------------------------
	public BuildingInformation(Building building)
	{
		this.building = building;
	}
	//------------------------------------------------------------------------
	public String getName()
	{
		return building.buildingModel.Name;
	}
	//------------------------------------------------------------------------
	public String getLevel()
	{
		return building.buildingModel.getLevel().ToString();
	}
	//------------------------------------------------------------------------
	public String getDescription()
	{
		// The text entry is found by matching its Name property against the model's InfoTID.
		return TextModel.findByProperty("Name",building.buildingModel.InfoTID, 1).EN;
	}
	//------------------------------------------------------------------------
	public String getHitPoints()
	{
		string hitPoints = TextModel.findByProperty("Name","TID_HIT_POINTS", 1).EN;
		StringBuilder b = new StringBuilder ();
		int bhp = building.buildingModel.Hitpoints;
		// Both sides come from the model's Hitpoints, so 1000 gives "1000/1000" whatever damage
		// the building has taken.
		b.Append (bhp).Append("/").Append (bhp);
		hitPoints = hitPoints.Replace(NUMBER_KEY_WORD, b.ToString());
		return hitPoints;
	}
}
