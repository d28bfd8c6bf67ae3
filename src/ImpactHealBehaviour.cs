/*
 * Applies a buff from the unit model's affect properties when a projectile lands, using the
 * model's second hit effect for visuals. The buff goes directly to the target when the damage
 * radius is 0. Otherwise it goes through an area effect around the projectile's cell, and an
 * effect scaled to the radius plays there.
 */
using UnityEngine;
using EvtaDor.Messages;

public class ImpactHealBehaviour : ProjectileImpactBase {

    public UnitModel unitModel;

    public AffectPropertiesModel apModel;
    public ImpactHealBehaviour(UnitModel unitModel):base(unitModel.HitEffect2) {
        this.unitModel = unitModel;
        apModel = BaseModel<AffectPropertiesModel>.FindByName(unitModel.AffectProperties, 1);
    }

    public override void impact(Projectile projectile) {
        base.impact(projectile);
        // The buff is built with 0 in the shooter id position, whereas the damage-and-slow
        // behaviour passes projectile.shooterId.
        EntityBuff aff = new EntityBuff(apModel, unitModel, 0);
        if(projectile.damageRadius == 0) {
            SingletonMono<MessageDispatcher>.Instance.DispatchMsg(0, projectile.shooterId,
                                                                    projectile.targetId,
                                                                    MessageType.Msg_NewAffectProperties,
                                                                   aff);
        } else {
            //CREATE AOE WITH THE BUFF 
            AOE.createProjectileAOE(projectile, MessageType.Msg_NewAffectProperties, aff);
            Vector2 spawnPos = GridExtensions.gridSpaceToWorldSpace(projectile.cell, Constants.BATTLE_MAP_GRID_SPACE);
            Locator.getEffectSys().playEffect(hitEffect, new EffectArgs {
            { EffKey.origin_x, spawnPos.x },
            { EffKey.origin_y, spawnPos.y },
            { EffKey.radius,projectile.damageRadius }
            }, false);
        }
    }
}
