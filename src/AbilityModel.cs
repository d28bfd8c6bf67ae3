/*
 * Holds one ability's settings as public fields and exposes some of them through accessor methods.
 * The IUnitTransform methods read the spawn fields, so a transform uses the same unit name, level,
 * duration and unit cap as a spawn. meetsCondition is the only method that reads
 * PreferedTargetClass. The remaining methods return single fields unchanged, so assigning a public
 * field directly changes what they return.
 */
using System;
using UnityEngine;

[Serializable]
public class AbilityModel : BaseModel<AbilityModel>, IAffectProps, IUnitTransform
{
	public String Name;
	public bool AttachToParent;
	public int Radius;
	public bool Self;
	public bool Childs;
	public bool Target;
	public float BuffTime;
	public float BufftimeTargetPerSec;
	public float StartDelay;
	public float DurationActive;
	public float TriggerTargetPerSec;
	public bool Shared;
	public bool Transform;
	public String SpawnUnit;
	public int SpawnUnitLevel;
	public String SpawnUnit2;
	public int SpawnUnitLevel2;
	public float SpawnUnitDuration;
	public float SpawnUnitInterval;
	public bool SpawnUnitFixedPos;
	public float ReviveSec;
	public int SpawnMaxUnits;
	public int SpawnMaxAlive;
	public String AffectProperties;
	public bool ResetAffectPropsOnBuffFinish;
	public bool AdditiveAffectProps;
	public int ApplyEveryAttempt;
	public float Delay;
	public String Projectile;
	public bool AttachProjectileBehaviour;
	public bool OverrideProjectile;
	public bool Revive;
	public bool ApplyOnlyOnce;
	public String AbilityClass;
	public String AbilityClassTarget;
	public float ActionByAbilityTime;
	public float ActionAbilityTargetPerSec;

	public String HitEffect;
	public String ApplyEffect;
	public String StartEffect;
	public String EndEffect;
	public String UnitSpawnStartEffect;

	public bool AffectEntityChild;

	//targets

	public bool TargetsAttacker;
	public bool TargetsDefender;

	public bool TargetUnits;
	public bool TargetBuildings;
	public bool TargetsTraps;
	public bool TargetsDeadCharacters;

	public bool AirTargets;
	public bool GroundTargets;

	public int PreferedTargetDamageMod;
	public String PreferedTargetClass;
	public bool OnlyPreferedTarget;

    /// <summary>
    /// These explicit interface implementations can only be called through an IUnitTransform
    /// reference. The transform duration comes from SpawnUnitDuration, and the unit cap comes from
    /// SpawnMaxUnits rather than SpawnMaxAlive.
    /// </summary>
    string IUnitTransform.getUnitName()
    {
        return SpawnUnit;
    }

    int IUnitTransform.getUnitLevel()
    {
        return SpawnUnitLevel;
    }

    float IUnitTransform.getTransfDuration()
    {
        return SpawnUnitDuration;
    }

    int IUnitTransform.getMaxUnits()
    {
        return SpawnMaxUnits;
    }

    /// <summary>
    /// A null or empty PreferedTargetClass matches every class. Otherwise the comparison is exact
    /// and case-sensitive, so with "Tower" set, "tower" returns false.
    /// </summary>
    public bool meetsCondition(string affectEntityClass)
	{
		return string.IsNullOrEmpty(PreferedTargetClass) || PreferedTargetClass == affectEntityClass;
	}
	
	/// <summary>
	/// Each accessor below returns its matching flag or timing field as stored, with no defaulting
	/// or clamping.
	/// </summary>
	public bool applyOnce() {
		return ApplyOnlyOnce;
    }

    public bool additiveAffectProps() {
        return AdditiveAffectProps;
    }

    public bool resetPropsOnFinish() {
        return ResetAffectPropsOnBuffFinish;
    }

    public float getDelay() {
        return Delay;
    }

    public float getBuffTime() {
        return BuffTime;
    }

    public float getBufftimeTargetPerSec() {
        return BufftimeTargetPerSec;
    }

    public bool IsPreferedTarget(string name) { return false; }
    public int PreferedTargetMult() { return 1; }
}
