/*
 * Describes a unit transformation: the target unit name and level, a float duration and a maximum
 * unit count.
 */
using System;

public interface IUnitTransform
{
	String getUnitName();
	
	int getUnitLevel();
	
	float getTransfDuration();
	
	int getMaxUnits();
}
