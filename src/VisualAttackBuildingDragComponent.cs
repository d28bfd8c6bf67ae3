/*
 * Shows an orange ellipse outline that follows the object. Show in the VisualCircleComponent base
 * fixes the radii once. Each update then rebuilds the vertices around the current trans.position.
 */
using UnityEngine;

public class VisualAttackBuildingDragComponent : VisualCircleComponent {
    public const int ID = 25;
    public static readonly Color StartColor = new Color(1f, 0.647f, 0f);//Orange

    public override int Id {
        get {
            return ID;
        }
    }

    public override void Init(EffectModel model, SXEffect parent) {
        base.Init(model, parent);
        spRen.color = StartColor;
        Show();
        State = EState.Running;
    }

    /// <summary>
    /// Runs every frame with no end condition, so the state stays Running unless it is changed
    /// elsewhere.
    /// </summary>
    public override EState UpdateEffect() {
        center = trans.position;
        LineRendererComp.UpdateVertices(center.x, center.y, elipseRad.x, elipseRad.y, 0, vertices);
        lineRenderer.SetPositions(vertices);
        return State;
    }

    public static SXEffectComponent GetInstance(EffectModel model) {
        SXEffectComponent effectComponent;
        if (!SXEffectComponentPool.TryPop(ID, out effectComponent)) {
            var prefab = Resources.Load<GameObject>("items/complements/range/Range");
            var gObj = GameObject.Instantiate(prefab);
            gObj.name = "VisualAttackBuildingDragComponent";
            effectComponent = gObj.AddComponent<VisualAttackBuildingDragComponent>();
        }
        return effectComponent;
    }
}
