/*
 * Sends a buff built from the unit model's affect properties to a projectile's single target when
 * it lands, tagged with the shooter's id. Projectiles with a nonzero damage radius throw
 * NotImplementedException.
 */
using System;
using EvtaDor.Messages;

public class ImpactPoisonBehaviour : ProjectileImpactBase {

    public UnitModel unitModel;

    public AffectPropertiesModel apModel;

    public ImpactPoisonBehaviour(UnitModel unitModel) : base(unitModel.HitEffect) {
        apModel = BaseModel<AffectPropertiesModel>.FindByName(unitModel.AffectProperties, 1);
        this.unitModel = unitModel;
    }

    public override void impact(Projectile projectile) {
        base.impact(projectile);
        // Only the single-target case is handled, and a new buff is created on each impact.
        if(projectile.damageRadius == 0) {
            SingletonMono<MessageDispatcher>.Instance.DispatchMsg(0, projectile.shooterId,
                                projectile.targetId,
                                MessageType.Msg_NewAffectProperties,
                               new EntityBuff(apModel, unitModel, projectile.shooterId));
        } else {
            throw new NotImplementedException("revive for agro projectiles is not implemented");
        }
    }

}
