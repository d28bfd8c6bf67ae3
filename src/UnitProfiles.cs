/*
 * Keeps a list of unit groups, each holding a unit TID, a level and an obscured count, and offers
 * lookup, counting, merging and sorting over it. Most adders merge into the first group with the
 * same TID and level, while copy and createAndAddUnitPrototype append a new group even when one
 * matches. removeUnits removes a group when its count reaches exactly zero. getHousingSpace and
 * the comparer read each unit's housing space from UnitModel.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Made for holding a list of units groups an old version of an ArmyProfile
/// </summary>
[Serializable]
public class UnitProfiles {

	public List<UnitPrototypeData> unitPrototypes;

	public UnitProfiles()
	{
		unitPrototypes = new List<UnitPrototypeData>(1);
	}

	/// <summary>
	/// Starts with one group of 100 level-1 footmen.
	/// </summary>
	public static UnitProfiles createDefault(){
		UnitProfiles self = new UnitProfiles();

		self.addUnitsInFirstGroupOfType(TID.TID_FOOTMAN, 1, 100);

		return self;
	}

	/// <summary>
	/// Rebuilds the list group by group, so duplicate TID and level pairs in the source stay
	/// separate, unlike clone.
	/// </summary>
	public void copy(UnitProfiles other){
		IList<UnitPrototypeData> other_prototypes = other.getUnitPrototypes();
		unitPrototypes = new List<UnitPrototypeData>(other_prototypes.Count);
		for(int i=0; i<other_prototypes.Count; ++i){
			createAndAddUnitPrototype(other_prototypes[i].tid, other_prototypes[i].level, other_prototypes[i].count);
		}
	}
	
	public void createAndAddUnitPrototype(TID TID, int level, int numUnits=1)
	{
		UnitPrototypeData prototype = new UnitPrototypeData();
		
		prototype.tid = TID;
		prototype.level = level;
		prototype.count = numUnits;
		
		
		unitPrototypes.Add(prototype);
	}
	
	/// <summary>
	/// Merges into an existing group with the same TID and level, or appends a new group if there
	/// is none.
	/// </summary>
	public void addUnitsInFirstGroupOfType(TID tid, int unitLevel, int numUnits)
	{
		int indx = getFirstUnitPrototypeIndx(tid, unitLevel);
		if(indx != -1)
		{
			addUnits(indx, numUnits);
		}
		else 
		{
			createAndAddUnitPrototype(tid, unitLevel, numUnits);
		}
	}
	
	public void addUnits(int indx, int numUnits)
	{
		UnitPrototypeData proto = unitPrototypes[indx];
		proto.count += numUnits;		
	}
	
	/// <summary>
	/// Returns true only when the count reaches exactly zero and the group is removed. A count
	/// pushed below zero keeps its group.
	/// </summary>
	public bool removeUnits(int indx, int numUnits)
	{
		 UnitPrototypeData proto = unitPrototypes[indx];
		proto.count -= numUnits;
		if(unitPrototypes[indx].count == 0)
		{
			removeAt(indx);
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Looks up the first group with that TID and level before subtracting.
	/// </summary>
	public void removeUnits(TID tid, int unitLevel, int numUnits)
	{
		removeUnits(getFirstUnitPrototypeIndx(tid, unitLevel), numUnits);
	}
	
	public void removeAt(int indx)
	{
		unitPrototypes.RemoveAt(indx);
	}
	
	public bool isUnitPrototypeCompletedAt(int indx)
	{ 
		return unitPrototypes[indx].count == 0;
	}
	
	public void addOrIncUnitPrototype(TID tid, int level, int numUnits)
	{
		int  indx = getFirstUnitPrototypeIndx(tid, level);
		if(indx != -1)
		{
			UnitPrototypeData prototype = unitPrototypes[indx];		
			
			prototype.count += numUnits;
		}
		else
		{
			createAndAddUnitPrototype(tid, level, numUnits);
		}
	}

	/// <summary>
	/// A level of -1 matches any level. Returns -1 when nothing matches.
	/// </summary>
	public int getFirstUnitPrototypeIndx(TID TID, int level=-1)
	{
		if(level == -1)
		{
			for(int i=0, n=unitPrototypes.Count; i<n; ++i)
			{
				if(unitPrototypes[i].tid == TID)
				{
					return i;		
				}		
			}
		}
		else 
		{
			for(int i=0, n=unitPrototypes.Count; i<n; ++i)
			{
				if(unitPrototypes[i].tid == TID && unitPrototypes[i].level == level)
				{
					return i;		
				}		
			}
		}
		return -1;
	}

	public UnitPrototypeData getFirstUnitPrototype(TID TID, int level = -1)
	{
		int indx = getFirstUnitPrototypeIndx(TID, level);
		if(indx != -1)
		{
			return getPrototypeAt(indx);
		}
		return null;
	}

	/// <summary>
	/// An out-of-range index is logged and returns null instead of throwing.
	/// </summary>
	public UnitPrototypeData getPrototypeAt(int indx)
	{
		try
		{
			return unitPrototypes[indx];
		}
		catch(Exception e)
		{
			Debug.Log(e.ToString());
			return null;
		}
	}

	public UnitPrototypeData getLastPrototype()
	{
		if(unitPrototypes.Count > 0)
			return unitPrototypes[unitPrototypes.Count - 1];
		return null;
	}

	public bool isCompleted()
	{
		return unitPrototypes.Count == 0;
	}

	public int getLastIndex()
	{
		return unitPrototypes.Count - 1;
	}

	public int getUnitCount()
	{
		int c = 0;
		for(int i=0; i<unitPrototypes.Count; ++i)
		{
			c+= unitPrototypes[i].count;
		}
		return c;
	}
	
	[Serializable]
	public class UnitPrototypeData
	{
		public TID 	  		tid;
		public int    		level;
		public ObscuredInt  count;
	}

	public List<UnitPrototypeData> getUnitPrototypes()
	{
		return unitPrototypes;
	}
	
	public IIterator getIterator()
	{
		return new UnitProtIterator(unitPrototypes);
	}

	public int getUnitPrototypesCount(){
		return unitPrototypes.Count;
	}

	/// <summary>
	/// True when no group has a positive count, including when the list is empty.
	/// </summary>
	public bool hasZeroUnits()
	{
		for(int i=0; i<unitPrototypes.Count; ++i)
		{
			if(unitPrototypes[i].count > 0)
			{
				return false;
			}
		}
		return true;
	}

	public void clear()
	{
		unitPrototypes.Clear();
	}

	/// <summary>
	/// Iterates in order over the list it was given, and hasNext reads that list's count again on
	/// each call.
	/// </summary>
	public class UnitProtIterator : IIterator
	{
		private IList<UnitPrototypeData> group;
		private int  position;
		
		public UnitProtIterator(IList<UnitPrototypeData> group)
		{
			this.group = group;
			position = 0;
		}
		
		
		public bool hasNext()
		{
			return position < group.Count;
		}
		
		public object next()
		{
			object o = group[position];
			++position;
			return o;
		}
	}

	
	/// <summary>
	/// Sums housing space times count over the groups. For example, three units of space 2 and one
	/// of space 5 give 11.
	/// </summary>
	public int getHousingSpace()
	{
		int housingCount = 0;
		
		IIterator it = getIterator();
		while(it.hasNext()){
			UnitPrototypeData proto = (UnitPrototypeData)it.next();
			TID tid = proto.tid;
			int lvl = proto.level;
			int count = (int)proto.count;
			
			int hs  = UnitModel.getByTID(tid, lvl).HousingSpace;
			
			housingCount += hs * count;
			
		}
		return housingCount;
	}

	internal class UnitPrototypeComp : IComparer<UnitPrototypeData>
	{
		/// <summary>
		/// Orders groups by ascending housing space and breaks ties by TID.
		/// </summary>
		public int Compare( UnitPrototypeData x, UnitPrototypeData y)
		{
		
			UnitModel n1 = UnitModel.getByTID(x.tid, x.level);
			UnitModel n2 = UnitModel.getByTID(y.tid, y.level);

			if(n1.HousingSpace == n2.HousingSpace)
				return n1.TID.CompareTo(n2.TID);
			else
				return n1.HousingSpace >= n2.HousingSpace ? 1:-1;
		}   
	}

	public void sortByHousingSpace()
	{
		unitPrototypes.Sort (new UnitPrototypeComp ());
	}


	/// <summary>
	/// Merges groups with equal TID and level into one, unlike copy.
	/// </summary>
	public UnitProfiles clone(){

		UnitProfiles result = new UnitProfiles();
		for(int i= 0; i < unitPrototypes.Count; ++i){
			result.addUnitsInFirstGroupOfType(unitPrototypes[i].tid, unitPrototypes[i].level, unitPrototypes[i].count);
		}
		return result;
	}

	/// <summary>
	/// Skips null profiles and merges matching groups across all of them.
	/// </summary>
	public static UnitProfiles join(params UnitProfiles[] uph)
	{
		UnitProfiles result = new UnitProfiles();
		for (int i = 0; i < uph.Length; ++i) {
			if(uph[i] == null)continue;

			List<UnitPrototypeData> un = uph [i].getUnitPrototypes ();
			for (int j = 0; j < un.Count; ++j) {
				result.addUnitsInFirstGroupOfType (un[j].tid, un[j].level, un [j].count);
			}
		}

		return result;
	}

}
