/*
 * Sends a revive request to a projectile's single target on impact. The request carries the unit
 * to revive, its level, the count, the shooter's player and the stored buildingAssId. Projectiles
 * with a nonzero damage radius throw.
 */
using System;
using EvtaDor.Messages;

public class ImpactReviveBehaviour : ProjectileImpactBase {

    public UnitModel unitModel;
    public int buildingAssId;
    public ImpactReviveBehaviour(UnitModel unitModel, int buildingAssId) : base(unitModel.HitEffect) {
        this.unitModel = unitModel;
        this.buildingAssId = buildingAssId;
    }

    public override void impact(Projectile projectile) {
        base.impact(projectile);
        if(projectile.damageRadius == 0) {
            // The explicit byte cast keeps only the low 8 bits in an unchecked context; e.g. a
            // ReviveCount of 300 becomes 44.
            UnitRevive unitRev = new UnitRevive(unitModel.ReviveUnit, unitModel.ReviveUnitLevel,
                                        (byte)unitModel.ReviveCount, projectile.getPlayer(), buildingAssId);
            SingletonMono<MessageDispatcher>.Instance.DispatchMsg(0, projectile.shooterId,
                                                                    projectile.targetId,
                                                                    MessageType.Msg_ReviveTo,
                                                                   unitRev);
        } else {
            throw new NotImplementedException("revive for agro projectiles is not implemented");
        }
    }
}
