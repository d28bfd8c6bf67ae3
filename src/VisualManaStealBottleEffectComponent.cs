/*
 * Shows the mana taken by a mana-steal bottle as a floating image plus a number, at an origin from
 * the parent's Args, and finishes inside Init.
 */
using UnityEngine;

public class VisualManaStealBottleEffectComponent : SXVisualEffectComponent
{
    public const int ID = 4;

    public override int Id
    {
        get { return ID; }
    }

    public override void Init(EffectModel model, SXEffect parent)
    {
        base.Init(model, parent);

		var args = Parent.Args;
		float originX = args[EffKey.origin_x];
		float originY = args[EffKey.origin_y];
	    // The cast truncates the float arg, so 12.8 shows as 12.
	    var stolenMana = (int) args[EffKey.mana];

        var floatingElements = EffectLibrary.createFloatingElementInfoImageAndText(originX, originY, stolenMana, ColorExtensions.GainManaBottleTextColor);
        SingletonMono<BattleMap>.Instance.addFloatingElement(floatingElements[0]);
        SingletonMono<BattleMap>.Instance.addFloatingElement(floatingElements[1]);

        // Completed at once, since both floating elements have already been handed to BattleMap.
        State = EState.Completed;
    }

    public override EState UpdateEffect()
    {
        return State;
    }

    public static VisualManaStealBottleEffectComponent GetInstance(EffectModel model)
    {
        SXEffectComponent comp;
        if (!SXEffectComponentPool.TryPop(ID, out comp))
        {
            var go = new GameObject();
            comp = go.AddComponent<VisualManaStealBottleEffectComponent>();
        }
        return (VisualManaStealBottleEffectComponent) comp;
    }
}
