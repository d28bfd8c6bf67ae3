/*
 * Abstract base for effects that outline an ellipse with a LineRenderer whose color follows an
 * added SpriteRenderer. Init reads the radius and origin from the parent's arguments and places
 * the object, but does not draw. Subclasses set spRen's color and then call Show to build the
 * vertices. Reset clears the geometry for pooling but keeps the vertex array.
 */
using System;

using Cocos2D;

using UnityEngine;

public abstract class VisualCircleComponent : SXVisualEffectComponent {
    /// <summary>
    /// Number of vertices per unit of radius, so a radius of 2 draws 60 points.
    /// </summary>
    public const int PIECES_X_RADIUS = 30;

    protected int radius;
    protected Vector3[] vertices;
    protected Vector2 elipseRad;
    protected Vector3 center;
    protected LineRenderer lineRenderer;
    /// <summary>
    /// When true, Show grows the ellipse by the texture-based margin instead of shrinking it, and
    /// passes a width of -1.
    /// </summary>
    protected bool reversed = false;

    protected override void Awake() {
        base.Awake();
        spRen = gameObject.AddComponent<SpriteRenderer>();
    }

    public override void Init(EffectModel model, SXEffect parent) {
        lineRenderer = GetComponent<LineRenderer>();
        base.Init(model, parent);
        radius = (int)Parent.Args[EffKey.radius];
        // A zero or negative radius throws here, before the position is set.
        ThrowIfRadiusZero(radius);   

        float originX = Parent.Args[EffKey.origin_x];
        float originY = Parent.Args[EffKey.origin_y];
        if (model.AttachToParent) {
            trans.localPosition = new Vector2(originX, originY);
        } else {
            trans.position = new Vector2(originX, originY);
        }
    }

    protected void Show() {
        center = trans.position;
        if (vertices == null){
            vertices = new Vector3[PIECES_X_RADIUS * radius];
        } else if(vertices.Length != PIECES_X_RADIUS * radius) {
            Array.Resize(ref vertices, PIECES_X_RADIUS * radius);
        }
        elipseRad = radius.elipseRadius();
        // The margin is texture height / 100 * 1.3. For example, a 20-pixel-high texture gives
        // 0.26, which is subtracted from both axes, or added when reversed.
        var height = lineRenderer.materials[0].mainTexture.height;
        var pixelToUnit = (height / 100f) * 1.3f;
        if(reversed) {
            elipseRad.x += pixelToUnit;
            elipseRad.y += pixelToUnit;
        } else {
            elipseRad.x -= pixelToUnit;
            elipseRad.y -= pixelToUnit;
        }
        lineRenderer.SetWidth(reversed ? -1 : 1, reversed ? -1 : 1);
        lineRenderer.SetVertexCount(vertices.Length);
        LineRendererComp.UpdateVertices(center.x, center.y, elipseRad.x, elipseRad.y, 0, vertices);
        lineRenderer.SetPositions(vertices);
        lineRenderer.SetColors(spRen.color, spRen.color);
    }

    protected void ThrowIfRadiusZero(float radius) {
        if(radius <= 0) {
            throw new ArgumentException("Radius cannot be below or 0");
        }
    }

    public override void ResetNEffectComponent() {
        base.ResetNEffectComponent();
        radius = 0;
        center = new Vector2();
        elipseRad = new Vector2();
        // The vertices array keeps its length for the next use; Show resizes it only if the radius
        // differs.
        lineRenderer.SetVertexCount(0);
    }

    /// <summary>
    /// top, objects and ground map to sorting layers, with ground also getting order 11. Anything
    /// else throws. Nothing is set when the model uses its owner object.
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
}
