/*
 * Fades an ellipse outline in around the origin from the parent effect's arguments and marks
 * itself completed as soon as the fade ends. Init positions the object, builds the outline once in
 * Show and starts a Cocos2D tint on a SpriteRenderer. UpdateEffect copies that renderer's colour
 * onto the line, so the fade appears on the outline. ResetNEffectComponent cancels the tint and
 * clears the outline.
 */
using System;
using Cocos2D;
using UnityEngine;

public class VisualEarthQuakePredeployComponent : SXVisualEffectComponent
{
    public const int ID = 8;
    /// <summary>
    /// Outline points per unit of radius: radius 5 gives 150 vertices.
    /// </summary>
    public const int PIECES_X_RADIUS = 30;

    public static readonly Color TargetColor = new Color(1F, 0F, 0F, 0.5F);
    private const float FadeInDuration = 0.2f;

    private int radius;
    private Vector3[] vertices;
    private Vector2 elipseRad;
    private Vector3 center;
    private LineRenderer lineRenderer;

    public override int Id
    {
        get { return VisualEarthQuakePredeployComponent.ID; }
    }

    protected override void Awake()
    {
        base.Awake();
        spRen = gameObject.AddComponent<SpriteRenderer>();
    }

    public override void Init(EffectModel model, SXEffect parent)
    {
        // Fetched before base.Init so lineRenderer is already set if the base initialisation
        // reaches setIsoLayer, which dereferences it.
        lineRenderer = GetComponent<LineRenderer>();

        base.Init(model, parent);

        // Truncated toward zero, so 2.7 becomes 2 and anything under 1 becomes 0. Zero logs an
        // error and completes immediately, without drawing or fading.
        radius = (int)Parent.Args[EffKey.radius];
        if (radius == 0)
        {
            Debug.LogError(parent.ModelZero.Name + " Has a VisualEffectCircleComponent that the given radius is 0! Please remove the visual effect from Effects.csv");
            State = EState.Completed;
            return;
        }

        var x = Parent.Args[EffKey.origin_x];
        var y = Parent.Args[EffKey.origin_y];
        var duration = FadeInDuration;

        if (model.AttachToParent)
            trans.localPosition = new Vector2(x,y);
        else
            trans.position = new Vector2(x, y);

        var color = TargetColor;
        // Alpha 0 is the fade's starting point; fadeIn tints from here to TargetColor.
        color.a = 0;
        spRen.color = color;
        lineRenderer.SetWidth(1f, 1f);

        Show();
        fadeIn(duration);

        State = EState.Running;
    }

    private void Show()
    {
        center = trans.position;

        if (vertices == null)
        {
            // The array is kept across pooled reuses and only reallocated when the radius changes
            // the needed length.
            vertices = new Vector3[PIECES_X_RADIUS * radius];
        } else if (vertices.Length != PIECES_X_RADIUS * radius)
        {
            System.Array.Resize(ref vertices, PIECES_X_RADIUS * radius);
        }

        elipseRad = TileUtils.elipseRadius(radius);

        var textureHeight = lineRenderer.materials[0].mainTexture.height;
        // Both radii shrink by an amount tied to the texture height: 64 pixels gives 64 / 100 *
        // 1.3 = 0.832 units off each axis.
        var toClip = (textureHeight / 100f) * 1.3f;
        elipseRad.x -= toClip;
        elipseRad.y -= toClip;
        lineRenderer.SetVertexCount(vertices.Length);
        LineRendererComp.UpdateVertices(center.x, center.y, elipseRad.x, elipseRad.y, 0, vertices);
        lineRenderer.SetPositions(vertices);
        lineRenderer.SetColors(spRen.color, spRen.color);
    }

    public override EState UpdateEffect()
    {
        lineRenderer.SetColors(spRen.color, spRen.color);
        return State;
    }

    private void fadeIn(float duration)
    {
        CCCallFunc finish = new CCCallFunc(effectComplete);
	    // The tint runs for FadeInDuration (0.2 s), and its completion sets State to Completed, so
	    // the effect reports completion about 0.2 s after Init.
	    var seq = new CCSequence(new CCTintTo(duration, TargetColor), finish);
	    CCActionManagerBattle.Instance.AddAction(seq, spRen, false);
    }

    private void effectComplete()
    {
	    State = EState.Completed;
    }

    public override void ResetNEffectComponent()
    {
        // Actions are removed before the base reset so a pending finish callback cannot complete a
        // reused instance.
        CCActionManagerBattle.Instance.RemoveAllActionsFromTarget(spRen);
        base.ResetNEffectComponent();

        radius = 0;
        center = new Vector2();
        elipseRad = new Vector2();
        lineRenderer.SetVertexCount(0);
    }

    protected override void setIsoLayer()
    {
        if (!model.UsesOwnerObject)
        {
            // Matching is case-sensitive, and any other value, including null, throws. The "top"
            // and "objects" cases leave sortingOrder unchanged.
            switch (model.IsoLayer)
            {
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
                    throw new System.Exception("Invalid layer specified for effect: " + model.Name + ". Set it to: top | objects | ground ");
            }
        }
    }

    public static VisualEarthQuakePredeployComponent GetInstance(EffectModel model)
    {
        SXEffectComponent comp;
        // Reuses a pooled instance with this ID; otherwise it instantiates the range prefab and
        // adds this component.
        if (!SXEffectComponentPool.TryPop(VisualEarthQuakePredeployComponent.ID, out comp))
        {
            var res = Resources.Load<GameObject>("items/complements/range/Range");
            var obj = MonoBehaviour.Instantiate(res);
            obj.name = "VisualEarthQuakePredeployComponent";
            comp = obj.AddComponent<VisualEarthQuakePredeployComponent>();
        }
	    return (VisualEarthQuakePredeployComponent)comp;
    }
}
