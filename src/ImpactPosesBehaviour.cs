/*
 * On impact, sends the single target a Msg_StartPosses message with no payload. Projectiles with a
 * nonzero damage radius throw NotImplementedException.
 */
using System;
using EvtaDor.Messages;

public class ImpactPosesBehaviour : ProjectileImpactBase {

    public ImpactPosesBehaviour(string hitEffect):base(hitEffect) {
    }

    public override void impact(Projectile projectile) {
        base.impact(projectile);
        if(projectile.damageRadius == 0) {
            SingletonMono<MessageDispatcher>.Instance.DispatchMsg(0, projectile.shooterId,
                                projectile.targetId,
                                MessageType.Msg_StartPosses, null);
        } else {
            throw new NotImplementedException("revive for agro projectiles is not implemented");
        }
    }
}
