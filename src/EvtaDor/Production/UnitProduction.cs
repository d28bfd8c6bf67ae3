using System;
using System.Collections.Generic;
using EvtaDor.Production;
using CodeStage.AntiCheat.ObscuredTypes;

namespace EvtaDor.Production
{
[Serializable()]
public class UnitProduction : Production
{
	public UnitProfiles unitProfiles;
	public TimePrototypeHelper timePrototypeHelper;

	private bool unitPrototypeChangedThisFrame;

	public UnitProduction (int buildingID, int buildingLvl, int unitID, TID tid, 
        int unitLevel, int amountUnits, bool paused, float remainingSecFirstUnit, double completeTimeFirstUnit)
	{
		isUnitProd = true;
		_buildingID = buildingID;
	
		//tiempo de entrenamiento de la primera unidad
		unitProfiles = new UnitProfiles ();
		timePrototypeHelper = new TimePrototypeHelper ();

		int numUnits = amountUnits;
		createAndAddUnitAndTimePrototype(tid, unitLevel, numUnits, unitID, remainingSecFirstUnit, completeTimeFirstUnit);

        this.paused = paused ? paused : !SingletonMono<UnitProductionManager>.Instance.canProduceUnit(this);
	}
	
	public override void update (float dt)
	{
        // Update time-prototype at 0th index - a.k.a. unit in production

        // Store existing values
		TimePrototypeHelper.TimePrototype p = timePrototypeHelper.getPrototypeAt (0);
        float remainingSecPerUnit_O = p.remainingSecPerUnit;

        // Update prototype values
		p.remainingSecPerUnit = (float) SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec (p.completeTimeFirstUnit);
        p.remainingSecPerUnit = p.remainingSecPerUnit < 0 ? 0 : p.remainingSecPerUnit;
		float remainingSecPerUnit_N = p.remainingSecPerUnit;
		float decreasedTime = remainingSecPerUnit_O - remainingSecPerUnit_N;

        // Book-keeping of production remaining-time
		p.remainingSecGroup -= decreasedTime;
		takeProductionRemainingTime (decreasedTime);

		// Check and  mark if production for 0th index is complete
		if (SingletonMono<GlobalTimePlanner>.Instance.isComplete (p.completeTimeFirstUnit)) 
		{
			produceThisFrame = true;
        }
	}

    public void removeUnitAndUpdateTimeForNextUnit()
    {
        // Remove 0th index unit
        bool unitPrototypeCompleteById = unitProfiles.removeUnits(0, 1);

        // Get the store complete-time of 0th index
        TimePrototypeHelper.TimePrototype p = timePrototypeHelper.getPrototypeAt(0);
        ObscuredDouble completeTime = p.completeTimeFirstUnit;

        // Unit at 0th index is removed
        if (unitPrototypeCompleteById)
        {
            unitPrototypeChangedThisFrame = true;

            // Remove 0th index time
            timePrototypeHelper.removeAt(0);
        }

        // Update the complete time for 0th index unit in production
        if (!isCompleted())
        {
            p = timePrototypeHelper.getPrototypeAt(0);
            p.remainingSecPerUnit = p.totalSecPerUnit;
            p.completeTimeFirstUnit = completeTime + (int) p.totalSecPerUnit;
        }
    }

	public UnitProfiles.UnitPrototypeData getUnitProtoypeInProgress ()
	{
		return unitProfiles.getPrototypeAt (0);
	}

	public TimePrototypeHelper.TimePrototype getTimeProtoypeInProgress ()
	{
		return timePrototypeHelper.getPrototypeAt (0);
	}

	public override bool isCompleted ()
	{
		return unitProfiles.isCompleted ();
	}

	public TID getPrototypeInProgressTID ()
	{
		return unitProfiles.getPrototypeAt (0).tid;
	}

	public int getPrototypeInProgressLevel ()
	{
		return unitProfiles.getPrototypeAt (0).level;
	}

    public void addOrIncUnitPrototype(TID tid, int level, int unitID, int numUnits, bool forceCreate = false)
    {
        // Get the last unit prototype
        UnitProfiles.UnitPrototypeData lastPrototype = unitProfiles.getLastPrototype();

        // If the last unit prototype is same as the prototype to be added, just update units and time
        // of the existing prototype
        if (forceCreate == false && lastPrototype != null && lastPrototype.tid == tid)
        {
            // Update unit prototype-data
            unitProfiles.addUnits(unitProfiles.getLastIndex (), numUnits);

            // Update time prototype-data and total production time
            int train_time = calculateTime(tid, level, numUnits);
            timePrototypeHelper.addTimeTotal(unitProfiles.getLastIndex (), train_time);
            addProductionTime(train_time);
        }
        else
        {
            createAndAddUnitAndTimePrototype(tid, level, numUnits, unitID);
        }
    }

    public void removeOrDecUnitPrototype(TID tid, int level, int index, int numUnits = 1)
	{
        // Get the existing unit prototype at 'index'
		UnitProfiles.UnitPrototypeData p = unitProfiles.getPrototypeAt (index);
		if (p != null) 
		{
            // Decrease units at the prototype
            bool isUntiCompleteById = unitProfiles.removeUnits(index, numUnits);

            // Calculate time and store it
			int train_time = calculateTime (tid, level, numUnits);
			timePrototypeHelper.removeTimeTotal (index, train_time);

            // Unit is completely removed so update time-prototype also
            if (isUntiCompleteById) 
			{
				unitPrototypeChangedThisFrame = true;
				takeProductionTime (train_time);
				train_time = 0;

                ObscuredDouble completeTimeFirstUnitForGivenPrototype = timePrototypeHelper.getPrototypeAt(index).completeTimeFirstUnit;
                timePrototypeHelper.removeAt(index);
                //Remain the same for the current unit in progress if cancelled time must be substracted
                if (!unitProfiles.isCompleted () && index == 0)
				{
					TimePrototypeHelper.TimePrototype newProductionInProgressTime = timePrototypeHelper.getPrototypeAt (0);
					newProductionInProgressTime.remainingSecPerUnit = newProductionInProgressTime.totalSecPerUnit;
					newProductionInProgressTime.remainingSecGroup = newProductionInProgressTime.totalSecGroup;

                    newProductionInProgressTime.completeTimeFirstUnit = completeTimeFirstUnitForGivenPrototype + (int) newProductionInProgressTime.totalSecPerUnit;
				}
			} 
			else 
			{
				takeProductionTime (train_time);
			}
		}
	}
	
    private void createAndAddUnitAndTimePrototype(TID TID, int level, int numUnits, int unitID, float reaminingSecPerUnit = -1, double completeTimeFirstUnit = -1)
    {
        unitProfiles.createAndAddUnitPrototype(TID, level, numUnits);

        int unitTime = calculateTime(TID, level, 1);
        int unitTimeTotal = unitTime * numUnits;  

        float reaminingSecForProduction = reaminingSecPerUnit == -1 ? unitTime : reaminingSecPerUnit;
        timePrototypeHelper.createAndAddTimePrototype(unitTimeTotal, unitTime, reaminingSecForProduction, completeTimeFirstUnit);
        addProductionTime(unitTimeTotal);
    }

    private int calculateTime(TID tid, int level, int numUnits)
    {
        int build_time = 0;

	    int totalTime = numUnits * build_time;
		return totalTime;
    }

	//Se usa para saber si hay que actualizar la UI
	public bool hasUnitPrototypeInProgressChanged()
	{
		bool aux = unitPrototypeChangedThisFrame;
		unitPrototypeChangedThisFrame = false;

		return aux;
	}

	public List<UnitProfiles.UnitPrototypeData> getUnitPrototypes()
	{
		return unitProfiles.getUnitPrototypes();
	}

	public UnitProfiles getUnitProfiles ()
	{
		return unitProfiles;
	}

	public IList<TimePrototypeHelper.TimePrototype> getTimePrototypes()
	{
		return timePrototypeHelper.getTimePrototypes();
	}
}
}
