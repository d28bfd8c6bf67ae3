/*
 * Produces a batch of resource units for one building, one unit per period of the building model's
 * ManaTrainingTime. The constructor receives the first unit's finish time, takes that unit's
 * countdown from the time planner and books the whole batch's seconds into the base counters.
 * update counts down every frame and raises produceThisFrame once the planner reports the deadline
 * reached, then moves the deadline one period on. Units are consumed with produceResourceUnit
 * until the count reaches zero.
 */
using System;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

namespace EvtaDor.Production
{
	[Serializable()]
	public class ResourceProduction : Production
	{
		//Variables para hacer el recurso en cada frame
		public ObscuredInt nResourceUnits; // Stored Value - DB

		public TID resourceTID; // Stored Value - DB

		public TID buildingTID; // Stored Value - DB
		public int buildingLvl; // Stored Value - DB

		public ObscuredInt secPerUnit; // Stored Value - DB

		public ObscuredFloat remainingSecPerUnit; // Stored Value - DB

        public ObscuredDouble completeTime; // Stored Value - DB

		public ResourceProduction (int buildingID, int buildingLvl, TID buildingTID, TID resourceTID, 
			int nResourceUnits, double completeTimeFirstUnit, float  remainingSecFirstUnit)
		{
			isUnitProd = false;
		
			_buildingID = buildingID;
			this.buildingTID = buildingTID;
			this.buildingLvl = buildingLvl;
		
			this.resourceTID = resourceTID;
			this.nResourceUnits = nResourceUnits;		

			//El tiempo del primer recurso ya ha sido calculado!
			completeTime = completeTimeFirstUnit;
            // The first unit's countdown is the planner's time left until the given finish time.
            remainingSecPerUnit = (float) SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec(completeTimeFirstUnit);

			//El costo del primer recurso debe haberse hecho afuera
			createAndAddResourceAndTime (buildingTID, buildingLvl, nResourceUnits);
		}
	
		public override void update (float dt)
		{
			remainingSecPerUnit -= dt;

			takeProductionRemainingTime (dt);
        
			//Se pasa en el tiempo límite
			if (SingletonMono<GlobalTimePlanner>.Instance.isComplete (completeTime)) {
				produceThisFrame = true;
				remainingSecPerUnit = (int) secPerUnit;

                completeTime += (int)secPerUnit;
			}
		}

		public override bool isCompleted ()
		{
			return ((int) nResourceUnits == 0);
		}
	
		private void createAndAddResourceAndTime (TID buildingTID, int buildingLvl, int nResourceUnits)
		{
			int resource_production_time_secs = calculateTime (buildingTID, buildingLvl, nResourceUnits);		
			secPerUnit = calculateTime (buildingTID, buildingLvl, 1);			
		
			addProductionTime (resource_production_time_secs);
		}
	
		private int calculateTime(TID buildingTID, int buildingLvl, int numResourceUnits)
	    {
			BuildingModel rModel = BaseModel<BuildingModel>.getByTID (buildingTID, buildingLvl);
			int mana_training_time = rModel.ManaTrainingTime;
			
	        // Example: 3 units at 20 s each gives 60 s; secPerUnit is the same formula with one
	        // unit.
	        int totalTime = numResourceUnits * mana_training_time;
			return totalTime;
	    }
	
		public void addResourceUnits (int numResourceUnits)
		{
			nResourceUnits += numResourceUnits;
			int resource_production_time_secs = calculateTime (buildingTID, buildingLvl, numResourceUnits);
			addProductionTime (resource_production_time_secs);
		}
		
		public void removeResourceUnits (int numResourceUnits)
		{
			// The seconds are computed before the count drops, and both base counters shrink by
			// the time of the removed units.
			int resource_production_time_secs = calculateTime (buildingTID, buildingLvl, numResourceUnits);
			nResourceUnits -= numResourceUnits;
			takeProductionTime (resource_production_time_secs);
		}
	
		public void produceResourceUnit(int numResourceUnits)
		{
			// Only the count changes here; the time counters are left to update.
			nResourceUnits -= numResourceUnits;
		}    
	}
}
