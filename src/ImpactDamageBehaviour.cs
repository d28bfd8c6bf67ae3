/*
 * Deals hit-point damage when a projectile lands: either to the single target or in an area, with
 * up to two further rings outside the first.
 */
using EvtaDor.Messages;

public class ImpactDamageBehaviour : ProjectileImpactBase {

    public ImpactDamageBehaviour(string hitEffect):base(hitEffect) {
    }

    public override void impact(Projectile projectile) {
        base.impact(projectile);
        // A radius of 0 means a single-target hit sent straight to targetId. Any other radius
        // spreads damage through an area effect from 0 out to damageRadius.
        if(projectile.damageRadius == 0) {
            SingletonMono<MessageDispatcher>.Instance.DispatchMsg(0, projectile.shooterId, projectile.targetId, MessageType.Msg_TakeHitPoints, projectile.damageInflicted);
        } else {
            var i = projectile.TriggerInfo();
            i.radiusMin = 0;
            i.radiusMax = projectile.damageRadius;
            new AOE(i, projectile.cell, 1, 1,
            0, MessageType.Msg_TakeHitPoints, projectile.damageInflicted);
        }

        // Each ring starts where the previous one ends and carries its own damage; e.g. radii 1, 3
        // and 5 cover 0–1, 1–3 and 3–5. A ring whose radius is 0 is skipped.
        if(projectile.damageRadius2 > 0) {
            var i2 = projectile.TriggerInfo();
            i2.radiusMin = projectile.damageRadius;
            i2.radiusMax = projectile.damageRadius2;
            new AOE(i2, projectile.cell, 1, 1, 0, MessageType.Msg_TakeHitPoints, projectile.damageInflicted2);
        }

        if(projectile.damageRadius3 > 0) {
            var i3 = projectile.TriggerInfo();
            i3.radiusMin = projectile.damageRadius2;
            i3.radiusMax = projectile.damageRadius3;
            new AOE(i3, projectile.cell, 1, 1, 0, MessageType.Msg_TakeHitPoints, projectile.damageInflicted3);
        }
    }
}
