/*
 * Fills one row of an info or upgrade panel: an icon, a label, a stat's current value and, while
 * upgrading, its signed change at the next level. A caller runs init once to cache the row's child
 * components, then calls updateData with a field type and a model. updateData reads the stat from
 * the model, or from ability, affect-property and unit records it fetches by name, formats it and
 * hands the strings to setData. setData gets the icon through setImage, which maps field types to
 * sprite names with getNameImageFromEIndoDataField, and writes every cached element. Unit-spawning
 * field types also wire InfoButton to a dialog.
 */
using UnityEngine;

using TMPro;
using System;

using UnityEngine.UI;
using UnityEngine.Events;
#pragma warning disable CS0108
#pragma warning disable CS0618
/// <summary>
/// Between calls a row keeps only its cached component references. Every updateData call rewrites
/// the icon, label, value and upgrade text, so one row can be reused for another field type or
/// model. InfoButton is the exception: only the unit-spawn field types touch it, enabling it and
/// replacing its listeners, and other types leave it as an earlier call set it.
/// </summary>
public class GUIInfoDataField : MonoBehaviour {


    /// <summary>
    /// Label of the row. setData fills it from the field type's word key and clears it for
    /// EMPTY_SPACE.
    /// </summary>
    TextMeshProUGUI _fieldText;
    /// <summary>
    /// Current value as formatted by updateData, including any "%" or "s" suffix.
    /// </summary>
    TextMeshProUGUI _fieldAmount;
    /// <summary>
    /// Signed next-level change shown beside the value. It sits under FieldAmount in the hierarchy
    /// and stays blank when there is no change to show.
    /// </summary>
    TextMeshProUGUI _fieldUpgradeAmount;

    /// <summary>
    /// Icon of the row. setData disables it for EMPTY_SPACE and enables it again for every other
    /// type.
    /// </summary>
    Image _fieldImage;

    /// <summary>
    /// init does not look this up, so it has to be assigned from outside before a unit-spawn field
    /// type is shown. updateData dereferences it for those types only.
    /// </summary>
    public Button InfoButton;




    /// <summary>
    /// Caches the row's child components by their paths under this transform. It must run before
    /// updateData or setData, which use the cached fields without checks. A missing child makes
    /// transform.Find return null, so the chained GetComponent call throws here rather than later.
    /// </summary>
    public void init() {
        _fieldText = transform.Find("FieldText").GetComponent<TextMeshProUGUI>();
        _fieldAmount = transform.Find("FieldAmount").GetComponent<TextMeshProUGUI>();
        // The upgrade text is a grandchild reached through the FieldAmount path, so moving it
        // elsewhere in the hierarchy breaks this lookup.
        _fieldUpgradeAmount = transform.Find("FieldAmount/FieldUpgradeAmount").GetComponent<TextMeshProUGUI>();


        _fieldImage = transform.Find("FieldImage").GetComponent<Image>();
    }


    /// <summary>
    /// Computes the display strings for one stat of model and sends them to setData. When
    /// isUpgrading is true it also reads the same stat from the next level into dataFloatUpgrade
    /// and turns the difference into upgrade text; when false that text is dropped at the end even
    /// if it was computed. Many cases cast model to the concrete type the field belongs to, so a
    /// field type that does not match the model throws a NullReferenceException or
    /// InvalidCastException instead of showing a blank row.
    /// </summary>
    public void updateData(EINFO_DATA_FIELD type, ICommonModel model, bool isUpgrading = false) {
        // Only ENERGY_TIME_SEC clears this, because it builds its own upgrade text. Clearing it
        // stops the shared difference step after the switch from overwriting that text.
        bool showCurrentData = true;
        ICommonModel nextModelLevel;
        // Picks the level to compare against: the next level while model is below its last level,
        // otherwise model itself. At the last level every difference computed from nextModelLevel
        // is therefore zero, and no upgrade text appears.
        if (model.getLevel() < model.getLastLevel().getLevel()) {
            nextModelLevel = model.getNextLevel();

            // Units and spells at level 1 whose research level for their TID is zero or below also
            // compare against themselves, so an item that has not been researched shows no gain.
            // Cases that call model.getNextLevel() directly, instead of using nextModelLevel, are
            // not affected by this substitution.
            if (TIDExtensions.isUnit(model.getTID()) || TIDExtensions.isSpellTid(model.getTID())) {
                if (model.getLevel() == 1) {
                    int researchLevel = Singleton<DataPersistent>.Instance.getMainPlayer().getResearchInfo().getLevel(model.getTID());
                    if (researchLevel <= 0) {
                        nextModelLevel = model;
                    }
                }
            }


        } else {
            nextModelLevel = model;
        }





        // dataField is the value text and dataFloat the current number. dataFloatProgress is the
        // upgrade text, dataFloatUpgrade the next-level number, and dataPercentileChar a unit
        // suffix appended to both texts.
        string dataField = string.Empty;
        float dataFloat = 0;
        string dataFloatProgress = string.Empty;
        // Zero also means "no upgrade value". The shared step after the switch skips any field
        // whose next-level number is 0, including a real drop to zero.
        float dataFloatUpgrade = 0;
        string dataPercentileChar = string.Empty;

        // Each case fills dataFloat and dataField from the current model and, only when
        // isUpgrading, fills dataFloatUpgrade from the next level. Field types without a case
        // here, such as TRAINING_COST or TRAINING_TIME, leave both strings empty but still get a
        // label and icon from setData.
        switch (type) {
            // Hit points come from the common getter, so this applies to every ICommonModel
            // without a cast.
            case EINFO_DATA_FIELD.HP:
                dataFloat = model.getHitPoints();
                dataField = dataFloat.ToString();
                if (isUpgrading) {
                    dataFloatUpgrade = nextModelLevel.getHitPoints();
                }
                break;
            case EINFO_DATA_FIELD.DMG:
                // A single-unit spell shows the damage per second of the unit it summons, fetched
                // by the spell's Unit name and UnitLevel. Any other spell falls through to the
                // generic damage below.
                if (model is SpellModel) {
                    var m = model as SpellModel;
                    if (m.TID == TID.TID_SPELL_SINGLE_UNIT) {
                        var um = BaseModel<UnitModel>.FindByName(m.Unit, m.UnitLevel);
                        // Floored to a whole number: damage 12.5 with attack speed 1.5 gives
                        // 18.75, shown as 18.
                        dataFloat = Mathf.FloorToInt(um.getDamage() * um.getAttackSpeed());
                        dataField = dataFloat.ToString();
                        if (isUpgrading) {
                            // The upgrade value comes from model.getNextLevel(), not from
                            // nextModelLevel, followed by the next level's own unit record.
                            m = model.getNextLevel() as SpellModel;
                            um = BaseModel<UnitModel>.FindByName(m.Unit, m.UnitLevel);
                            dataFloatUpgrade = Mathf.FloorToInt(um.getDamage() * um.getAttackSpeed());
                        }
                        // This break leaves the whole DMG case, skipping the generic calculation
                        // and the tower overrides below.
                        break;
                    }

                }





                // Generic damage per second is damage times attack speed, e.g. 20 × 0.5 = 10.
                // Unlike the spell branch above, it is not rounded.
                dataFloat = model.getDamage() * model.getAttackSpeed();
                dataField = dataFloat.ToString();
                if (isUpgrading) {
                    dataFloatUpgrade = nextModelLevel.getDamage() * nextModelLevel.getAttackSpeed();
                }

                // For the ice beam tower, the BuildingModel's Damage and AttackSpeed fields
                // replace the getter values, at both the current and the next level.
                if (model.getTID() == TID.TID_BUILDING_ICE_BEAM_TOWER) {
                    BuildingModel bm = (BuildingModel)model;
                    dataFloat = bm.Damage * bm.AttackSpeed;
                    dataField = dataFloat.ToString();
                    if (isUpgrading) {
                        bm = (BuildingModel)bm.getNextLevel();
                        dataFloatUpgrade = bm.Damage * bm.AttackSpeed;
                    }
                }

                // The mana charge tower appends a second figure after a dash. That figure is the
                // damage per second, scaled by ManaChargeExponentialBaseDmg raised to
                // ManaChargeMaxPhases − 1 and truncated to int. Example: damage 10 and attack
                // speed 2 give 20; base 1.5 with 3 phases gives 20 × 2.25 = 45, so the text reads
                // "20-45". dataFloat keeps only the first figure, so the difference step compares
                // that one.
                if (model.getTID() == TID.TID_BUILDING_MANA_CHARGE_TOWER) {
                    BuildingModel buildingModel = model as BuildingModel;
                    int spell_cast_mana_cost = (int)(buildingModel.getDamage() * buildingModel.getAttackSpeed() * Mathf.Pow(buildingModel.ManaChargeExponentialBaseDmg, buildingModel.ManaChargeMaxPhases - 1));
                    dataField = dataFloat.ToString() + "-" + spell_cast_mana_cost;
                }
                break;
            // Total damage a spell deals to a building over its active time. Triggers per second
            // times active duration gives the number of triggers. Each trigger applies
            // HitpointsBuilding from the level 1 affect-properties record named by the spell. The
            // result is negated, so a negative hit-point change reads as positive damage.
            case EINFO_DATA_FIELD.DMG_BUILDING:
                SpellModel sm = model as SpellModel;
                string abilitySm = sm.AffectProperties;
                AffectPropertiesModel apmb = BaseModel<AffectPropertiesModel>.FindByName(abilitySm, 1);
                // Example: 2 triggers per second for 5 seconds is 10 triggers; with
                // HitpointsBuilding −30 the shown value is 300.
                float totalDmg = sm.TriggerTargetPerSec * sm.DurationActive;
                dataFloat = -totalDmg * apmb.HitpointsBuilding;
                dataField = dataFloat.ToString();
                if (isUpgrading) {
                    // The upgrade repeats the whole chain on the next level, because the
                    // affect-properties name is read from that level as well.
                    sm = sm.getNextLevel() as SpellModel;
                    abilitySm = sm.AffectProperties;
                    apmb = BaseModel<AffectPropertiesModel>.FindByName(abilitySm, 1);
                    totalDmg = sm.TriggerTargetPerSec * sm.DurationActive;
                    dataFloatUpgrade = -totalDmg * apmb.HitpointsBuilding;
                }
                break;
            // Same as DMG_BUILDING, with PreferedTargetDamageMod as an extra factor. With 10
            // triggers, a mod of 3 and HitpointsBuilding −30, the value is 900.
            case EINFO_DATA_FIELD.DMG_BUILDING_WALL:
                SpellModel smd = model as SpellModel;
                string abilitySmd = smd.AffectProperties;
                AffectPropertiesModel apmbd = BaseModel<AffectPropertiesModel>.FindByName(abilitySmd, 1);
                float totalDmgd = smd.TriggerTargetPerSec * smd.DurationActive * smd.PreferedTargetDamageMod;
                dataFloat = -totalDmgd * apmbd.HitpointsBuilding;
                dataField = dataFloat.ToString();
                if (isUpgrading) {
                    smd = smd.getNextLevel() as SpellModel;
                    abilitySmd = smd.AffectProperties;
                    apmbd = BaseModel<AffectPropertiesModel>.FindByName(abilitySmd, 1);
                    totalDmgd = smd.TriggerTargetPerSec * smd.DurationActive * smd.PreferedTargetDamageMod;
                    dataFloatUpgrade = -totalDmgd * apmbd.HitpointsBuilding;
                }
                break;
            // Follows the unit's OnSpawn ability to its affect-properties record and shows
            // AttackDamageMult as a percentage. The direct cast throws InvalidCastException unless
            // model is a UnitModel.
            case EINFO_DATA_FIELD.CHARGE_DAMAGE_MULTIPLIER:
                dataPercentileChar = "%";
                UnitModel um2 = (UnitModel)model;
                AbilityModel ab2 = BaseModel<AbilityModel>.FindByName(um2.OnSpawn, 1);
                AffectPropertiesModel ap2 = BaseModel<AffectPropertiesModel>.FindByName(ab2.AffectProperties, 1);
                dataFloat = ap2.AttackDamageMult;
                dataField = dataFloat.ToString();
                if (isUpgrading) {
                    um2 = (UnitModel)model.getNextLevel();
                    ab2 = BaseModel<AbilityModel>.FindByName(um2.OnSpawn, 1);
                    ap2 = BaseModel<AffectPropertiesModel>.FindByName(ab2.AffectProperties, 1);
                    dataFloatUpgrade = ap2.AttackDamageMult;

                }
                break;
            // Shows the AttackDamageMult of the spell's affect-properties record with a "%"
            // suffix. model must be a SpellModel.
            case EINFO_DATA_FIELD.ATTACK_MULTIPLIER:
                SpellModel sm3 = model as SpellModel;
                string abilitySm3 = sm3.AffectProperties;
                AffectPropertiesModel apmb3 = BaseModel<AffectPropertiesModel>.FindByName(abilitySm3, 1);
                dataFloat = apmb3.AttackDamageMult;
                dataField = dataFloat.ToString();
                dataPercentileChar = "%";
                if (isUpgrading) {
                    sm3 = sm3.getNextLevel() as SpellModel;
                    abilitySm3 = sm3.AffectProperties;
                    apmb3 = BaseModel<AffectPropertiesModel>.FindByName(abilitySm3, 1);
                    dataFloatUpgrade = apmb3.AttackDamageMult;
                }
                break;

            // Shows the spell's own HousingSpace, explicitly without a suffix.
            case EINFO_DATA_FIELD.RESURRECTION_HOUSING_SPACE:
                SpellModel sm4 = model as SpellModel;

                dataFloat = sm4.HousingSpace;
                dataField = dataFloat.ToString();
                dataPercentileChar = string.Empty;
                if (isUpgrading) {
                    sm4 = sm4.getNextLevel() as SpellModel;
                    dataFloatUpgrade = sm4.HousingSpace;

                }
                break;
            // Unit models show their own Damage. Spells show the Damage of the unit they name by
            // Unit and UnitLevel. Any other model type leaves the row empty.
            case EINFO_DATA_FIELD.DIE_DMG:
                var u = model as UnitModel;
                if (u != null) {

                    dataFloat = u.Damage;
                    dataField = dataFloat.ToString();
                    if (isUpgrading) {
                        dataFloatUpgrade = (nextModelLevel as UnitModel).Damage;
                    }
                } else {
                    var sm5 = model as SpellModel;
                    if (sm5 != null) {
                        dataFloat = BaseModel<UnitModel>.FindByName(sm5.Unit, sm5.UnitLevel).Damage;
                        dataField = dataFloat.ToString();
                        if (isUpgrading) {
                            dataFloatUpgrade = BaseModel<UnitModel>.FindByName((nextModelLevel as SpellModel).Unit, (sm5.getNextLevel() as SpellModel).UnitLevel).Damage;
                        }
                    }
                }


            break;

            // Housing space through the common getter, for any model type.
            case EINFO_DATA_FIELD.SIZE:
                    dataFloat = model.getHousingSpace();
                    dataField = dataFloat.ToString();
                    if (isUpgrading) {
                        dataFloatUpgrade = nextModelLevel.getHousingSpace();
                    }
                    break;
                // As in DMG, a single-unit spell shows the range of its summoned unit and breaks
                // out early. Every other model uses its own getMaxRange.
                case EINFO_DATA_FIELD.RANGE:
                    if (model is SpellModel) {
                        SpellModel sm5 = model as SpellModel;
                        if (sm5.TID == TID.TID_SPELL_SINGLE_UNIT) {
                            UnitModel um5 = BaseModel<UnitModel>.FindByName(sm5.Unit, sm5.UnitLevel);
                            dataFloat = um5.getMaxRange();
                            dataField = dataFloat.ToString();
                            if (isUpgrading) {
                                sm5 = model.getNextLevel() as SpellModel;
                                um5 = BaseModel<UnitModel>.FindByName(sm5.Unit, sm5.UnitLevel);
                                dataFloatUpgrade = um5.getMaxRange();
                            }
                            break;
                        }

                    }

                    dataFloat = model.getMaxRange();
                    dataField = dataFloat.ToString();
                    if (isUpgrading) {
                        dataFloatUpgrade = nextModelLevel.getMaxRange();
                    }
                    break;
                // Text only, so dataFloat stays 0 and no upgrade text is produced. An empty
                // preferred target is shown as "any". A model that is neither a UnitModel nor a
                // SpellModel leaves the value blank.
                case EINFO_DATA_FIELD.FAVORITE_TARGET:
                    if (model is UnitModel) {
                        // The fairy healer always shows the fixed word "Units", whatever its
                        // preferred building class.
                        if (model.getTID() == TID.TID_FAIRY_HEALER) {
                            string favoriteTargetFairy = (model as UnitModel).PreferedTargetBuildingClass.ToString();
                            dataField = "Units";
                        } else {
                            string favoriteTarget = (model as UnitModel).PreferedTargetBuildingClass.ToString();
                            dataField = string.IsNullOrEmpty(favoriteTarget) ? "any" : favoriteTarget;
                        }
                    }

                    if (model is SpellModel) {
                        string favoriteTarget = (model as SpellModel).PreferedTargetClass.ToString();
                        dataField = string.IsNullOrEmpty(favoriteTarget) ? "any" : favoriteTarget;
                    }

                    break;
                // Units show their own Speed; spells show the Speed of the unit they name. The
                // spell branch reads the next level through model.getNextLevel().
                case EINFO_DATA_FIELD.MOVEMENT_SPEED:
                    if (model is UnitModel) {
                        dataFloat = (model as UnitModel).Speed;
                        dataField = dataFloat.ToString();
                        if (isUpgrading) {
                            dataFloatUpgrade = (nextModelLevel as UnitModel).Speed;
                        }
                    }
                    if (model is SpellModel) {
                        SpellModel sModel = model as SpellModel;
                        UnitModel um3 = BaseModel<UnitModel>.FindByName(sModel.Unit, sModel.UnitLevel);

                        dataFloat = um3.Speed;
                        dataField = dataFloat.ToString();
                        if (isUpgrading) {

                            sModel = model.getNextLevel() as SpellModel;
                            um3 = BaseModel<UnitModel>.FindByName(sModel.Unit, sModel.UnitLevel);
                            dataFloatUpgrade = um3.Speed;
                        }
                    }
                    break;
                // Reads the same getMaxRange value as RANGE; only the label and icon differ.
                case EINFO_DATA_FIELD.RADIUS:
                    dataFloat = model.getMaxRange();
                    dataField = dataFloat.ToString();
                    if (isUpgrading) {
                        dataFloatUpgrade = nextModelLevel.getMaxRange();
                    }
                    break;
                // Requires a SpellModel. For other types the as-cast gives null and the member
                // access throws.
                case EINFO_DATA_FIELD.MANA_COST:
                    dataFloat = (model as SpellModel).ManaCost;
                    dataField = dataFloat.ToString();
                    if (isUpgrading) {
                        dataFloatUpgrade = (nextModelLevel as SpellModel).ManaCost;
                    }
                    break;

                // Shows the energy time with a leading plus, formatted by TimeUtils.getTimeString.
                // No suffix is set, so the text stays as formatted.
                case EINFO_DATA_FIELD.ENERGY_TIME_SEC:
                    dataFloat = model.getEnergyTimeSec();
                    dataField = "+" + TimeUtils.getTimeString((double)dataFloat);
                    if (isUpgrading) {
                        // Here the upgrade number is the gain itself, not the next-level total.
                        // Example: 3600 now and 5400 next gives 1800, shown as "+" followed by the
                        // formatted 1800. A gain of zero or less leaves the upgrade text empty.
                        dataFloatUpgrade = nextModelLevel.getEnergyTimeSec() - dataFloat;
                        dataFloatProgress = string.Empty;
                        if (dataFloatUpgrade > 0) {
                            dataFloatProgress = "+" + TimeUtils.getTimeString((double)dataFloatUpgrade);
                        }
                        // Stops the shared difference step, which would otherwise subtract
                        // dataFloat from a value that is already a difference.
                        showCurrentData = false;
                    }
                    break;

                // Spells show Hitpoints from their affect-properties record. Units without an
                // AffectProperties name show Projectile2Damage. Units with one show Hitpoints
                // divided by TriggerPerSec.
                case EINFO_DATA_FIELD.HEAL_PER_SEC:
                    var smh = model as SpellModel;
                    if (smh != null) {
                        AffectPropertiesModel am = BaseModel<AffectPropertiesModel>.FindByName(smh.AffectProperties, 1);
                        dataFloat = am.Hitpoints;
                        dataField = dataFloat.ToString();
                        if (isUpgrading) {
                            am = BaseModel<AffectPropertiesModel>.FindByName((nextModelLevel as SpellModel).AffectProperties, 1);
                            dataFloatUpgrade = am.Hitpoints;
                        }
                    } else {

                        var umh = model as UnitModel;
                        if (umh != null) {
                            // Compares with string.Empty, so only an empty name takes this branch;
                            // a null name goes on to the lookup.
                            if (umh.AffectProperties == string.Empty) {
                                dataFloat = umh.Projectile2Damage;
                                dataField = dataFloat.ToString();
                                if (isUpgrading) {
                                    // For units, the next level comes from getBMNextLevel with the
                                    // unit's TID, not from nextModelLevel.
                                    dataFloatUpgrade = umh.getBMNextLevel(umh.TID).Projectile2Damage;
                                }
                            } else {
                                AffectPropertiesModel am = BaseModel<AffectPropertiesModel>.FindByName(umh.AffectProperties, 1);
                                // Example: Hitpoints 40 with TriggerPerSec 0.5 gives 80. Float
                                // division means a TriggerPerSec of 0 yields infinity or NaN
                                // instead of throwing.
                                dataFloat = (am.Hitpoints / umh.TriggerPerSec);
                                dataField = dataFloat.ToString();
                                if (isUpgrading) {
                                    am = BaseModel<AffectPropertiesModel>.FindByName(umh.getBMNextLevel(umh.TID).AffectProperties, 1);
                                    dataFloatUpgrade = (am.Hitpoints / umh.getBMNextLevel(umh.TID).TriggerPerSec);
                                }
                            }
                        }
                    }

                    break;

                // When getDuration returns 0, falls back to the spell's BuffTime, separately for
                // the current and the next level. It always appends "s", even when the model is
                // not a spell.
                case EINFO_DATA_FIELD.DURATION:
                    dataFloat = model.getDuration();
                    if (dataFloat == 0) {
                        var sm2 = model as SpellModel;
                        if (sm2 != null) {
                            dataFloat = sm2.BuffTime;
                        }
                    }
                    dataField = dataFloat.ToString();
                    if (isUpgrading) {
                        dataFloatUpgrade = nextModelLevel.getDuration();
                        if (dataFloatUpgrade == 0) {
                            var sm2 = nextModelLevel as SpellModel;
                            if (sm2 != null) {
                                dataFloatUpgrade = sm2.BuffTime;
                            }
                        }
                    }
                    dataPercentileChar = "s";
                    break;

                // Spells show BuffTime and units show Duration, both with "s". Any other model
                // type leaves the row empty and without a suffix.
                case EINFO_DATA_FIELD.BUFF_DURATION:
                    var smb = model as SpellModel;
                    if (smb != null) {
                        dataFloat = smb.BuffTime;
                        dataField = dataFloat.ToString();
                        if (isUpgrading) {
                            dataFloatUpgrade = (nextModelLevel as SpellModel).BuffTime;
                        }
                        dataPercentileChar = "s";
                    } else {
                        var umb = model as UnitModel;
                        if (umb != null) {

                            dataFloat = umb.Duration;
                            dataField = dataFloat.ToString();
                            if (isUpgrading) {
                                dataFloatUpgrade = (nextModelLevel as UnitModel).Duration;
                            }
                            dataPercentileChar = "s";
                        }
                    }
                    break;

                // Requires a SpellModel; shows MaxUnits, with the next level cast the same way.
                case EINFO_DATA_FIELD.NUMBER_UNITS:
                    dataFloat = (model as SpellModel).MaxUnits;
                    dataField = dataFloat.ToString();
                    if (isUpgrading) {
                        dataFloatUpgrade = (nextModelLevel as SpellModel).MaxUnits;
                    }
                    break;



                // Spells show DamageReductionMult and units show AttackDamageMult from their
                // affect-properties record, both as a percentage. Other model types leave the row
                // empty.
                case EINFO_DATA_FIELD.DAMAGE_INCREASE:
                    var ssm2 = model as SpellModel;
                    if (ssm2 != null) {
                        AffectPropertiesModel am2 = BaseModel<AffectPropertiesModel>.FindByName(ssm2.AffectProperties, 1);
                        dataFloat = am2.DamageReductionMult;
                        dataPercentileChar = "%";
                        dataField = dataFloat.ToString();
                        if (isUpgrading) {
                            am2 = BaseModel<AffectPropertiesModel>.FindByName((nextModelLevel as SpellModel).AffectProperties, 1);
                            dataFloatUpgrade = am2.DamageReductionMult;
                        }
                    } else {
                        var umdi = model as UnitModel;
                        if (umdi != null) {
                            var am2 = BaseModel<AffectPropertiesModel>.FindByName(umdi.AffectProperties, 1);
                            dataFloat = am2.AttackDamageMult;
                            dataPercentileChar = "%";
                            dataField = dataFloat.ToString();
                            if (isUpgrading) {
                                am2 = BaseModel<AffectPropertiesModel>.FindByName((nextModelLevel as UnitModel).AffectProperties, 1);
                                dataFloatUpgrade = am2.AttackDamageMult;
                            }
                        }

                    }
                    break;
                // Requires a SpellModel; shows the DamageReductionMult of its affect-properties
                // record as a percentage.
                case EINFO_DATA_FIELD.DAMAGE_TAKEN_DECREASE:
                    var ssm3 = model as SpellModel;
                    AffectPropertiesModel am3 = BaseModel<AffectPropertiesModel>.FindByName(ssm3.AffectProperties, 1);
                    dataFloat = am3.DamageReductionMult;
                    dataPercentileChar = "%";
                    dataField = dataFloat.ToString();
                    if (isUpgrading) {
                        ssm3 = nextModelLevel as SpellModel;
                        am3 = BaseModel<AffectPropertiesModel>.FindByName(ssm3.AffectProperties, 1);
                        dataFloatUpgrade = am3.DamageReductionMult;
                    }
                    break;
                // Only spells are handled here; for any other model the row stays empty.
                case EINFO_DATA_FIELD.SPEED_INCREASE:
                    var ssm4 = model as SpellModel;
                    if (ssm4 != null) {
                        ssm4 = model as SpellModel;
                        // am3 is the variable declared in DAMAGE_TAKEN_DECREASE. All sections of a
                        // C# switch share one scope, and am3 is assigned here before any read.
                        am3 = BaseModel<AffectPropertiesModel>.FindByName(ssm4.AffectProperties, 1);
                        dataFloat = am3.SpeedMult;
                        dataPercentileChar = "%";
                        dataField = dataFloat.ToString();
                        if (isUpgrading) {
                            ssm4 = nextModelLevel as SpellModel;
                            am3 = BaseModel<AffectPropertiesModel>.FindByName(ssm4.AffectProperties, 1);
                            dataFloatUpgrade = am3.SpeedMult;
                        }
                    }
                    break;
                // Buildings only. Shows the Damage field directly, not damage per second.
                case EINFO_DATA_FIELD.EXPLOSION_DAMAGE:
                    var bm5 = model as BuildingModel;
                    if (bm5 != null) {
                        dataFloat = bm5.Damage;
                        dataPercentileChar = string.Empty;
                        dataField = dataFloat.ToString();
                        if (isUpgrading) {
                            dataFloatUpgrade = (nextModelLevel as BuildingModel).Damage;
                        }
                    }
                    break;

                // Buildings only. Shows NumDeploysToActivate from the building record.
                case EINFO_DATA_FIELD.DOOM_TOWER_INPUT_ACTIVATION:
                    var bm6 = model as BuildingModel;
                    if (bm6 != null) {
                        dataFloat = bm6.NumDeploysToActivate;
                        dataPercentileChar = string.Empty;
                        dataField = dataFloat.ToString();
                        if (isUpgrading) {
                            dataFloatUpgrade = (nextModelLevel as BuildingModel).NumDeploysToActivate;
                        }
                    }
                    break;
                // Spells show the AttackSpeedMult of their affect-properties record; buildings
                // show BoosterTowerInc. Both get "%".
                case EINFO_DATA_FIELD.ATTACK_SPEED_INCREASE:
                    var ssm5 = model as SpellModel;
                    if (ssm5 != null) {

                        AffectPropertiesModel am5 = BaseModel<AffectPropertiesModel>.FindByName(ssm5.AffectProperties, 1);
                        dataFloat = am5.AttackSpeedMult;
                        dataPercentileChar = "%";
                        dataField = dataFloat.ToString();
                        if (isUpgrading) {
                            ssm5 = nextModelLevel as SpellModel;
                            am5 = BaseModel<AffectPropertiesModel>.FindByName(ssm5.AffectProperties, 1);
                            dataFloatUpgrade = am5.AttackSpeedMult;
                        }
                    } else {
                        var bm7 = model as BuildingModel;
                        if (bm7 != null) {
                            dataFloat = bm7.BoosterTowerInc;
                            dataPercentileChar = "%";
                            dataField = dataFloat.ToString();
                            if (isUpgrading) {
                                dataFloatUpgrade = (nextModelLevel as BuildingModel).BoosterTowerInc;
                            }

                        }

                    }

                    break;

                // Requires a BuildingModel; shows MaxStoredMana.
                case EINFO_DATA_FIELD.MANA_STORAGE:
                    dataFloat = (model as BuildingModel).MaxStoredMana;
                    dataField = dataFloat.ToString();
                    if (isUpgrading) {
                        dataFloatUpgrade = (nextModelLevel as BuildingModel).MaxStoredMana;
                    }
                    break;



                // The gold, food, stone and gem cases below share one pattern, each requiring a
                // BuildingModel. Capacity shows ResourceMax, production shows ResourcePerHour, and
                // storage shows the resource's own MaxStored field. For capacity and production
                // the resource only changes the label and icon, not the field read.
                case EINFO_DATA_FIELD.GOLD_CAPACITY:
                    dataFloat = (model as BuildingModel).ResourceMax;
                    dataField = dataFloat.ToString();
                    if (isUpgrading) {
                        dataFloatUpgrade = (nextModelLevel as BuildingModel).ResourceMax;
                    }
                    break;
                case EINFO_DATA_FIELD.GOLD_PRODUCTION:
                    dataFloat = (model as BuildingModel).ResourcePerHour;
                    dataField = dataFloat.ToString();
                    if (isUpgrading) {
                        dataFloatUpgrade = (nextModelLevel as BuildingModel).ResourcePerHour;
                    }
                    break;
                case EINFO_DATA_FIELD.GOLD_STORAGE:
                    dataFloat = (model as BuildingModel).MaxStoredGold;
                    dataField = dataFloat.ToString();
                    if (isUpgrading) {
                        dataFloatUpgrade = (nextModelLevel as BuildingModel).MaxStoredGold;
                    }
                    break;


                case EINFO_DATA_FIELD.FOOD_CAPACITY:
                    dataFloat = (model as BuildingModel).ResourceMax;
                    dataField = dataFloat.ToString();
                    if (isUpgrading) {
                        dataFloatUpgrade = (nextModelLevel as BuildingModel).ResourceMax;
                    }
                    break;
                case EINFO_DATA_FIELD.FOOD_PRODUCTION:
                    dataFloat = (model as BuildingModel).ResourcePerHour;
                    dataField = dataFloat.ToString();
                    if (isUpgrading) {
                        dataFloatUpgrade = (nextModelLevel as BuildingModel).ResourcePerHour;
                    }
                    break;
                case EINFO_DATA_FIELD.FOOD_STORAGE:
                    dataFloat = (model as BuildingModel).MaxStoredFood;
                    dataField = dataFloat.ToString();
                    if (isUpgrading) {
                        dataFloatUpgrade = (nextModelLevel as BuildingModel).MaxStoredFood;
                    }
                    break;

                case EINFO_DATA_FIELD.STONE_CAPACITY:
                    dataFloat = (model as BuildingModel).ResourceMax;
                    dataField = dataFloat.ToString();
                    if (isUpgrading) {
                        dataFloatUpgrade = (nextModelLevel as BuildingModel).ResourceMax;
                    }
                    break;
                case EINFO_DATA_FIELD.STONE_PRODUCTION:
                    dataFloat = (model as BuildingModel).ResourcePerHour;
                    dataField = dataFloat.ToString();
                    if (isUpgrading) {
                        dataFloatUpgrade = (nextModelLevel as BuildingModel).ResourcePerHour;
                    }
                    break;
                case EINFO_DATA_FIELD.STONE_STORAGE:
                    dataFloat = (model as BuildingModel).MaxStoredStone;
                    dataField = dataFloat.ToString();
                    if (isUpgrading) {
                        dataFloatUpgrade = (nextModelLevel as BuildingModel).MaxStoredStone;
                    }
                    break;


                case EINFO_DATA_FIELD.GEM_CAPACITY:
                    dataFloat = (model as BuildingModel).ResourceMax;
                    dataField = dataFloat.ToString();
                    if (isUpgrading) {
                        dataFloatUpgrade = (nextModelLevel as BuildingModel).ResourceMax;
                    }
                    break;
                case EINFO_DATA_FIELD.GEM_PRODUCTION:
                    dataFloat = (model as BuildingModel).ResourcePerHour;
                    dataField = dataFloat.ToString();
                    if (isUpgrading) {
                        dataFloatUpgrade = (nextModelLevel as BuildingModel).ResourcePerHour;
                    }
                    break;

                // Requires a BuildingModel; shows UnitProduction.
                case EINFO_DATA_FIELD.UNIT_PRODUCTION_LIMIT:
                    dataFloat = (model as BuildingModel).UnitProduction;
                    dataField = dataFloat.ToString();
                    if (isUpgrading) {
                        dataFloatUpgrade = (nextModelLevel as BuildingModel).UnitProduction;
                    }
                    break;

                // HOUSING_SPACE and HERO_HOUSING_SPACE read the same HousingSpace field and differ
                // only in label and icon.
                case EINFO_DATA_FIELD.HOUSING_SPACE:
                    dataFloat = (model as BuildingModel).HousingSpace;
                    dataField = dataFloat.ToString();
                    if (isUpgrading) {
                        dataFloatUpgrade = (nextModelLevel as BuildingModel).HousingSpace;
                    }
                    break;
                case EINFO_DATA_FIELD.HERO_HOUSING_SPACE:
                    dataFloat = (model as BuildingModel).HousingSpace;
                    dataField = dataFloat.ToString();
                    if (isUpgrading) {
                        dataFloatUpgrade = (nextModelLevel as BuildingModel).HousingSpace;
                    }
                    break;

                // SPELL_SPACE and SPELL_SLOT both read NumSpells. This case casts without a null
                // check, while SPELL_SLOT leaves non-buildings empty.
                case EINFO_DATA_FIELD.SPELL_SPACE:
                    dataFloat = (model as BuildingModel).NumSpells;
                    dataField = dataFloat.ToString();
                    if (isUpgrading) {
                        dataFloatUpgrade = (nextModelLevel as BuildingModel).NumSpells;
                    }
                    break;
                // Text only, and model must be a BuildingModel. The doom tower is always shown as
                // area damage. Other buildings count as area when DamageRadius is above 0 and
                // single otherwise, so DamageRadius 0 picks the single-target word.
                case EINFO_DATA_FIELD.DAMAGE_TYPE:
                    var bmdt = model as BuildingModel;
                    if (bmdt.TID == TID.TID_BUILDING_DOOM_TOWER) {
                        dataField = TID.TID_WORD_AREA.ToString();
                    } else
                        dataField = (((model as BuildingModel).DamageRadius > 0 ? TID.TID_WORD_AREA : TID.TID_WORD_SINGLE)).ToString();
                    // The chosen TID becomes display text here, before the suffix step. dataFloat
                    // stays 0, so no upgrade text follows.
                    dataField = TextModel.findByNameAndReplaceLbs(dataField
                        );
                    break;
                // Traps show their HousingSpace; other models leave the row empty.
                case EINFO_DATA_FIELD.MAX_HOUSING_EFFECTED:
                    var tmhe = model as TrapModel;
                    if (tmhe != null) {
                        dataFloat = tmhe.HousingSpace;
                        dataField = dataFloat.ToString();
                        if (isUpgrading) {
                            dataFloatUpgrade = (nextModelLevel as TrapModel).HousingSpace;
                        }
                    } else {

                    }
                    break;
                // TRIGGER_RADIUS and EFFECT_RADIUS both require a TrapModel. They read
                // TriggerRadius and DamageRadius respectively.
                case EINFO_DATA_FIELD.TRIGGER_RADIUS:
                    dataFloat = (model as TrapModel).TriggerRadius;
                    dataField = dataFloat.ToString();
                    if (isUpgrading) {
                        dataFloatUpgrade = (nextModelLevel as TrapModel).TriggerRadius;
                    }
                    break;
                case EINFO_DATA_FIELD.EFFECT_RADIUS:
                    dataFloat = (model as TrapModel).DamageRadius;
                    dataField = dataFloat.ToString();
                    if (isUpgrading) {
                        dataFloatUpgrade = (nextModelLevel as TrapModel).DamageRadius;
                    }
                    break;

                // Buildings and traps show the SpeedMult of their affect-properties record as a
                // percentage. Only the trap branch strips the sign from the shown text.
                case EINFO_DATA_FIELD.SPEED_REDUCTION:
                    var bmdsr = model as BuildingModel;
                    if (bmdsr != null) {
                        dataFloat = BaseModel<AffectPropertiesModel>.FindByName(bmdsr.AffectProperties, 1).SpeedMult;
                        dataPercentileChar = "%";
                        dataField = dataFloat.ToString();
                        if (isUpgrading) {
                            dataFloatUpgrade = BaseModel<AffectPropertiesModel>.FindByName((nextModelLevel as BuildingModel).AffectProperties, 1).SpeedMult;
                        }
                    } else {
                        var tmsr = model as TrapModel;
                        if (tmsr != null) {
                            dataFloat = BaseModel<AffectPropertiesModel>.FindByName(tmsr.AffectProperties, 1).SpeedMult;
                            dataPercentileChar = "%";
                            // Only the text is made positive; dataFloat and dataFloatUpgrade keep
                            // their signs, so the upgrade text is the signed difference. Example:
                            // −30 now and −40 next shows "30%" with "-10%" beside it.
                            float absData = Mathf.Abs(dataFloat);
                            dataField = absData.ToString();
                            if (isUpgrading) {
                                dataFloatUpgrade = BaseModel<AffectPropertiesModel>.FindByName((nextModelLevel as TrapModel).AffectProperties, 1).SpeedMult;
                            }
                        }
                    }
                    break;

                // Buildings use IceAttackSpeedInc; traps use the AttackSpeedMult of their
                // affect-properties record. Both show the absolute value, while the upgrade
                // difference stays signed.
                case EINFO_DATA_FIELD.ATTACK_SPEED_REDUCTION:
                    var tmasr = model as BuildingModel;
                    if (tmasr != null) {
                        dataFloat = tmasr.IceAttackSpeedInc;
                        dataPercentileChar = "%";
                        float absData = Mathf.Abs(dataFloat);
                        dataField = absData.ToString();
                        if (isUpgrading) {
                            dataFloatUpgrade = (nextModelLevel as BuildingModel).IceAttackSpeedInc;
                        }

                    } else {
                        var tmasr2 = model as TrapModel;
                        if (tmasr2 != null) {
                            dataFloat = BaseModel<AffectPropertiesModel>.FindByName(tmasr2.AffectProperties, 1).AttackSpeedMult;
                            dataPercentileChar = "%";
                            float absData = Mathf.Abs(dataFloat);
                            dataField = absData.ToString();
                            if (isUpgrading) {
                                dataFloatUpgrade = BaseModel<AffectPropertiesModel>.FindByName((nextModelLevel as TrapModel).AffectProperties, 1).AttackSpeedMult;
                            }
                        }
                    }
                    break;

                // Blank spacer row. Both texts stay empty, and setData also clears the label and
                // hides the icon for this type.
                case EINFO_DATA_FIELD.EMPTY_SPACE:
                    dataField = string.Empty;
                    dataFloatProgress = string.Empty;
                    break;


                // Both march speed types read ShowCaseInfo from a ResearchesMiscModel and show it
                // as a percentage.
                case EINFO_DATA_FIELD.ARMY_MARCH_SPEED_INCREASE:
                case EINFO_DATA_FIELD.DONATION_MARCH_SPEED_INCREASE:
                    dataFloat = (model as ResearchesMiscModel).ShowCaseInfo;
                    dataPercentileChar = "%";
                    dataField = dataFloat.ToString();
                    if (isUpgrading) {
                        dataFloatUpgrade = (nextModelLevel as ResearchesMiscModel).ShowCaseInfo;
                    }
                    break;
                // Reads the common hit-point getter, the same way HP does.
                case EINFO_DATA_FIELD.EXPLODER_HP:
                    dataFloat = model.getHitPoints();
                    dataField = dataFloat.ToString();
                    if (isUpgrading) {
                        dataFloatUpgrade = nextModelLevel.getHitPoints();
                    }
                    break;
                // Requires a SpellModel; shows MaxUnits, like NUMBER_UNITS.
                case EINFO_DATA_FIELD.EXPLODERS:
                    dataFloat = (model as SpellModel).MaxUnits;
                    dataField = dataFloat.ToString();
                    if (isUpgrading) {
                        dataFloatUpgrade = (nextModelLevel as SpellModel).MaxUnits;
                    }
                    break;
                // Shows the current lives of the first town hall on the BattleMap against the
                // MAX_TOWN_HALL_LIVES global, e.g. "2/3". The list must hold at least one town
                // hall. The upgrade value equals the current value, so the difference is zero and
                // no upgrade text is shown.
                case EINFO_DATA_FIELD.LIFES:
                    dataFloat = SingletonMono<BattleMap>.Instance.getAllBuildingsByType<TownHall>(TID.TID_BUILDING_TOWN_HALL)[0].getCurrentLifes();
                    dataField = dataFloat + "/" + BaseModel<GlobalsModel>.FindByName("MAX_TOWN_HALL_LIVES", 1).NumberValue;
                    if (isUpgrading) {
                        dataFloatUpgrade = dataFloat;
                    }
                    break;
                // Requires a UnitModel; shows ReviveUnitLevel.
                case EINFO_DATA_FIELD.SKELETON_LEVEL:
                    dataFloat = (model as UnitModel).ReviveUnitLevel;
                    dataField = dataFloat.ToString();
                    if (isUpgrading) {
                        dataFloatUpgrade = (nextModelLevel as UnitModel).ReviveUnitLevel;
                    }
                    break;
                // The same damage-per-second product as the generic DMG path, without the spell
                // and tower special cases.
                case EINFO_DATA_FIELD.UNIQUE_DMG:
                    dataFloat = model.getDamage() * model.getAttackSpeed();
                    dataField = dataFloat.ToString();
                    if (isUpgrading) {
                        dataFloatUpgrade = nextModelLevel.getDamage() * nextModelLevel.getAttackSpeed();
                    }

                    break;

                // Requires a UnitModel; shows ExtraManaPerHit.
                case EINFO_DATA_FIELD.MANA_PER_HIT:
                    dataFloat = (model as UnitModel).ExtraManaPerHit;
                    dataField = dataFloat.ToString();
                    if (isUpgrading) {
                        dataFloatUpgrade = (nextModelLevel as UnitModel).ExtraManaPerHit;
                    }
                    break;
                // Takes the negated HitpointsMult of the unit's affect-properties record, divided
                // by TriggerPerSec, and shows it as a percentage. Example: HitpointsMult −5 and
                // TriggerPerSec 0.5 give 10, shown as "10%".
                case EINFO_DATA_FIELD.POISON_DAMAGE_PER_SECOND:
                    var uma = model as UnitModel;
                    var apROF = BaseModel<AffectPropertiesModel>.FindByName(uma.AffectProperties, 1);
                    dataFloat = -apROF.HitpointsMult / uma.TriggerPerSec;
                    dataField = dataFloat.ToString();
                    dataPercentileChar = "%";
                    if (isUpgrading) {
                        uma = nextModelLevel as UnitModel;
                        apROF = BaseModel<AffectPropertiesModel>.FindByName(uma.AffectProperties, 1);
                        dataFloatUpgrade = -apROF.HitpointsMult / uma.TriggerPerSec;
                    }
                    break;
                // Buildings only; shows ManaChargeManaThreshold.
                case EINFO_DATA_FIELD.MANA_THRESHOLD:
                    var bmmth = model as BuildingModel;
                    if (bmmth != null) {
                        dataFloat = bmmth.ManaChargeManaThreshold;
                        dataField = dataFloat.ToString();
                        if (isUpgrading) {
                            dataFloatUpgrade = (nextModelLevel as BuildingModel).ManaChargeManaThreshold;
                        }
                    }

                    break;
                // Spells only; shows HousingPerMana.
                case EINFO_DATA_FIELD.HOUSING_PER_MANA:
                    var sm6 = model as SpellModel;
                    if (sm6 != null) {
                        dataFloat = sm6.HousingPerMana;
                        dataField = dataFloat.ToString();
                        if (isUpgrading) {
                            dataFloatUpgrade = (nextModelLevel as SpellModel).HousingPerMana;
                        }
                    }

                    break;

                case EINFO_DATA_FIELD.SPELL_SLOT:
                    var bmss = model as BuildingModel;
                    if (bmss != null) {
                        dataFloat = bmss.NumSpells;
                        dataField = dataFloat.ToString();
                        if (isUpgrading) {
                            dataFloatUpgrade = (nextModelLevel as BuildingModel).NumSpells;
                        }
                    }

                    break;
                // Turns a training multiplier into a percentage: 100 / multiplier − 100. Example:
                // 0.8 gives 125 − 100 = 25; 0.75 gives 33.33…, cut to 33.
                case EINFO_DATA_FIELD.UNIT_TRAINING_MULTIPLIER:
                    var bmut = model as BuildingModel;
                    if (bmut != null) {
                        dataFloat = (100f / bmut.TrainSpeedMultiplier) - 100;
                        // Subtracting the fractional part truncates toward zero, so −12.7 becomes
                        // −12 rather than −13.
                        dataFloat -= (dataFloat - (int)dataFloat);
                        dataField = dataFloat.ToString("#0");
                        if (isUpgrading) {
                            dataFloatUpgrade = (100f / (nextModelLevel as BuildingModel).TrainSpeedMultiplier) - 100;
                            dataFloatUpgrade -= (dataFloatUpgrade - (int)dataFloatUpgrade);
                        }
                    }

                    // The "%" suffix is set outside the null check, so a non-building model shows
                    // just "%".
                    dataPercentileChar = "%";
                    break;
                // Shows the SpawnMaxAlive of the unit's OnHit ability. It also enables InfoButton
                // so the player can open the spawned unit's details.
                case EINFO_DATA_FIELD.ABILITY_UNIT_SPAWN:
                    var umsw = model as UnitModel;
                    var absw = BaseModel<AbilityModel>.FindByName(umsw.OnHit, 1);
                    dataFloat = absw.SpawnMaxAlive;
                    dataField = dataFloat.ToString();
                    if (isUpgrading) {
                        umsw = nextModelLevel as UnitModel;
                        absw = BaseModel<AbilityModel>.FindByName(umsw.OnHit, 1);
                        dataFloatUpgrade = absw.SpawnMaxAlive;
                    }
                    InfoButton.gameObject.SetActive(true);
                    // Removing the old listeners first leaves exactly one handler when the row is
                    // updated again; otherwise each call would add another dialog opener.
                    InfoButton.onClick.RemoveAllListeners();
                    // The handler captures model and isUpgrading from this call. On click it
                    // re-reads the ability and opens SpawnUnit at SpawnUnitLevel.
                    InfoButton.onClick.AddListener(() => {
                        var umsw2 = model as UnitModel;
                        var absw2 = BaseModel<AbilityModel>.FindByName(umsw2.OnHit, 1);
                        UnitModel um = BaseModel<UnitModel>.FindByName(absw2.SpawnUnit, absw2.SpawnUnitLevel);
                        GUIInfoDataDialog godd;
                        if (isUpgrading) {
                            // Upgrading views use the upgrade dialog and others use the info
                            // dialog. Both end up in the same GUIInfoDataDialog variable, so the
                            // calls below serve either path.
                            godd = (GUIUpgradeDataDialog)SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.UpgradeDataDialog);

                        } else {
                            godd = (GUIInfoDataDialog)SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.InfoDataDialog);

                        }
                        // The clicked unit's model is handed over as PreviousUnitModel before
                        // Reset runs and update receives the spawned unit.
                        godd.PreviousUnitModel = umsw2;
                        godd.Reset();
                        godd.update(null, um);

                    });
                    break;
                // Ground and air share the count display, both reading SpawnMaxAlive. They differ
                // only in which spawned unit the button opens.
                case EINFO_DATA_FIELD.ABILITY_UNIT_SPAWN_GROUND:
                case EINFO_DATA_FIELD.ABILITY_UNIT_SPAWN_AIR:
                    // Computed before the lambda so the handler knows which of the two types it
                    // was created for.
                    bool ground = type == EINFO_DATA_FIELD.ABILITY_UNIT_SPAWN_GROUND;
                    var umssg = model as UnitModel;
                    var absg = BaseModel<AbilityModel>.FindByName(umssg.OnHit, 1);
                    dataFloat = absg.SpawnMaxAlive;
                    dataField = dataFloat.ToString();
                    if (isUpgrading) {
                        umssg = nextModelLevel as UnitModel;
                        absg = BaseModel<AbilityModel>.FindByName(umssg.OnHit, 1);
                        dataFloatUpgrade = absg.SpawnMaxAlive;
                    }
                    InfoButton.gameObject.SetActive(true);
                    InfoButton.onClick.RemoveAllListeners();
                    InfoButton.onClick.AddListener(() => {
                        var umssg2 = model as UnitModel;
                        var absg2 = BaseModel<AbilityModel>.FindByName(umssg2.OnHit, 1);
                        UnitModel spawnedUnit = null;
                        if (ground) {
                            spawnedUnit = BaseModel<UnitModel>.FindByName(absg2.SpawnUnit, absg2.SpawnUnitLevel);
                        } else {
                            // The air variant opens SpawnUnit2 at SpawnUnitLevel2.
                            spawnedUnit = BaseModel<UnitModel>.FindByName(absg2.SpawnUnit2, absg2.SpawnUnitLevel2);
                        }
                        GUIInfoDataDialog godd;
                        if (isUpgrading) {
                            godd = (GUIUpgradeDataDialog)SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.UpgradeDataDialog);

                        } else {
                            godd = (GUIInfoDataDialog)SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.InfoDataDialog);

                        }
                        godd.PreviousUnitModel = umssg2;
                        godd.Reset();
                        godd.update(null, spawnedUnit);

                    });
                    break;

                // Follows the OnHit ability to its affect-properties record and shows Hitpoints.
                // The next level is read through model.getNextLevel().
                case EINFO_DATA_FIELD.ABILITY_DIVINE_HEAL:
                    var umdh = model as UnitModel;
                    var abdh = BaseModel<AbilityModel>.FindByName(umdh.OnHit, 1);
                    var apdh = BaseModel<AffectPropertiesModel>.FindByName(abdh.AffectProperties, 1);
                    dataFloat = apdh.Hitpoints;
                    dataField = dataFloat.ToString();
                    if (isUpgrading) {
                        umdh = model.getNextLevel() as UnitModel;
                        abdh = BaseModel<AbilityModel>.FindByName(umdh.OnHit, 1);
                        apdh = BaseModel<AffectPropertiesModel>.FindByName(abdh.AffectProperties, 1);
                        dataFloatUpgrade = apdh.Hitpoints;
                        showCurrentData = true;
                        Debug.Log("dataFloatUpgrade: " + dataFloatUpgrade);
                    }
                    break;


                // The justice of light cases follow the unit's OnClick ability to its
                // affect-properties record. This one shows AttackSpeedMult as a percentage.
                case EINFO_DATA_FIELD.ABILITY_JUSTICE_OF_LIGHT_ATTACK_SPEED_MULTIPLIER:
                    var umlax = model as UnitModel;
                    var ablax = BaseModel<AbilityModel>.FindByName(umlax.OnClick, 1);
                    var aplax = BaseModel<AffectPropertiesModel>.FindByName(ablax.AffectProperties, 1);
                    dataFloat = aplax.AttackSpeedMult;
                    dataField = dataFloat.ToString();
                    dataPercentileChar = "%";
                    if (isUpgrading) {
                        umlax = nextModelLevel as UnitModel;
                        ablax = BaseModel<AbilityModel>.FindByName(umlax.OnClick, 1);
                        aplax = BaseModel<AffectPropertiesModel>.FindByName(ablax.AffectProperties, 1);
                        dataFloatUpgrade = aplax.AttackSpeedMult;
                    }
                    break;
                // The same chain, showing SpeedMult as a percentage.
                case EINFO_DATA_FIELD.ABILITY_JUSTICE_OF_LIGHT_SPEED:
                    var umls = model as UnitModel;
                    var ablss = BaseModel<AbilityModel>.FindByName(umls.OnClick, 1);
                    var apls = BaseModel<AffectPropertiesModel>.FindByName(ablss.AffectProperties, 1);
                    dataFloat = apls.SpeedMult;
                    dataField = dataFloat.ToString();
                    if (isUpgrading) {
                        umls = nextModelLevel as UnitModel;
                        ablss = BaseModel<AbilityModel>.FindByName(umls.OnClick, 1);
                        apls = BaseModel<AffectPropertiesModel>.FindByName(ablss.AffectProperties, 1);
                        dataFloatUpgrade = apls.SpeedMult;
                    }
                    dataPercentileChar = "%";
                    break;
                case EINFO_DATA_FIELD.ABILITY_JUSTICE_OF_LIGHT_DAMAGE_REDUCTION:
                    var umldr = model as UnitModel;
                    var abldr = BaseModel<AbilityModel>.FindByName(umldr.OnClick, 1);
                    var apldr = BaseModel<AffectPropertiesModel>.FindByName(abldr.AffectProperties, 1);
                    // Negated so a negative DamageReductionMult reads as a positive percentage,
                    // e.g. −20 shows "20%".
                    dataFloat = -1 * apldr.DamageReductionMult;
                    dataField = dataFloat.ToString();
                    if (isUpgrading) {
                        umldr = nextModelLevel as UnitModel;
                        abldr = BaseModel<AbilityModel>.FindByName(umldr.OnClick, 1);
                        apldr = BaseModel<AffectPropertiesModel>.FindByName(abldr.AffectProperties, 1);
                        dataFloatUpgrade = -1 * apldr.DamageReductionMult;
                    }
                    dataPercentileChar = "%";
                    break;

                // Follows the OnDeath ability to the unit it spawns and shows that unit's
                // Hitpoints.
                case EINFO_DATA_FIELD.EGG_HEALTH:
                    var umeh = model as UnitModel;
                    var abeh = BaseModel<AbilityModel>.FindByName(umeh.OnDeath, 1);
                    var umeo = BaseModel<UnitModel>.FindByName(abeh.SpawnUnit, abeh.SpawnUnitLevel);
                    dataFloat = umeo.Hitpoints;
                    dataField = dataFloat.ToString();
                    if (isUpgrading) {
                        umeh = model.getNextLevel() as UnitModel;
                        abeh = BaseModel<AbilityModel>.FindByName(umeh.OnDeath, 1);
                        umeo = BaseModel<UnitModel>.FindByName(abeh.SpawnUnit, abeh.SpawnUnitLevel);
                        dataFloatUpgrade = umeo.Hitpoints;
                    }
                    break;

                // OnClick ability, then the AttackDamageMult of its affect-properties record, as a
                // percentage.
                case EINFO_DATA_FIELD.THUNDER_STONE_DAMAGE:
                    var umts = model as UnitModel;
                    var abts = BaseModel<AbilityModel>.FindByName(umts.OnClick, 1);
                    var apts = BaseModel<AffectPropertiesModel>.FindByName(abts.AffectProperties, 1);
                    dataFloat = apts.AttackDamageMult;
                    dataField = dataFloat.ToString();
                    if (isUpgrading) {
                        umts = nextModelLevel as UnitModel;
                        abts = BaseModel<AbilityModel>.FindByName(umts.OnClick, 1);
                        apts = BaseModel<AffectPropertiesModel>.FindByName(abts.AffectProperties, 1);
                        dataFloatUpgrade = apts.AttackDamageMult;
                    }
                    dataPercentileChar = "%";
                    break;


                // umgb is reused: first it holds the owning unit, then the unit its OnHit ability
                // spawns, whose Hitpoints are shown. The upgrade branch restarts from
                // nextModelLevel.
                case EINFO_DATA_FIELD.ABILITY_GOBLIN_BARREL:
                    var umgb = model as UnitModel;
                    var abgb = BaseModel<AbilityModel>.FindByName(umgb.OnHit, 1);
                    umgb = BaseModel<UnitModel>.FindByName(abgb.SpawnUnit, abgb.SpawnUnitLevel);
                    dataFloat = umgb.Hitpoints;
                    dataField = dataFloat.ToString();
                    if (isUpgrading) {
                        umgb = nextModelLevel as UnitModel;
                        abgb = BaseModel<AbilityModel>.FindByName(umgb.OnHit, 1);
                        umgb = BaseModel<UnitModel>.FindByName(abgb.SpawnUnit, abgb.SpawnUnitLevel);
                        dataFloatUpgrade = umgb.Hitpoints;
                    }
                    break;
                // A four-step chain: the OnHit ability, the unit it spawns, that unit's OnDeath
                // ability, and its affect-properties record. The negated HitpointsBuilding is
                // shown as damage.
                case EINFO_DATA_FIELD.ABILITY_GOBLIN_EXPLOSION_DAMAGE:
                    var umgbe = model as UnitModel;
                    var abgbe = BaseModel<AbilityModel>.FindByName(umgbe.OnHit, 1);
                    umgbe = BaseModel<UnitModel>.FindByName(abgbe.SpawnUnit, abgbe.SpawnUnitLevel);
                    var abgbe2 = BaseModel<AbilityModel>.FindByName(umgbe.OnDeath, 1);
                    var apgbe2 = BaseModel<AffectPropertiesModel>.FindByName(abgbe2.AffectProperties, 1);
                    dataFloat = -apgbe2.HitpointsBuilding;
                    dataField = dataFloat.ToString();
                    if (isUpgrading) {
                        umgbe = nextModelLevel as UnitModel;
                        abgbe = BaseModel<AbilityModel>.FindByName(umgbe.OnHit, 1);
                        umgbe = BaseModel<UnitModel>.FindByName(abgbe.SpawnUnit, abgbe.SpawnUnitLevel);
                        abgbe2 = BaseModel<AbilityModel>.FindByName(umgbe.OnDeath, 1);
                        apgbe2 = BaseModel<AffectPropertiesModel>.FindByName(abgbe2.AffectProperties, 1);
                        dataFloatUpgrade = -apgbe2.HitpointsBuilding;
                    }
                    break;
                // Shows the SpawnMaxUnits of the OnClick ability.
                case EINFO_DATA_FIELD.ABILITY_SUPER_GOBLIN_BARREL:
                    var umsbg = model as UnitModel;
                    var absbg = BaseModel<AbilityModel>.FindByName(umsbg.OnClick, 1);
                    dataFloat = absbg.SpawnMaxUnits;
                    dataField = dataFloat.ToString();
                    if (isUpgrading) {
                        umsbg = nextModelLevel as UnitModel;
                        absbg = BaseModel<AbilityModel>.FindByName(umsbg.OnClick, 1);
                        dataFloatUpgrade = absbg.SpawnMaxUnits;
                    }
                    break;

                // BuffTime of the OnHit ability, in seconds.
                case EINFO_DATA_FIELD.ABILITY_ICE_PUNCH_FREEZE_DURATION:
                    var umipfd = model as UnitModel;
                    var abipfd = BaseModel<AbilityModel>.FindByName(umipfd.OnHit, 1);
                    dataFloat = abipfd.BuffTime;
                    dataField = dataFloat.ToString();
                    if (isUpgrading) {
                        umipfd = nextModelLevel as UnitModel;
                        abipfd = BaseModel<AbilityModel>.FindByName(umipfd.OnHit, 1);
                        dataFloatUpgrade = abipfd.BuffTime;
                    }
                    dataPercentileChar = "s";
                    break;
                // BuffTime of the OnClick ability, in seconds.
                case EINFO_DATA_FIELD.ABILITY_SNOW_STORM_FREEZE_DURATION:
                    var umssfd = model as UnitModel;
                    var abssfd = BaseModel<AbilityModel>.FindByName(umssfd.OnClick, 1);
                    dataFloat = abssfd.BuffTime;
                    dataField = dataFloat.ToString();
                    if (isUpgrading) {
                        umssfd = nextModelLevel as UnitModel;
                        abssfd = BaseModel<AbilityModel>.FindByName(umssfd.OnClick, 1);
                        dataFloatUpgrade = abssfd.BuffTime;
                    }
                    dataPercentileChar = "s";
                    break;

                // FindByNameAll returns an array for the OnClick name, and the code takes its last
                // entry, so the array must not be empty. The negated Hitpoints of that entry's
                // affect-properties record is shown.
                case EINFO_DATA_FIELD.ABILITY_SNOW_STORM_DPS:
                    var umsssd = model as UnitModel;
                    var absssd = BaseModel<AbilityModel>.FindByNameAll(umsssd.OnClick);
                    var abssd = absssd[absssd.Length - 1];
                    var apssd = BaseModel<AffectPropertiesModel>.FindByName(abssd.AffectProperties, 1);
                    dataFloat = -apssd.Hitpoints;
                    dataField = dataFloat.ToString();
                    if (isUpgrading) {
                        umsssd = nextModelLevel as UnitModel;
                        absssd = BaseModel<AbilityModel>.FindByNameAll(umsssd.OnClick);
                        abssd = absssd[absssd.Length - 1];
                        apssd = BaseModel<AffectPropertiesModel>.FindByName(abssd.AffectProperties, 1);
                        dataFloatUpgrade = -apssd.Hitpoints;
                    }
                    break;

                // The OnHit ability's DamageReductionMult, negated and shown as a percentage, like
                // the justice of light reduction.
                case EINFO_DATA_FIELD.ABILITY_EXPOSE_WEAKNESS_DAMAGE_INCREASE:
                    var umewdi = model as UnitModel;
                    var abewdi = BaseModel<AbilityModel>.FindByName(umewdi.OnHit, 1);
                    var apewdi = BaseModel<AffectPropertiesModel>.FindByName(abewdi.AffectProperties, 1);
                    dataFloat = -1 * apewdi.DamageReductionMult;
                    dataField = dataFloat.ToString();
                    if (isUpgrading) {
                        umewdi = nextModelLevel as UnitModel;
                        abewdi = BaseModel<AbilityModel>.FindByName(umewdi.OnHit, 1);
                        apewdi = BaseModel<AffectPropertiesModel>.FindByName(abewdi.AffectProperties, 1);
                        dataFloatUpgrade = -1 * apewdi.DamageReductionMult;
                    }
                    dataPercentileChar = "%";
                    break;
                // Damage per second of the unit the OnClick ability spawns: Damage times
                // AttackSpeed.
                case EINFO_DATA_FIELD.ABILITY_BEAST_TRASFORMATION_DPS:
                    var umbtd = model as UnitModel;
                    var abbtd = BaseModel<AbilityModel>.FindByName(umbtd.OnClick, 1);
                    var umbtd2 = BaseModel<UnitModel>.FindByName(abbtd.SpawnUnit, abbtd.SpawnUnitLevel);
                    dataFloat = umbtd2.Damage * umbtd2.AttackSpeed;
                    dataField = dataFloat.ToString();
                    if (isUpgrading) {
                        umbtd = nextModelLevel as UnitModel;
                        abbtd = BaseModel<AbilityModel>.FindByName(umbtd.OnClick, 1);
                        umbtd2 = BaseModel<UnitModel>.FindByName(abbtd.SpawnUnit, abbtd.SpawnUnitLevel);
                        dataFloatUpgrade = umbtd2.Damage * umbtd2.AttackSpeed;
                    }
                    break;
                // A fixed value, the same at both levels, so the difference is zero and no upgrade
                // text appears.
                case EINFO_DATA_FIELD.ABILITY_MOVEMENT_SPEED:
                    dataFloat = 50;
                    dataField = dataFloat.ToString();
                    if (isUpgrading) {
                        dataFloatUpgrade = 50;
                    }
                    dataPercentileChar = "%";
                    break;
                // Also fixed at both levels. setImage uses the model's own sprite for this type.
                case EINFO_DATA_FIELD.ABILITY_OGRE_RAGE_ALL_STATS:
                    dataFloat = 2;
                    dataField = dataFloat.ToString();
                    if (isUpgrading) {
                        dataFloatUpgrade = 2;
                    }
                    dataPercentileChar = "%";
                    break;


                // The OnClick ability's HitpointsMult as a percentage. Its icon is also the
                // model's own sprite.
                case EINFO_DATA_FIELD.ABILITY_OGRE_BERZERK_ALL_STATS:
                    var umobas = model as UnitModel;
                    var aboabs = BaseModel<AbilityModel>.FindByName(umobas.OnClick, 1);
                    var apoabs = BaseModel<AffectPropertiesModel>.FindByName(aboabs.AffectProperties, 1);
                    dataFloat = apoabs.HitpointsMult;
                    dataField = dataFloat.ToString();
                    if (isUpgrading) {
                        umobas = nextModelLevel as UnitModel;
                        aboabs = BaseModel<AbilityModel>.FindByName(umobas.OnClick, 1);
                        apoabs = BaseModel<AffectPropertiesModel>.FindByName(aboabs.AffectProperties, 1);
                        dataFloatUpgrade = apoabs.HitpointsMult;
                    }
                    dataPercentileChar = "%";
                    break;

                // Shows AttackSpeed, not AttackSpeedMult, of the OnSpawn ability's
                // affect-properties record, with no suffix.
                case EINFO_DATA_FIELD.ABILITY_FOCUS_ATTACK_SPEED:
                    var umfas = model as UnitModel;
                    var abfas = BaseModel<AbilityModel>.FindByName(umfas.OnSpawn, 1);
                    var apfas = BaseModel<AffectPropertiesModel>.FindByName(abfas.AffectProperties, 1);
                    dataFloat = apfas.AttackSpeed;
                    dataField = dataFloat.ToString();
                    if (isUpgrading) {
                        umfas = nextModelLevel as UnitModel;
                        abfas = BaseModel<AbilityModel>.FindByName(umfas.OnSpawn, 1);
                        apfas = BaseModel<AffectPropertiesModel>.FindByName(abfas.AffectProperties, 1);
                        dataFloatUpgrade = apfas.AttackSpeed;
                    }
                    break;
                // BuffTime of the OnClick ability, shown without the "s" suffix that other
                // durations get.
                case EINFO_DATA_FIELD.ABILITY_NIGHT_WALK_DURATION:
                    var umnwd = model as UnitModel;
                    var abnwd = BaseModel<AbilityModel>.FindByName(umnwd.OnClick, 1);
                    dataFloat = abnwd.BuffTime;
                    dataField = dataFloat.ToString();
                    if (isUpgrading) {
                        umnwd = nextModelLevel as UnitModel;
                        abnwd = BaseModel<AbilityModel>.FindByName(umnwd.OnClick, 1);
                        dataFloatUpgrade = abnwd.BuffTime;
                    }
                    break;
                // Radius of the OnClick ability.
                case EINFO_DATA_FIELD.ABILITY_NIGHT_WALK_RADIUS:
                    var umnwr = model as UnitModel;
                    var abnwr = BaseModel<AbilityModel>.FindByName(umnwr.OnClick, 1);
                    dataFloat = abnwr.Radius;
                    dataField = dataFloat.ToString();
                    if (isUpgrading) {
                        umnwr = nextModelLevel as UnitModel;
                        abnwr = BaseModel<AbilityModel>.FindByName(umnwr.OnClick, 1);
                        dataFloatUpgrade = abnwr.Radius;
                    }
                    break;
                // Heal per second is Hitpoints per trigger times the OnSpawn ability's
                // TriggerTargetPerSec, e.g. 20 × 2 = 40.
                case EINFO_DATA_FIELD.ABILITY_HEALING_RAIN_HEAL_PER_SECOND:
                    var umhrhps = model as UnitModel;
                    var abhrhps = BaseModel<AbilityModel>.FindByName(umhrhps.OnSpawn, 1);
                    var aphrhps = BaseModel<AffectPropertiesModel>.FindByName(abhrhps.AffectProperties, 1);
                    dataFloat = aphrhps.Hitpoints * abhrhps.TriggerTargetPerSec;
                    dataField = dataFloat.ToString();
                    if (isUpgrading) {
                        umhrhps = nextModelLevel as UnitModel;
                        abhrhps = BaseModel<AbilityModel>.FindByName(umhrhps.OnSpawn, 1);
                        aphrhps = BaseModel<AffectPropertiesModel>.FindByName(abhrhps.AffectProperties, 1);
                        dataFloatUpgrade = aphrhps.Hitpoints * abhrhps.TriggerTargetPerSec;
                    }
                    break;
                // Radius of the OnSpawn ability.
                case EINFO_DATA_FIELD.ABILITY_HEALING_RAIN_RADIUS:
                    var umhrr = model as UnitModel;
                    var abhrr = BaseModel<AbilityModel>.FindByName(umhrr.OnSpawn, 1);
                    dataFloat = abhrr.Radius;
                    dataField = dataFloat.ToString();
                    if (isUpgrading) {
                        umhrr = nextModelLevel as UnitModel;
                        abhrr = BaseModel<AbilityModel>.FindByName(umhrr.OnSpawn, 1);
                        dataFloatUpgrade = abhrr.Radius;
                    }
                    break;
                // Negated HitpointsBuilding of the OnClick ability's affect-properties record.
                case EINFO_DATA_FIELD.ABILITY_EARTH_FURY_DAMAGE:
                    var umefd = model as UnitModel;
                    var abefd = BaseModel<AbilityModel>.FindByName(umefd.OnClick, 1);
                    var apefd = BaseModel<AffectPropertiesModel>.FindByName(abefd.AffectProperties, 1);
                    dataFloat = -apefd.HitpointsBuilding;
                    dataField = dataFloat.ToString();
                    if (isUpgrading) {
                        umefd = nextModelLevel as UnitModel;
                        abefd = BaseModel<AbilityModel>.FindByName(umefd.OnClick, 1);
                        apefd = BaseModel<AffectPropertiesModel>.FindByName(abefd.AffectProperties, 1);
                        dataFloatUpgrade = -apefd.HitpointsBuilding;
                    }
                    break;

                // Negated Hitpoints of the OnHit ability's affect-properties record.
                case EINFO_DATA_FIELD.ABILITY_REAPER_SLICE_DPS:
                    var umrsd = model as UnitModel;
                    var abrsd = BaseModel<AbilityModel>.FindByName(umrsd.OnHit, 1);
                    var aprsd = BaseModel<AffectPropertiesModel>.FindByName(abrsd.AffectProperties, 1);
                    dataFloat = -aprsd.Hitpoints;
                    dataField = dataFloat.ToString();
                    if (isUpgrading) {
                        umrsd = nextModelLevel as UnitModel;
                        abrsd = BaseModel<AbilityModel>.FindByName(umrsd.OnHit, 1);
                        aprsd = BaseModel<AffectPropertiesModel>.FindByName(abrsd.AffectProperties, 1);
                        dataFloatUpgrade = -aprsd.Hitpoints;
                    }
                    break;
                // The unholy rebirth and igniter copies cases both show the SpawnMaxUnits of the
                // OnClick ability.
                case EINFO_DATA_FIELD.ABILITY_UNHOLY_REBIRTH_NUMBER_OF_SKELETONS:

                    var umurns = model as UnitModel;
                    var aburns = BaseModel<AbilityModel>.FindByName(umurns.OnClick, 1);
                    dataFloat = aburns.SpawnMaxUnits;
                    dataField = dataFloat.ToString();
                    if (isUpgrading) {
                        umurns = nextModelLevel as UnitModel;
                        aburns = BaseModel<AbilityModel>.FindByName(umurns.OnClick, 1);
                        dataFloatUpgrade = aburns.SpawnMaxUnits;
                    }
                    break;

                case EINFO_DATA_FIELD.ABILITY_IGNITER_FIRE_SPREAD_COPIES:
                    var umifsc = model as UnitModel;
                    var abifsc = BaseModel<AbilityModel>.FindByName(umifsc.OnClick, 1);
                    dataFloat = abifsc.SpawnMaxUnits;
                    dataField = dataFloat.ToString();
                    if (isUpgrading) {
                        umifsc = nextModelLevel as UnitModel;
                        abifsc = BaseModel<AbilityModel>.FindByName(umifsc.OnClick, 1);
                        dataFloatUpgrade = abifsc.SpawnMaxUnits;
                    }
                    break;
                // AttackSpeedMult as a percentage, with the next level read through
                // model.getNextLevel().
                case EINFO_DATA_FIELD.ABILITY_IGNITER_FIRE_POWER_ATTACK_SPEED:
                    var umifpas = model as UnitModel;
                    var abifpas = BaseModel<AbilityModel>.FindByName(umifpas.OnClick, 1);
                    var apifpas = BaseModel<AffectPropertiesModel>.FindByName(abifpas.AffectProperties, 1);
                    dataPercentileChar = "%";

                    dataFloat = apifpas.AttackSpeedMult;
                    dataField = dataFloat.ToString();
                    if (isUpgrading) {
                        umifpas = model.getNextLevel() as UnitModel;
                        abifpas = BaseModel<AbilityModel>.FindByName(umifpas.OnClick, 1);
                        apifpas = BaseModel<AffectPropertiesModel>.FindByName(abifpas.AffectProperties, 1);
                        dataFloatUpgrade = apifpas.AttackSpeedMult;
                    }
                    break;
                // BuffTime in seconds, with the next level read through model.getNextLevel().
                case EINFO_DATA_FIELD.ABILITY_IGNITER_FIRE_POWER_DURATION:
                    var umipd = model as UnitModel;
                    var abipd = BaseModel<AbilityModel>.FindByName(umipd.OnClick, 1);
                    dataPercentileChar = "s";

                    dataFloat = abipd.BuffTime;
                    dataField = dataFloat.ToString();
                    if (isUpgrading) {
                        umipd = model.getNextLevel() as UnitModel;
                        abipd = BaseModel<AbilityModel>.FindByName(umipd.OnClick, 1);
                        dataFloatUpgrade = abipd.BuffTime;
                    }
                    break;

                // Hitpoints of the unit spawned by the OnHit ability.
                case EINFO_DATA_FIELD.ABILITY_IMP_HEALTH:
                    var umiph = model as UnitModel;
                    var abiph = BaseModel<AbilityModel>.FindByName(umiph.OnHit, 1);
                    var umioh = BaseModel<UnitModel>.FindByName(abiph.SpawnUnit, abiph.SpawnUnitLevel);
                    dataFloat = umioh.Hitpoints;
                    dataField = dataFloat.ToString();
                    if (isUpgrading) {
                        umiph = nextModelLevel as UnitModel;
                        abiph = BaseModel<AbilityModel>.FindByName(umiph.OnHit, 1);
                        umioh = BaseModel<UnitModel>.FindByName(abiph.SpawnUnit, abiph.SpawnUnitLevel);
                        dataFloatUpgrade = umioh.Hitpoints;
                    }
                    break;
                // Damage per second of that same spawned unit: Damage times AttackSpeed.
                case EINFO_DATA_FIELD.ABILITY_IMP_DPS:
                    var umid = model as UnitModel;
                    var abid = BaseModel<AbilityModel>.FindByName(umid.OnHit, 1);

                    var umiu = BaseModel<UnitModel>.FindByName(abid.SpawnUnit, abid.SpawnUnitLevel);
                    dataFloat = umiu.Damage * umiu.AttackSpeed;
                    dataField = dataFloat.ToString();
                    if (isUpgrading) {
                        umid = nextModelLevel as UnitModel;
                        abid = BaseModel<AbilityModel>.FindByName(umid.OnHit, 1);
                        umiu = BaseModel<UnitModel>.FindByName(abid.SpawnUnit, abid.SpawnUnitLevel);
                        dataFloatUpgrade = umiu.Damage * umiu.AttackSpeed;
                    }
                    break;

                // A fixed percentage, equal at both levels, so no upgrade text appears.
                case EINFO_DATA_FIELD.ABILITY_THRON_ARMOR_DMG_REFLECT:

                    dataFloat = 50;
                    dataField = dataFloat.ToString();
                    if (isUpgrading) {
                        dataFloatUpgrade = 50;
                    }
                    dataPercentileChar = "%";
                    break;
                // DamageMirrorMult of the OnClick ability's affect-properties record, as a
                // percentage.
                case EINFO_DATA_FIELD.ABILITY_THRON_WALL_DMG_REFLECT:
                    var umtwdr = model as UnitModel;
                    var abtwdr = BaseModel<AbilityModel>.FindByName(umtwdr.OnClick, 1);
                    var aptwdr = BaseModel<AffectPropertiesModel>.FindByName(abtwdr.AffectProperties, 1);
                    dataFloat = aptwdr.DamageMirrorMult;
                    dataField = dataFloat.ToString();
                    if (isUpgrading) {
                        umtwdr = nextModelLevel as UnitModel;
                        abtwdr = BaseModel<AbilityModel>.FindByName(umtwdr.OnClick, 1);
                        aptwdr = BaseModel<AffectPropertiesModel>.FindByName(abtwdr.AffectProperties, 1);
                        dataFloatUpgrade = aptwdr.DamageMirrorMult;
                    }
                    dataPercentileChar = "%";
                    break;
                // DamageTakenToHPMult of the same kind of record, as a percentage.
                case EINFO_DATA_FIELD.ABILITY_THRON_WALL_DMG_HEAL:
                    var umtwdh = model as UnitModel;
                    var abtwdh = BaseModel<AbilityModel>.FindByName(umtwdh.OnClick, 1);
                    var aptwdh = BaseModel<AffectPropertiesModel>.FindByName(abtwdh.AffectProperties, 1);
                    dataFloat = aptwdh.DamageTakenToHPMult;
                    dataField = dataFloat.ToString();
                    if (isUpgrading) {
                        umtwdh = nextModelLevel as UnitModel;
                        abtwdh = BaseModel<AbilityModel>.FindByName(umtwdh.OnClick, 1);
                        aptwdh = BaseModel<AffectPropertiesModel>.FindByName(abtwdh.AffectProperties, 1);
                        dataFloatUpgrade = aptwdh.DamageTakenToHPMult;
                    }
                    dataPercentileChar = "%";
                    break;

                // Text only. The default is ground-only, so a model that is neither a building nor
                // a trap shows the ground word; buildings and traps supply their own flags.
                case EINFO_DATA_FIELD.TARGET_TYPE:
                    bool targetsGround = true;
                    bool air = false;
                    var bmtt = model as BuildingModel;
                    if (bmtt != null) {
                        targetsGround = bmtt.GroundTargets;
                        air = bmtt.AirTargets;
                    } else {
                        var tmtt = model as TrapModel;
                        if (tmtt != null) {
                            targetsGround = tmtt.GroundTrigger;
                            air = tmtt.AirTrigger;
                        }
                    }
                    string text = string.Empty;
                    // When both flags are set, the "both" word is picked. When neither is set, the
                    // text stays empty.
                    if (targetsGround && air) {
                        text = TextModel.findByNameAndReplaceLbs(TID.TID_WORD_BOTH);
                    } else if (targetsGround) {
                        text = TextModel.findByNameAndReplaceLbs(TID.TID_WORD_GROUND);
                    } else if (air) {
                        text = TextModel.findByNameAndReplaceLbs(TID.TID_WORD_AIR);
                    }
                    dataField = text;
                    break;
            }


            // Runs for every case, so a case that sets a suffix but leaves dataField empty shows
            // the suffix alone.
            if (!string.IsNullOrEmpty(dataPercentileChar)) {
                dataField += dataPercentileChar;
            }
            // Builds the upgrade text from the signed difference between the next-level and
            // current numbers. It is skipped when the next-level number is 0, or when
            // ENERGY_TIME_SEC has built its own text. A zero difference leaves the text empty.
            if (dataFloatUpgrade != 0 && showCurrentData) {
                var dif = (dataFloatUpgrade - dataFloat);
                if (dif != 0) {
                    // Positive differences get a plus sign; negative ones keep the minus from
                    // ToString. Format "0.#" keeps at most one decimal: 150 − 120 gives "+30", and
                    // a difference of 0.333 gives "+0.3".
                    dataFloatProgress = ((dif > 0) ? "+" : string.Empty) + (dif).ToString("0.#");

                    // For the mana charge tower's DMG field, the dash figure gets its own
                    // difference. Each level's damage per second is scaled by that level's base
                    // and phases, truncated, and then subtracted. Example: 20 → 45 now and 30 → 67
                    // next gives "+10-22".
                    if (model.getTID() == TID.TID_BUILDING_MANA_CHARGE_TOWER && type == EINFO_DATA_FIELD.DMG) {
                        var bm8 = nextModelLevel as BuildingModel;
                        int cm = (int)(dataFloatUpgrade * Mathf.Pow(bm8.ManaChargeExponentialBaseDmg, bm8.ManaChargeMaxPhases - 1));
                        var bm9 = model as BuildingModel;
                        cm -= (int)(dataFloat * Mathf.Pow(bm9.ManaChargeExponentialBaseDmg, bm9.ManaChargeMaxPhases - 1));
                        dataFloatProgress += "-" + cm;
                    }
                    // The suffix is added to the upgrade text too, after any mana-charge figure.
                    if (!string.IsNullOrEmpty(dataPercentileChar)) {
                        dataFloatProgress += dataPercentileChar;
                    }
                }


            }
            // The upgrade text reaches setData only while upgrading; info views always get an
            // empty string.
            setData(model, type, dataField, isUpgrading ? dataFloatProgress : string.Empty);

    }


    /// <summary>
    /// Writes the prepared strings and the icon into the cached components, so init must have run
    /// first. EMPTY_SPACE clears the icon and label; every other type enables the icon and sets its
    /// label.
    /// </summary>
    void setData(ICommonModel model, EINFO_DATA_FIELD type, string fieldAmount, string fieldUpgradeAmount) {

        Sprite data = null;
        // setImage is skipped for EMPTY_SPACE, so the spacer leaves the sprite null without
        // logging a missing image.
        if (type != EINFO_DATA_FIELD.EMPTY_SPACE)
            data = setImage(model, type);
        _fieldImage.sprite = data;
        if (type != EINFO_DATA_FIELD.EMPTY_SPACE) {
            _fieldImage.enabled = true;
            // The label key is built from the enum name, e.g. HP gives "TID_WORD_HP", so renaming
            // an enum member changes which text is looked up.
            _fieldText.text = TextModel.findByNameAndReplaceLbs("TID_WORD_" + type.ToString());
        } else {
            _fieldImage.enabled = false;
            _fieldText.text = string.Empty;
        }
        _fieldAmount.text = fieldAmount;

        // The upgrade text is shown only when it is non-empty and not exactly "0"; anything else,
        // such as "+0.1", is shown as given.
        bool dataAppear = !string.IsNullOrEmpty(fieldUpgradeAmount) && fieldUpgradeAmount.CompareTo("0") != 0;

        if (dataAppear) {

            _fieldUpgradeAmount.text = fieldUpgradeAmount;
        } else {
            _fieldUpgradeAmount.text = string.Empty;
        }
    }


    /// <summary>
    /// Returns the row's icon. The two ogre field types use the model's own UI sprite. Every other
    /// type looks up the sprite named by getNameImageFromEIndoDataField in the GUI sprite cache.
    /// </summary>
    Sprite setImage(ICommonModel model, EINFO_DATA_FIELD type) {
        Sprite d = null;


        switch (type) {
            case EINFO_DATA_FIELD.ABILITY_OGRE_RAGE_ALL_STATS:
               d = model.getUISprite();
                break;
            case EINFO_DATA_FIELD.ABILITY_OGRE_BERZERK_ALL_STATS:
                d = model.getUISprite();
                break;
            default:
                if (type != EINFO_DATA_FIELD.EMPTY_SPACE) {
                    d = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite(getNameImageFromEIndoDataField(type));
                }
                break;
        }


        // A null sprite for any type except EMPTY_SPACE is logged as an error with the type and
        // sprite name, including types mapped to an empty name. The null is still returned and
        // assigned as the sprite.
        if (d == null && type != EINFO_DATA_FIELD.EMPTY_SPACE)
            Debug.LogError("Image field Not Found: Type:" + type + "  path:" + getNameImageFromEIndoDataField(type));
        return d;

    }

    /// <summary>
    /// Maps a field type to a GUI sprite name. It is public and static, so callers can use it
    /// without a row. Several types share one icon; many damage-like fields map to the sword.
    /// </summary>
    public static string getNameImageFromEIndoDataField(EINFO_DATA_FIELD infoData) {
        switch (infoData) {
            // EMPTY_SPACE breaks out to the final return and, like any unmapped type going through
            // default, yields an empty name.
            case EINFO_DATA_FIELD.EMPTY_SPACE:
                break;
            case EINFO_DATA_FIELD.RESURRECTION_HOUSING_SPACE:
            case EINFO_DATA_FIELD.DOOM_TOWER_INPUT_ACTIVATION:
                return "gui_defense_army_count_icon";
            case EINFO_DATA_FIELD.HP:
            case EINFO_DATA_FIELD.EGG_HEALTH:
                return "gui_heart_icon";
            case EINFO_DATA_FIELD.DMG:
            case EINFO_DATA_FIELD.DMG_BUILDING:
            case EINFO_DATA_FIELD.THUNDER_STONE_DAMAGE:
            case EINFO_DATA_FIELD.DMG_BUILDING_WALL:
            case EINFO_DATA_FIELD.ATTACK_MULTIPLIER:
            case EINFO_DATA_FIELD.CHARGE_DAMAGE_MULTIPLIER:
            case EINFO_DATA_FIELD.ABILITY_IGNITER_FIRE_POWER_ATTACK_SPEED:
                return "gui_sword_icon";
            case EINFO_DATA_FIELD.DIE_DMG:
                return "gui_sword_icon";

            case EINFO_DATA_FIELD.TRAINING_COST:
                return "gui_food_icon";
            case EINFO_DATA_FIELD.SIZE:
                return "gui_small_unit_icon";
            case EINFO_DATA_FIELD.RANGE:
                return "gui_projectile_icon";
            case EINFO_DATA_FIELD.FAVORITE_TARGET:
                return "gui_target_icon";
            case EINFO_DATA_FIELD.TRAINING_TIME:
            case EINFO_DATA_FIELD.ENERGY_TIME_SEC:
                return "gui_clock_icon";

            case EINFO_DATA_FIELD.MOVEMENT_SPEED:
                return "gui_unit_running_icon";
            case EINFO_DATA_FIELD.RADIUS:
                return "gui_radius_icon";
            case EINFO_DATA_FIELD.MANA_COST:
                return "gui_mana_bottle_icon";
            case EINFO_DATA_FIELD.HEAL_PER_SEC:
                return "gui_red_cross_icon";

            case EINFO_DATA_FIELD.BUFF_DURATION:
                return "gui_clock_icon";
            case EINFO_DATA_FIELD.DURATION:
                return "gui_clock_icon";
            case EINFO_DATA_FIELD.NUMBER_UNITS:
                return "gui_small_unit_icon";


            case EINFO_DATA_FIELD.DAMAGE_TAKEN_DECREASE:
                return "gui_sword_icon";
            case EINFO_DATA_FIELD.DAMAGE_INCREASE:
                return "gui_sword_icon";
            case EINFO_DATA_FIELD.ATTACK_SPEED_INCREASE:
                return "gui_sword_icon";
            case EINFO_DATA_FIELD.SPEED_INCREASE:
                return "gui_unit_running_icon";
            case EINFO_DATA_FIELD.MANA_STORAGE:
                return "gui_mana_bottle_stored_icon";

            case EINFO_DATA_FIELD.GOLD_CAPACITY:
                return "gui_gold_capacity_icon";
            case EINFO_DATA_FIELD.GOLD_PRODUCTION:
                return "gui_gold_production_icon";
            case EINFO_DATA_FIELD.GOLD_STORAGE:
                return "gui_gold_storage_icon";


            case EINFO_DATA_FIELD.FOOD_CAPACITY:
                return "gui_food_capacity_icon";
            case EINFO_DATA_FIELD.FOOD_PRODUCTION:
                return "gui_food_production_icon";
            case EINFO_DATA_FIELD.FOOD_STORAGE:
                return "gui_food_storage_icon";

            case EINFO_DATA_FIELD.STONE_STORAGE:
                return "gui_stone_capacity_icon";
            case EINFO_DATA_FIELD.STONE_CAPACITY:
                return "gui_stone_capacity_icon";
            case EINFO_DATA_FIELD.STONE_PRODUCTION:
                return "gui_stone_capacity_icon";


            case EINFO_DATA_FIELD.GEM_CAPACITY:
                return "gui_gem_icon";
            case EINFO_DATA_FIELD.GEM_PRODUCTION:
                return "gui_gem_icon";

            case EINFO_DATA_FIELD.UNIT_PRODUCTION_LIMIT:
                return "gui_small_unit_icon";

            case EINFO_DATA_FIELD.HOUSING_SPACE:
            case EINFO_DATA_FIELD.ABILITY_UNIT_SPAWN:
            case EINFO_DATA_FIELD.ABILITY_UNIT_SPAWN_GROUND:
            case EINFO_DATA_FIELD.ABILITY_UNIT_SPAWN_AIR:
                return "gui_small_unit_icon";
            case EINFO_DATA_FIELD.HERO_HOUSING_SPACE:
                return "gui_small_unit_icon";

            case EINFO_DATA_FIELD.SPELL_SPACE:
                return "gui_spell_book_icon";
            case EINFO_DATA_FIELD.DAMAGE_TYPE:
                return "gui_sword_icon";
            case EINFO_DATA_FIELD.MAX_HOUSING_EFFECTED:
                return "gui_small_unit_icon";
            case EINFO_DATA_FIELD.TRIGGER_RADIUS:
                return "gui_radius_icon";
            case EINFO_DATA_FIELD.EFFECT_RADIUS:
                return "gui_radius_icon";

            case EINFO_DATA_FIELD.ATTACK_SPEED_REDUCTION:
                return "gui_sword_icon";
            case EINFO_DATA_FIELD.SPEED_REDUCTION:
                return "gui_unit_running_icon";

            case EINFO_DATA_FIELD.ARMY_MARCH_SPEED_INCREASE:
                return "gui_unit_running_icon";
            case EINFO_DATA_FIELD.DONATION_MARCH_SPEED_INCREASE:
                return "gui_unit_running_icon";
            case EINFO_DATA_FIELD.EXPLODER_HP:
                return "gui_heart_icon";
            case EINFO_DATA_FIELD.EXPLODERS:
                return "gui_small_unit_icon";
            case EINFO_DATA_FIELD.LIFES:
                return "gui_heart_icon";
            case EINFO_DATA_FIELD.SKELETON_LEVEL:
                return "gui_small_unit_icon";
            case EINFO_DATA_FIELD.UNIQUE_DMG:
                return "gui_sword_icon";
            case EINFO_DATA_FIELD.MANA_PER_HIT:
                return "gui_mana_bottle_icon";
            case EINFO_DATA_FIELD.POISON_DAMAGE_PER_SECOND:
                return "gui_sword_icon";
            case EINFO_DATA_FIELD.MANA_THRESHOLD:
                return "gui_mana_bottle_icon";

            case EINFO_DATA_FIELD.HOUSING_PER_MANA:
                return "gui_small_unit_icon";
            case EINFO_DATA_FIELD.SPELL_SLOT:
                return "gui_mana_bottle_icon";
            case EINFO_DATA_FIELD.UNIT_TRAINING_MULTIPLIER:
                return "gui_small_unit_icon";

            case EINFO_DATA_FIELD.ABILITY_DIVINE_HEAL:
                return "gui_red_cross_icon";

            case EINFO_DATA_FIELD.EXPLOSION_DAMAGE:
            case EINFO_DATA_FIELD.ABILITY_JUSTICE_OF_LIGHT_ATTACK_SPEED_MULTIPLIER:
                return "gui_sword_icon";
            case EINFO_DATA_FIELD.ABILITY_JUSTICE_OF_LIGHT_SPEED:
                return "gui_unit_running_icon";
            case EINFO_DATA_FIELD.ABILITY_JUSTICE_OF_LIGHT_DAMAGE_REDUCTION:
                return "gui_sword_icon";
            case EINFO_DATA_FIELD.ABILITY_GOBLIN_BARREL:
                return "gui_heart_icon";
            case EINFO_DATA_FIELD.ABILITY_GOBLIN_EXPLOSION_DAMAGE:
                return "gui_sword_icon";
            case EINFO_DATA_FIELD.ABILITY_SUPER_GOBLIN_BARREL:
                return "gui_small_unit_icon";
            case EINFO_DATA_FIELD.ABILITY_ICE_PUNCH_FREEZE_DURATION:
            case EINFO_DATA_FIELD.ABILITY_IGNITER_FIRE_POWER_DURATION:
                return "gui_clock_icon";
            case EINFO_DATA_FIELD.ABILITY_SNOW_STORM_FREEZE_DURATION:
                return "gui_clock_icon";
            case EINFO_DATA_FIELD.ABILITY_SNOW_STORM_DPS:
                return "gui_sword_icon";
            case EINFO_DATA_FIELD.ABILITY_EXPOSE_WEAKNESS_DAMAGE_INCREASE:
                return "gui_projectile_icon";
            case EINFO_DATA_FIELD.ABILITY_BEAST_TRASFORMATION_DPS:
                return "gui_sword_icon";

            case EINFO_DATA_FIELD.ABILITY_MOVEMENT_SPEED:
                return "gui_unit_running_icon";

            case EINFO_DATA_FIELD.ABILITY_OGRE_RAGE_ALL_STATS:
                // setImage takes the model's own sprite for these two types, so these names serve
                // only in the error log text, not for loading.
                return "Ogre king sprite";
            case EINFO_DATA_FIELD.ABILITY_OGRE_BERZERK_ALL_STATS:
                return "Ogre king sprite";

            case EINFO_DATA_FIELD.ABILITY_FOCUS_ATTACK_SPEED:
                return "gui_sword_icon";
            case EINFO_DATA_FIELD.ABILITY_NIGHT_WALK_DURATION:
                return "gui_clock_icon";

            case EINFO_DATA_FIELD.ABILITY_NIGHT_WALK_RADIUS:
                return "gui_radius_icon";

            case EINFO_DATA_FIELD.ABILITY_HEALING_RAIN_HEAL_PER_SECOND:
                return "gui_red_cross_icon";
            case EINFO_DATA_FIELD.ABILITY_HEALING_RAIN_RADIUS:
                return "gui_radius_icon";

            case EINFO_DATA_FIELD.ABILITY_EARTH_FURY_DAMAGE:
                return "gui_sword_icon";

            case EINFO_DATA_FIELD.ABILITY_REAPER_SLICE_DPS:
                return "gui_sword_icon";

            case EINFO_DATA_FIELD.ABILITY_UNHOLY_REBIRTH_NUMBER_OF_SKELETONS:
                return "gui_small_unit_icon";

            case EINFO_DATA_FIELD.ABILITY_IGNITER_FIRE_SPREAD_COPIES:
                return "gui_small_unit_icon";

            case EINFO_DATA_FIELD.ABILITY_IMP_HEALTH:
                return "gui_heart_icon";
            case EINFO_DATA_FIELD.ABILITY_IMP_DPS:
                return "gui_sword_icon";

            case EINFO_DATA_FIELD.ABILITY_THRON_ARMOR_DMG_REFLECT:
                return "gui_sword_icon";
            case EINFO_DATA_FIELD.ABILITY_THRON_WALL_DMG_REFLECT:
                return "gui_sword_icon";
            case EINFO_DATA_FIELD.ABILITY_THRON_WALL_DMG_HEAL:
                return "gui_red_cross_icon";

            case EINFO_DATA_FIELD.TARGET_TYPE:
                return "gui_target_icon";
            default:
                return string.Empty;

        }

        return "";
    }







}
