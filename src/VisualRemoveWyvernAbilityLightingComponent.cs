/*
 * Sets the owner's chain-lightning weapon so its next bolt is drawn white, then finishes
 * immediately; this component draws nothing itself.
 */
using Cocos2D;
using UnityEngine;

public class VisualRemoveWyvernAbilityLightingComponent : SXVisualEffectComponent
{
	public const int ID = 35;

	public VisualRemoveWyvernAbilityLightingComponent()
	{
	}

	public override int Id
	{
		get { return ID; }
	}

    public override void Init(EffectModel model, SXEffect parent)
    {
        base.Init(model, parent);
	    int ownerId = (int) parent.Args[EffKey.owner_id];
		var owner = (Unit) Singleton<EntityManager>.Instance.getEntityFromID(ownerId);

		// The owner must be a Unit whose current weapon is a WeaponChainLighting; otherwise the
		// casts throw InvalidCastException.
		WeaponChainLighting weapon = (WeaponChainLighting) (owner.getWeaponSys().getCurrentWeapon());


		weapon.ChainLighting.NextLightingColor = Color.white;


        // Completed inside Init, so UpdateEffect only reports that state.
        State = EState.Completed;
    }

	
	
	public override EState UpdateEffect()
    {
        base.UpdateEffect();
        return State;
    }

    /// <summary>
    /// Left empty so no sorting layer is set, as this object carries no renderer.
    /// </summary>
    protected override void setIsoLayer()
    {
        
    }

    public override void ResetNEffectComponent()
    {
        base.ResetNEffectComponent();
    }


	public static SXEffectComponent GetInstance(EffectModel model)
	{
		SXEffectComponent comp;
		if (!SXEffectComponentPool.TryPop(ID, out comp))
		{
			GameObject gameObject = new GameObject("VisualRemoveWyvernAbilityLightingComponent");
			comp = gameObject.AddComponent<VisualRemoveWyvernAbilityLightingComponent>();
		}

		return comp;
	}

}
