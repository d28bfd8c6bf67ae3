using UnityEngine;
using Cocos2D;


/// <summary>
/// Circle component that follows the dragged unit, redrawing the circle
/// at the current position every update.
/// </summary>
public class VisualUnitDragComponent : VisualCircleComponent {
    public const int ID = 21;
    public static readonly Color StartColor = new Color(255f/255f, 255f/255f, 255f/255f, 255f/255f);

    public override int Id {
        get { return ID; }
    }

    public override void Init(EffectModel model, SXEffect parent) {
        base.Init(model, parent);
        spRen.color = StartColor;
        reversed = true;
        Show();
        State = EState.Running;
        return;
    }

    public override EState UpdateEffect() {
        center     = trans.position;
        LineRendererComp.UpdateVertices(center.x, center.y,
                                        elipseRad.x, elipseRad.y,
                                        0, vertices);
        lineRenderer.SetPositions(vertices);
        return State;
    }
    
    // Returns a pooled VisualUnitDragComponent, or creates a new one
    // from the range prefab.
    public static SXEffectComponent GetInstance(EffectModel model) {
        SXEffectComponent comp;
        if(!SXEffectComponentPool.TryPop(VisualUnitDragComponent.ID, out comp)){
            GameObject template =  Resources.Load<GameObject>("items/complements/range/Range");
            GameObject go       =  GameObject.Instantiate(template);
            go.name = "VisualUnitDragComponent";
            comp = go.AddComponent<VisualUnitDragComponent>();
        }
        return comp;
    }
}
