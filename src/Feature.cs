using UnityEngine; 
/// <summary>
/// this class exposed the main features of bot which is health, distance to item and what weapon he carries
/// </summary>
public class Feature
{

  public Feature(){}
	public static float getHealth(Unit unit)
	{
		return 1f;
	}

	/////////////////////////////////////////////////////////////////////////////
	//     returns a float between 0 and 1 representing the desirability of
	//     having a full health of the specified type based on the distance to
	//     the nearest item
	//
	/////////////////////////////////////////////////////////////////////////////
	public static float getDistanceToItem(Unit bot, ObjectEnumerations itemType)
	{
        float value = 1f;
        //if the distance is negative (no item found) the result is 1,
        //which callers treat as "item location unknown"

        if (value < 0) return 1;
		
		//normalize the distance. (Assumes an arbitary max distance of 500cm)
		value = Mathf.Clamp(value, 50, 500);
		return value / 500;
	}

	public static float getIndividualWeaponStrength(Unit bot, ObjectEnumerations weaponType)
	{

		return 1f;
	}
	
	public static float getTotalWeaponStrength(Unit bot)
	{

		return 1f;
	}

	private double getMaxRoundsBotCanCarryForWeapon(int WeaponType)
	{

		return 1d;
	}


}
