/*
 * Shows a yellow range circle using geometry and a line renderer inherited from
 * VisualCircleComponent. Every frame it rebuilds the vertices around the transform's current
 * position, so the circle follows the object wherever it moves.
 */
using System;
using Cocos2D;
using UnityEngine;

public class VisualResurrectionDragComponent : VisualCircleComponent
{
    public static readonly Color StartColor = Color.yellow;

    public const int ID = 28;

    public override int Id
    {
        get { return ID; }
    }

    public override void Init(EffectModel model, SXEffect parent)
    {
        base.Init(model, parent);
        spRen.color = StartColor;
        Show();
        // Nothing in this class sets Completed.
        State = EState.Running;
    }

    public override EState UpdateEffect()
    {
        // Recomputing from trans.position on each update means moving the object moves the ring;
        // the colour is not refreshed here.
        center = trans.position;
        LineRendererComp.UpdateVertices(center.x, center.y, elipseRad.x, elipseRad.y, 0, vertices);
        lineRenderer.SetPositions(vertices);
        return State;
    }

    public static SXEffectComponent GetInstance(EffectModel model)
    {
        SXEffectComponent comp;
        if (!SXEffectComponentPool.TryPop(ID, out comp))
        {
            var rangeAsset = Resources.Load<GameObject>("items/complements/range/Range");
            var rangeObj = UnityEngine.Object.Instantiate(rangeAsset);
            rangeObj.name = "VisualResurrectionDragComponent";
            comp = rangeObj.AddComponent<VisualResurrectionDragComponent>();
        }

        return comp;
    }
}
