/*
 * Defines a projectile subtype that hands all setup to the base Projectile and records its state
 * as four floats: the target position, then the current position, x before y. SaveState writes
 * these values and AssertState checks them in the same order. The two methods must change
 * together: a value added to one needs adding to the other at the same position.
 */
using Prot2D.MemStream;
using UnityEngine;

public class BallisticProjectile : Projectile {
    public BallisticProjectile():base() {}

    protected override void Awake() {
        base.Awake();
    }

    /// <summary>
    /// Forwards every argument unchanged to the base init and always returns true.
    /// </summary>
    public override bool init(
        BattleMap world, Player p, int shooterId, int targetId, Vector2 originPos, Vector2 targetPos,
        int damage, int damageRadius, int damage2, int damageRadius2, int damage3, int damageRadius3, bool targetUnits, bool targetBuildings, bool targetTraps,
        bool targetDeadCharacters, bool groundTargets, bool airTargets,
        ProjectileModel projectileInfo, ProjectileImpactBase impBehaviour) {
        base.init(world, p, shooterId, targetId, originPos, targetPos,
            damage, damageRadius, damage2, damageRadius2, damage3, damageRadius3, targetUnits, targetBuildings, targetTraps,
            targetDeadCharacters, groundTargets, airTargets,
            projectileInfo, impBehaviour);
        return true;
    }

    /// <summary>
    /// Writes targetPos.x, targetPos.y, position.x, position.y, so anything that reads this
    /// snapshot must consume them in that order.
    /// </summary>
    public override void SaveState(TMemoryStream memStream) {
        memStream.WriteFloat(targetPos.x);
        memStream.WriteFloat(targetPos.y);
        memStream.WriteFloat(position.x);
        memStream.WriteFloat(position.y);
    }
    public override void RestoreState(TMemoryStream memStream) {
        throw new System.NotImplementedException();
    }
    public override void AssertState(TMemoryStream memStream) {
        memStream.LogAssertValue(targetPos.x, "BallisticProjectile::targetPos.x");
        memStream.LogAssertValue(targetPos.y, "BallisticProjectile::targetPos.y");
        memStream.LogAssertValue(position.x, "BallisticProjectile::position.x");
        memStream.LogAssertValue(position.y, "BallisticProjectile::position.x");
    }
}
