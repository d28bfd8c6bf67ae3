using UnityEngine;
using Cocos2D;
using static EvtaDor.Effects.AEL;


/// <summary>
/// Component that colors the next chain lighting of the owner's current weapon red
/// and completes at once.
/// </summary>
public class VisualWyvernAbilityLightingComponent : SXVisualEffectComponent {
    public const int ID = 34;

    public override int Id {
        get { return ID; }
    }

    public override void Init(EffectModel model, SXEffect parent) {
        base.Init(model, parent);

        int ownerID = (int) parent.Args[EffKey.owner_id];
        Unit owner = (Unit) EntityManager.Instance.getEntityFromID(ownerID);

        WeaponChainLighting weap = (WeaponChainLighting) owner.getWeaponSys().getCurrentWeapon();

        // hackish
        weap.ChainLighting.NextLightingColor = Color.red;
        
        State = EState.Completed;
    }

    public override EState UpdateEffect() {
        base.UpdateEffect();
        return State;
    }

    protected override void setIsoLayer(){
    }

    public override void ResetNEffectComponent() {
        base.ResetNEffectComponent();
    }

    // Returns a pooled VisualWyvernAbilityLightingComponent, or creates a new one.
    public static SXEffectComponent GetInstance(EffectModel model) {
        SXEffectComponent comp;
        if(!SXEffectComponentPool.TryPop(VisualWyvernAbilityLightingComponent.ID, out comp)){
            GameObject go =  new GameObject("VisualWyvernAbilityLightingComponent");
            comp = go.AddComponent<VisualWyvernAbilityLightingComponent>();
        }
        return comp;
    }
}
