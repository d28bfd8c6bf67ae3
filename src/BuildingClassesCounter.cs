/*
 * Keeps a running count of buildings per class key and reports each change through OnItemChanged.
 * Add folds the building's class and air flag into one key, with Defense split into an air and a
 * ground key, and existInBattle uses the same mapping to ask whether a unit's preferred target
 * class is still present.
 */
using System.Collections.Generic;


public class BuildingClassesCounter {

	/// <summary>
	/// Invoked after every Add with the key and its new total; it is not carried over by clone.
	/// </summary>
	public ItemChanged OnItemChanged; 
	public delegate void ItemChanged (string clazz, short count);
	public IDictionary<string, short>buildingClasses;

	public BuildingClassesCounter (){
		buildingClasses = new Dictionary<string, short>();
	}

	public void Add (Building building, short value) {

		// Only the class "Defense" is split by the air flag; any other class is used as its own
		// key.
		string clazz = clazzz(building.buildingModel.BuildingClass, building.buildingModel.AirTargets);

		short count;
		// A missing key leaves count at 0, so the first Add for a class starts from zero, and a
		// negative value lowers the stored total.
		buildingClasses.TryGetValue (clazz, out count);
		count += value;
		buildingClasses[clazz] = count;

		if (OnItemChanged != null)
			OnItemChanged (clazz, count);
	}

	string clazzz (string clazz, bool air){
		string c;
		if (clazz == "Defense") {
			c = air ? "DefenseAir" : "DefenseGround";
		} else {
			c = clazz;
		}

		return c;
	}

	public bool existInBattle (Unit owner) {

		// The first lookup uses the unit's own air preference.
		string clazz = clazzz(owner.unitModel.PreferedTargetBuildingClass, owner.unitModel.PreferedTargetAir);
		short count;
		buildingClasses.TryGetValue (clazz, out count);

		// A ground-preferring unit also counts the air key. For "Defense" this sums DefenseGround
		// and DefenseAir; for any other class both lookups hit the same key and the total is
		// doubled, which does not change the greater-than-zero result.
		if (!owner.unitModel.PreferedTargetAir) {
			clazz = clazzz(owner.unitModel.PreferedTargetBuildingClass, !owner.unitModel.PreferedTargetAir);
			short additionalCount = 0;
			buildingClasses.TryGetValue (clazz, out additionalCount);
			count += additionalCount;
		}

		return count > 0;
	}



	public void clear () {
		buildingClasses.Clear ();
	}
	
	public BuildingClassesCounter clone (){
		// Copies the counts into a new dictionary so the two counters change independently; the
		// new object has no OnItemChanged handler.
		return new BuildingClassesCounter{
			buildingClasses = new Dictionary<string, short>(buildingClasses)
		};
	}

}
