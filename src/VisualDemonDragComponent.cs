/*
 * Shows an ellipse outline in a fixed half-transparent colour that follows the object's transform,
 * using the setup, Show and fields of VisualCircleComponent. This class itself never marks the
 * effect completed.
 */
using UnityEngine;

public class VisualDemonDragComponent : VisualCircleComponent
{
    public const int ID = 19;

    public static readonly Color StartColor = new Color(0.541F, 0.169F, 0.886F, 0.5F);

    public override int Id
    {
        get { return ID; }
    }

    public override void Init(EffectModel model, SXEffect parent)
    {
        base.Init(model, parent);

        spRen.color = StartColor;

        Show();

        State = EState.Running;
    }

    public override EState UpdateEffect()
    {
        // Rebuilds the outline around the current world position on each update, so moving the
        // object moves the ring, while the radii set in Show stay fixed.
        center = trans.position;
        LineRendererComp.UpdateVertices(center.x, center.y, elipseRad.x, elipseRad.y, 0, vertices);
        lineRenderer.SetPositions(vertices);
        return State;
    }

    public static SXEffectComponent GetInstance(EffectModel model)
    {
        SXEffectComponent comp;
        if (!SXEffectComponentPool.TryPop(VisualDemonDragComponent.ID, out comp))
        {
            var res = Resources.Load<GameObject>("items/complements/range/Range");
            var obj = MonoBehaviour.Instantiate(res);
            obj.name = "VisualHealAreaDragComponent";
            comp = obj.AddComponent<VisualDemonDragComponent>();
        }
        return comp;
    }
}
