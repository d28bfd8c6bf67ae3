/*
 * Holds one set of stat and status modifiers as public fields, plus the key that identifies the
 * set.
 */
using System;
using System.Xml.Serialization;

[Serializable]
public class AffectPropertiesModel : BaseModel<AffectPropertiesModel>
{
	public String Name;
	public string Group;
	public int Hitpoints;
	public int HitpointsBuilding;
	public int HitpointsMult; //Percentage
	public float Speed;
	public int SpeedMult;
	public float AttackSpeed;
	public int AttackSpeedMult;
	public int AttackDamage;
	public int AttackDamageMult;
	public int DamageMirrorMult;
	public int DamageTakenToHPMult;
	public int DamageReductionMult;
	public int AttackRange;
	public int AttackRangeMult;
	public bool Confuse;
	public bool Stealth;
	public bool Invisible;
	public bool Heal;
	public bool Poison;
	public String Effect;

    /// <summary>
    /// Group takes precedence over Name when Group is not empty. For example, Group "G" with Name
    /// "N" gives "G", and a null Group gives "N", so all sets in one group yield the same key.
    /// </summary>
    public string getNameKey()
    {
        if(!string.IsNullOrEmpty(Group))
        {
            return Group;
        }
        return Name;
    }
}
