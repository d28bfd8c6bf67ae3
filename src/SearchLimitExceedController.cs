/*
 * Counts, per Point key, how many times a search exceeded its limit, and whether a hierarchical
 * path is being processed there. incSearchExceedTimes creates or bumps an entry, and
 * isEntityExceedLimit compares its count. setProcessingBigPath sets the flag and zeroes the count.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public struct SearchInfo
{
	public int timesLimitExceed;
	public bool processingHrchPath;
	
	public void incTimesExceed()
	{
		timesLimitExceed++;
	}
	public void setProcessHrchPath()
	{
		processingHrchPath = true;
	}
	public void resetTimesExceed()
	{
		timesLimitExceed = 0;
	}
}

public class SearchLimitExceedController 
{
	public IDictionary<Point, SearchInfo> searchToEntityInfo; //Follows entity by the cell playing

	public SearchLimitExceedController()
	{
		searchToEntityInfo = new Dictionary<Point, SearchInfo>();
	}
	
	public void incSearchExceedTimes(Point entity)
	{
		if(searchToEntityInfo.ContainsKey(entity))
		{
			// SearchInfo is a struct, so the indexer returns a copy; the changed copy must be
			// written back or the increment is lost.
			SearchInfo existing = searchToEntityInfo[entity];
			existing.incTimesExceed();
			searchToEntityInfo[entity] = existing;
			Debug.Log("INC INC " + searchToEntityInfo[entity].timesLimitExceed);
		}
		else
		{
			SearchInfo info = new SearchInfo();
			info.incTimesExceed();
			searchToEntityInfo.Add(entity, info);
		}
	}
	
	public bool isEntityExceedLimit(Point entity, int limitTimes)
	{
		bool limitExceeded = false;
		if(searchToEntityInfo.ContainsKey(entity))
		{
			// The test is strictly greater, so with limitTimes 3 this turns true on the fourth
			// increment.
			limitExceeded = searchToEntityInfo[entity].timesLimitExceed > limitTimes;
		}
		return limitExceeded;
	}

	public bool isProcessingBigPath(Point entity)
	{
		bool isProcessing = false;
		if(searchToEntityInfo.ContainsKey(entity))
		{
			isProcessing = searchToEntityInfo[entity].processingHrchPath;
		}
		return isProcessing;
	}
	
	public void setProcessingBigPath(Point entity)
	{
		// Only an existing entry is updated; a cell never incremented gets no flag.
		if(searchToEntityInfo.ContainsKey(entity))
		{
			//Just to be save has we test with big numbers
			SearchInfo existing = searchToEntityInfo[entity];
			existing.setProcessHrchPath();
			existing.resetTimesExceed();
			searchToEntityInfo[entity] = existing;
		}
	}
}
