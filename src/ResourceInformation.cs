/*
 * Adds resource-building text to the building information strings, filling "<number>" templates
 * with stored and maximum amounts or with the hourly production.
 */
using System.Text;
using System;
public class ResourceInformation: BuildingInformation
{
	//------------------------------------------------------------------------
	public ResourceInformation(Building building) : base(building)
	{

	}
	//------------------------------------------------------------------------
	public String getResourceStorageCapacity()
	{
		// The cast throws InvalidCastException unless the building is a BuildingResource.
		BuildingResource building = (BuildingResource)this.building;
		string resourceStorage = TextModel.findByProperty("Name","TID_RESOURCE_STORAGE_CAPACITY", 1).EN;
		StringBuilder b = new StringBuilder ();
		int goldMax = this.building.buildingModel.ResourceMax;
		// Produces "stored/max", for example "250/1000", with the stored amount taken from the
		// main storage and the maximum from the model's ResourceMax.
		b.Append (building.getMainStorage().get()).Append("/").Append (goldMax);
		resourceStorage = resourceStorage.Replace(NUMBER_KEY_WORD, b.ToString());
		return resourceStorage;
	}
	//------------------------------------------------------------------------
	public String getProductionRate()
	{
		string productionRate = TextModel.findByProperty("Name","TID_PRODUCTION_RATE", 1).EN;
		StringBuilder b = new StringBuilder ();
		int goldPerHour = building.buildingModel.ResourcePerHour;
		b.Append (goldPerHour);
		productionRate = productionRate.Replace(NUMBER_KEY_WORD, b.ToString());
		return productionRate;


	}
}
