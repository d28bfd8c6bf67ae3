/*
 * Applies a property-changing buff when a projectile lands. The buff is built from a unit's or a
 * building's model, depending on which constructor created the behaviour. With a damage radius of
 * 0 the buff is sent as a message straight to the projectile's target. Otherwise an area effect
 * carries it to everything in range, and a hit effect sized to that radius plays at the
 * projectile's cell. No hit points are sent here, and base.impact is not called.
 */
using UnityEngine;
using EvtaDor.Messages;

public class ImpactDamageAndSlowMovBehaviour : ProjectileImpactBase {

    public UnitModel unitModel;
    public BuildingModel buildingModel;

    /// <summary>
    /// Set by the constructor; decides which of the two model fields is filled and used when the
    /// buff is built.
    /// </summary>
    bool isUnit;//we do this to avoid double casting

    public AffectPropertiesModel afPModel;

    public ImpactDamageAndSlowMovBehaviour(UnitModel unitModel) : base(unitModel.HitEffect) {
        isUnit = true;
        this.unitModel = unitModel;
        afPModel = BaseModel<AffectPropertiesModel>.FindByName(unitModel.AffectProperties, 1);
    }

    public ImpactDamageAndSlowMovBehaviour(BuildingModel buildingModel) : base(buildingModel.HitEffect) {
        isUnit = false;
        this.buildingModel = buildingModel;
        afPModel = BaseModel<AffectPropertiesModel>.FindByName(buildingModel.AffectProperties, 1);
    }

    /// <summary>
    /// A new buff is created on each impact, tagged with the shooter's id.
    /// </summary>
    public override void impact(Projectile projectile) {
        EntityBuff aff;
        if(isUnit) {
            aff =  new EntityBuff(afPModel, unitModel, projectile.shooterId);
        }else {
            aff = new EntityBuff(afPModel, buildingModel, projectile.shooterId);
        }

        if(projectile.damageRadius == 0) {
            SingletonMono<MessageDispatcher>.Instance.DispatchMsg(0, projectile.shooterId,
                                                                    projectile.targetId,
                                                                    MessageType.Msg_NewAffectProperties,
                                                                   aff);
        } else {
            //CREATE AOE WITH THE BUFF 
            AOE.createProjectileAOE(projectile, MessageType.Msg_NewAffectProperties, aff);
            // Converts the projectile's grid cell to world coordinates so the effect is centred on
            // the impact cell.
            Vector2 spawnPos = GridExtensions.gridSpaceToWorldSpace(projectile.cell, Constants.BATTLE_MAP_GRID_SPACE);
            Locator.getEffectSys().playEffect(hitEffect, new EffectArgs {
            { EffKey.origin_x, spawnPos.x },
            { EffKey.origin_y, spawnPos.y },
            { EffKey.radius,projectile.damageRadius }
            }, false);
        }
    }

}
