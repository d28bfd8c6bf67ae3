/*
 * Read-only contract describing one level of a game object: names and TIDs, level fields such as
 * getTHLevel and getUsageLevel, two resource costs and upgrade costs, production, hit points,
 * housing space, export names, block and total size, timings, ranges, combat stats, UI sprites and
 * mind-controller flags. Level navigation returns further ICommonModel instances, so callers can
 * move from one model to the next, the last, or any given level.
 */
using System;
using UnityEngine;

public interface ICommonModel
{
	String getName ();

	String getNameTID ();

	TID getTID ();
	
	String getDescription ();

	int getLevel ();
	
	int getTHLevel ();
	
	int getUsageLevel ();

	int getTHNextLevel ();

	int getAttackStationLevelReq ();

	EResource getResourceCost ();

	EResource getResourceCost2 ();
	
	String getResourceCostStr();

	EResource getResourceProduced ();

	EResource getManaResource ();

	String getBuildResource ();

	String getBuildResource2 ();
	
	int getResourcePerHour ();
	
	int getCost ();
	
	int getCost2 ();
	
	int getUpgradeCost ();
	
	int getUpgradeCost2 ();

	int getHitPoints ();

	int getHousingSpace ();

	int getTrapHousingSpace ();

	String getExportNameBase ();

	String getExportName ();

	String getExportNameDestroyed ();

	Point getBlockSize ();

	Point getTotalSize ();

	int getTotalUpgradeInSec ();
	
	/// <summary>
	/// Overload that takes an explicit level, unlike the parameterless form above.
	/// </summary>
	int getTotalUpgradeInSec (int level);

	int getTotalRemoveInSec ();

	int getConstructionXP ();

	ICommonModel getNextLevel ();
	
	ICommonModel getCMLevel (int level);

	ICommonModel getLastLevel ();
	
	int getMinRange ();

	int getMaxRange ();
	
	bool isPassable ();
	
	float getAttackSpeed();
	
	float getDamage();
	
	float getDuration();
	
	int getCardsReq();
	
	UnityEngine.Sprite getUIBigSprite();
	
	UnityEngine.Sprite getUISprite();
	
	bool detectedByMindController ();
	
	bool convertibleByMindController ();
	
	TID getTIDType ();
	
	int getEnergyTimeSec ();
}
