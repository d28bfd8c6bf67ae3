/*
 * Shows a fire sprite that follows the owner unit's fire-line projectile while it fires. Init
 * resolves the owner and takes the projectile from its current weapon, which must be a
 * WeaponFireLine. It scales the sprite by 1.5 and rotates it along the projectile's direction.
 * UpdateEffect moves the sprite each frame and completes once firing stops or the owner is
 * disabled.
 */
using UnityEngine;
using Cocos2D;

public class VisualDragonProjectileComponent : SXVisualEffectComponent {

    public const int ID = 33;
    
    private FireLineProjectile fireLineProjectile;
    private Unit owner;

    public override int Id {
        get {
            return ID;
        }
    }


    public override void Init(EffectModel model, SXEffect parent) {
        base.Init(model, parent);
        spRen.sprite = SpriteCache<Prot2DSpriteCache>.Instance.spriteFrameByName("fire_projectile", "textures/upc");
        int ownerID = (int)parent.Args[EffKey.owner_id];
        owner = (Unit)Singleton<EntityManager>.Instance.getEntityFromID(ownerID);
        var weapon = ((WeaponFireLine)owner.getWeaponSys().getCurrentWeapon());
        fireLineProjectile = weapon.FireLineProjectile;
        trans.localPosition = Vector3.zero;
        trans.localScale = new Vector3(1.5f, 1.5f,1.5f);
        // Atan2 returns radians, and multiplying by about 57.295 converts them to degrees, so a
        // direction of (0, 1) gives 90.
        float dir = Mathf.Atan2(fireLineProjectile.Dir.y, fireLineProjectile.Dir.x);
        float deg = dir * 57.295f;
        trans.setRotationZ(deg);
        State = EState.Running;
    }

    public override EState UpdateEffect() {
        base.UpdateEffect();
        if(fireLineProjectile.Firing && !owner.isDisabled()) {
            // The sprite is drawn half a unit above the projectile's current position.
            trans.position = fireLineProjectile.CurrentPosition + new Vector2(0, 0.5f);
        } else {
            State = EState.Completed;
        }
        return State;
    }

    public override void ResetNEffectComponent() {
        base.ResetNEffectComponent();
        // Clears the sprite and the projectile so that a pooled instance keeps no link to its last
        // shot.
        spRen.sprite = null;
        fireLineProjectile = null;
        trans.localPosition = Vector3.zero;
        trans.position = Vector3.zero;
    }
    public static SXEffectComponent GetInstance(EffectModel model) {
        SXEffectComponent effectComponent;
        if (!SXEffectComponentPool.TryPop(ID, out effectComponent)) {
            var gObj = new GameObject("VisualDragonProjectileComponent");
            gObj.AddComponent<SpriteRenderer>();
            effectComponent = gObj.AddComponent<VisualDragonProjectileComponent>();
        }
        return effectComponent;
    }
}
