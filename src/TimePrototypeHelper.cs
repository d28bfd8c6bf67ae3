/*
 * Serializable list of timed groups. Each group tracks total and remaining seconds for the whole
 * group and for its first unit, stored in anti-cheat obscured types. The first unit's remaining
 * time comes from GlobalTimePlanner, measured against an absolute completion time.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class TimePrototypeHelper{

	public IList<TimePrototype> timePrototypes;

	public TimePrototypeHelper()
	{
		timePrototypes = new List<TimePrototype>(1);
	}

	/// <summary>
	/// The group's remaining time subtracts what the first unit has already run. For example, total
	/// 300, 60 per unit and 20 left on the first unit give 40 elapsed and 260 remaining. Remaining
	/// time per unit is floored at 0.
	/// </summary>
	public void createAndAddTimePrototype(int totalTime, int totalSecPerUnit, float firstUnitSecLeft, double completeTimeFirstUnit)
	{
		TimePrototype prototype = new TimePrototype();
		
		prototype.totalSecGroup = totalTime;
		
		prototype.totalSecPerUnit = totalSecPerUnit;
		prototype.remainingSecPerUnit = Mathf.Max(0, (float)SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec(completeTimeFirstUnit));

		prototype.completeTimeFirstUnit = completeTimeFirstUnit;
		
		prototype.remainingSecGroup = totalTime - (totalSecPerUnit - prototype.remainingSecPerUnit);
		
		timePrototypes.Add(prototype);
	}

	/// <summary>
	/// Total and remaining change by the same amount, so the elapsed time is kept.
	/// </summary>
	public void addTimeTotal(int indx, int extraTime)
	{
		TimePrototype prototype = timePrototypes[indx];
		prototype.totalSecGroup += extraTime;
		prototype.remainingSecGroup += extraTime;
	}

	public void removeTimeTotal(int indx, int extraTime)
	{
		TimePrototype prototype = timePrototypes[indx];
		prototype.totalSecGroup -= extraTime;
		prototype.remainingSecGroup -= extraTime;
	}

	public void removeAt(int indx)
	{
		timePrototypes.RemoveAt(indx);
	}

	/// <summary>
	/// Returns null for an index past the end.
	/// </summary>
	public TimePrototype getPrototypeAt(int index)
	{
		if(index < timePrototypes.Count)
		{
			return timePrototypes[index];
		}
		return null;
	}

	public IList<TimePrototype> getTimePrototypes()
	{
		return timePrototypes;
	}

	/// <summary>
	/// A group counts as complete only when its remaining time is at or below zero and its total is
	/// exactly zero.
	/// </summary>
	public bool isTimePrototypeCompletedAt(int indx)
	{
		return timePrototypes[indx].remainingSecGroup <= 0 && timePrototypes[indx].totalSecGroup == 0;
	}
	
	[Serializable]
	public class TimePrototype
	{
		public ObscuredInt 	  		totalSecGroup;
		public ObscuredFloat   		remainingSecGroup;
		
		
		public ObscuredInt  		totalSecPerUnit;
		public ObscuredFloat  		remainingSecPerUnit;

		public ObscuredDouble		completeTimeFirstUnit;
	}	
}
