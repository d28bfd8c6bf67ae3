/*
 * Draws an ellipse outline with a LineRenderer and fades it from transparent to orange over
 * FadeInDuration, then marks itself completed. Init places the object from the origin arguments
 * and builds the vertices in Show. A Cocos2D tint action animates an added SpriteRenderer's color,
 * and UpdateEffect copies that color onto the line every frame.
 */
using System;
using UnityEngine;
using Cocos2D;

public class VisualAttackBuildingPredeployComponent : SXVisualEffectComponent {
    public const int ID = 26;
    /// <summary>
    /// Number of line vertices per unit of radius, so a radius of 3 draws 90 vertices.
    /// </summary>
    public const int PIECES_X_RADIUS = 30;
    private const float FadeInDuration = 0.2f;

    public static readonly Color TargetColor = new Color(1f, 0.647f, 0f);//Orange
    private int radius;
    private Vector3[] vertices;
    private Vector2 elipseRad;
    private Vector3 center;
    private LineRenderer lineRenderer;

    public override int Id {
        get {
            return ID;
        }
    }

    protected override void Awake() {
        base.Awake();
        spRen = gameObject.AddComponent<SpriteRenderer>();
    }

    public override void Init(EffectModel model, SXEffect parent) {
        lineRenderer = GetComponent<LineRenderer>();
        base.Init(model, parent);
        radius = (int)Parent.Args[EffKey.radius];
        // A zero radius would give an empty vertex array, so the effect logs the problem and
        // completes at once instead of drawing.
        if(radius == 0) {
            Debug.LogError(parent.ModelZero.Name +  " Has a VisualEffectCircleComponent that the given radius is 0! Please remove the visual effect from Effects.csv");
            State = EState.Completed;
            return;
        }

        float originX = Parent.Args[EffKey.origin_x];
        float originY = Parent.Args[EffKey.origin_y];
        float duration = FadeInDuration;
        if (model.AttachToParent) {
            trans.localPosition = new Vector2(originX, originY);
        } else {
            trans.position = new Vector2(originX, originY);
        }

        // Starts as transparent orange, which is the color the fade-in tint begins from.
        var c = TargetColor;
        c.a = 0;
        spRen.color = c;
        // The width is set here because Show in this class never sets it.
        lineRenderer.SetWidth(1, 1);
        Show();
        FadeIn(duration);
        State = EState.Running;
    }

    private void Show() {
        center = trans.position;
        // The array is kept across pooled reuse and resized only when the radius changes.
        if (vertices == null) {
            vertices = new Vector3[PIECES_X_RADIUS * radius];
        } else if (vertices.Length != PIECES_X_RADIUS * radius) {
            Array.Resize(ref vertices, PIECES_X_RADIUS * radius);
        }
        elipseRad = radius.elipseRadius();
        var height = lineRenderer.materials[0].mainTexture.height;
        // Both axes shrink by texture height / 100 * 1.3; for example, a 10-pixel-high texture
        // gives 0.13.
        var pixelToUnit = (height / 100f) * 1.3f;
        elipseRad.x -= pixelToUnit;
        elipseRad.y -= pixelToUnit;
        lineRenderer.SetVertexCount(vertices.Length);
        LineRendererComp.UpdateVertices(center.x, center.y, elipseRad.x, elipseRad.y, 0, vertices);
        lineRenderer.SetPositions(vertices);
        lineRenderer.SetColors(spRen.color, spRen.color);
    }

    public override EState UpdateEffect() {
        lineRenderer.SetColors(spRen.color, spRen.color);
        return State;
    }

    /// <summary>
    /// Completion follows straight after the tint, so with FadeInDuration 0.2 the effect completes
    /// 0.2 seconds after Init.
    /// </summary>
    void FadeIn(float duration) {
        CCCallFunc c = new CCCallFunc(effectComplete);
        CCSequence c2 = new CCSequence( new CCTintTo(duration, TargetColor), c
        );
        CCActionManagerBattle.Instance.AddAction(c2, spRen, false);
    }

    void effectComplete() {
        State = EState.Completed;
    }

    public override void ResetNEffectComponent() {
        // The tint sequence is cancelled first so that a reused instance cannot receive a late
        // effectComplete.
        CCActionManagerBattle.Instance.RemoveAllActionsFromTarget(spRen);
        base.ResetNEffectComponent();
        radius = 0;
        center = new Vector2();
        elipseRad = new Vector2();
        lineRenderer.SetVertexCount(0);
    }

    /// <summary>
    /// IsoLayer must be top, objects or ground, and any other value throws. Models that use their
    /// owner object are left unchanged.
    /// </summary>
    protected override void setIsoLayer() {
        if(!model.UsesOwnerObject) {
            switch(model.IsoLayer) {
                case "top":
                lineRenderer.sortingLayerName = "ItemsGUI";
                break;
                case "objects":
                lineRenderer.sortingLayerName = "Items";
                break;
                case "ground":
                lineRenderer.sortingOrder = 11;
                lineRenderer.sortingLayerName = "BuildingGround";
                break;
                default:
                throw new Exception("Invalid layer specified for effect: " + model.Name + ". Set it to: top | objects | ground ");
            }
        }
    }

    public static VisualAttackBuildingPredeployComponent GetInstance(EffectModel model) {
        SXEffectComponent effectComponent;
        if (!SXEffectComponentPool.TryPop(ID, out effectComponent)) {
            var prefab = Resources.Load<GameObject>("items/complements/range/Range");
            var gObj = GameObject.Instantiate(prefab);
            gObj.name = "VisualAttackBuildingPredeployComponent";
            effectComponent = gObj.AddComponent<VisualAttackBuildingPredeployComponent>();
        }
        return (VisualAttackBuildingPredeployComponent)effectComponent;
    }
}
