/*
 * Draws a cyan ellipse outline that is rebuilt around the transform's current position every
 * frame, reusing the circle set-up inherited from VisualCircleComponent. Init applies the colour
 * and shows the outline, and UpdateEffect recomputes the vertices so the ring moves with the
 * object.
 */
using System;
using UnityEngine;
using Cocos2D;

public class VisualFreezeDragComponent : VisualCircleComponent {
    new public const int ID = 25;
    public override int Id {
        get {
            return ID;
        }
    }
    public static readonly Color StartColor = new Color(0f, 1f, 1f, 0.5f);

    public override void Init(EffectModel model, SXEffect parent){
        base.Init(model, parent);
        spRen.color = StartColor;
        Show();
        State = EState.Running;
    }

    public override EState UpdateEffect(){
        // Re-centring every frame makes the ring track the transform, while the radii and point
        // count set up at Init stay fixed.
        center = trans.position;
        LineRendererComp.UpdateVertices(center.x,center.y,elipseRad.x,elipseRad.y,0f,vertices);
        lineRenderer.SetPositions(vertices);
        return State;
    }

    public static new SXEffectComponent GetInstance(EffectModel model)
    {
        SXEffectComponent comp;
        // Pops a pooled instance by ID or builds one from the Range prefab; the result is returned
        // as the base component type.
        if (!SXEffectComponentPool.TryPop(ID, out comp))
        {
            var resource = Resources.Load<GameObject>("items/complements/range/Range");
            var attackEffect  = UnityEngine.Object.Instantiate(resource);
            attackEffect.name = "VisualHealAreaDragComponent";
            comp = attackEffect.AddComponent<VisualFreezeDragComponent>();
        }
        return comp;
    }

}
