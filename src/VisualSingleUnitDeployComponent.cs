/*
 * Draws a circle around a deployed single-unit spell with a LineRenderer whose colour follows an
 * added SpriteRenderer. Init reads radius, origin, owner and duration from Args, starts the circle
 * fully transparent, and schedules a short delay before tinting it to StartColor. UpdateEffect
 * copies the sprite colour to the line each frame. Once the spell's unit is dead, it starts a
 * one-time fade-out whose callback marks the component Completed; nothing else in this class
 * completes it.
 */
using UnityEngine;
using Cocos2D;


/// <summary>
/// Component that draws a circle with a LineRenderer around a deployed single unit
/// and fades it out once the unit is dead.
/// </summary>
public class VisualSingleUnitDeployComponent : SXVisualEffectComponent {
    public const int ID = 32;
    public const int PIECES_X_RADIUS = 32; // number vertices in the circle, per radius of the circle. These will be multiplied by radius in runtime
    public static readonly Color StartColor = new Color(138f / 255f, 43f / 255f, 226f / 255f, 0.5f);
    private const float Delay = 0.2f;
    private const float FadeOutDuration = 0.5f;

    ///********************
    //        INSTANCE
    //********************
    private int radius;

    private Vector3[] vertices;
    private Vector2 elipseRad;
    private Vector3 center;

    private LineRenderer lineRenderer;
    private float spellDuration;
    private SingleUnitSpell spell;
    private bool fadingOut = false;

    public override int Id {
        get { return ID; }
    }

    protected override void Awake() {
        base.Awake();
        spRen = gameObject.AddComponent<SpriteRenderer>();
    }

    public override void Init(EffectModel model, SXEffect parent) {
        lineRenderer = GetComponent<LineRenderer>();
        base.Init(model, parent);

        // The radius is truncated to int, and zero completes the effect before any drawing or
        // scheduling.
        radius           = (int) Parent.Args[EffKey.radius];
        if (radius == 0) {
            Debug.LogError(parent.ModelZero.Name + " Has a VisualEffectCircleComponent that the given radius is 0! " +
                           "Please remove the visual effect from Effects.csv");
            State = EState.Completed;
            return;
        }
        float origin_x   = Parent.Args[EffKey.origin_x];
        float origin_y   = Parent.Args[EffKey.origin_y];

        // owner_id must name a SingleUnitSpell entity; the cast throws for an entity of any other
        // type.
        int eid          = (int) Parent.Args[EffKey.owner_id];
        spell = (SingleUnitSpell) EntityManager.Instance.getEntityFromID(eid);
        spellDuration    = Parent.Args[EffKey.duration];

        if (model.AttachToParent) {
            trans.localPosition = new Vector2(origin_x, origin_y);
        } else {
            trans.position = new Vector2(origin_x, origin_y);
        }

        // Starting at alpha 0 keeps the circle invisible until schedule tints it after Delay.
        var color = StartColor;
        color.a = 0;
        spRen.color = color;
        lineRenderer.SetWidth(1f, 1f);
        Show();

        schedule();

        State = EState.Running;
        return;
    }

    private void Show() {
        center     = trans.position;
        //NOTES:
        //double the vertices if there is a problem with the edges
        //of the circle appearing polygonal
        //
        if (vertices == null) {
            // There are 32 points per radius unit, so radius 2 gives 64. The array is kept across
            // pool reuse and resized only when the radius changes.
            vertices = new Vector3[PIECES_X_RADIUS * radius];
        } else if (vertices.Length != PIECES_X_RADIUS * radius) {
            System.Array.Resize(ref vertices, PIECES_X_RADIUS * radius);
        }

        elipseRad   = TileUtils.elipseRadius(radius);

        //Adjust radius of the circle to compensate for the width of the circle line
        //(1.3 is an extrapolated/magic value for our chosen width of 1)
        int height  = lineRenderer.materials[0].mainTexture.height;
        // A line texture height of 50 gives 50 / 100 * 1.3 = 0.65, taken off both ellipse radii.
        float unit  = height / 100f * 1.3f;

        elipseRad.x -= unit;
        elipseRad.y -= unit;

        lineRenderer.SetVertexCount(vertices.Length);
        LineRendererComp.UpdateVertices(center.x, center.y,
                                        elipseRad.x, elipseRad.y,
                                        0, vertices);
        lineRenderer.SetPositions(vertices);
        lineRenderer.SetColors(spRen.color, spRen.color);
    }

    public override EState UpdateEffect() {
        lineRenderer.SetColors(spRen.color, spRen.color);

        // fadingOut stops the fade from being queued again on every frame after the unit dies; a
        // spell with no unit never fades.
        if (!fadingOut && spell.Unit != null && spell.Unit.isDead()) {
            FadeOut();
        }

        return State;
    }

    private void schedule() {
        // The zero-length tint makes the colour change instant after 0.2 s. The trailing delay has
        // no callback, so this sequence never ends the effect.
        var actions = new CCFiniteTimeAction[] {
            new CCDelayTime(Delay), 
            new CCTintTo(0, StartColor), 
            new CCDelayTime(spellDuration)
        };

        CCSequence seq = new CCSequence(actions);
        Singleton<CCActionManagerBattle>.Instance.AddAction(seq, spRen, false);
    }

    private void FadeOut() {
        fadingOut = true;

        var fadeOut = new CCFadeOut(FadeOutDuration);
        CCCallFunc func = new CCCallFunc(EffectComplete);
        CCSequence seq = new CCSequence(fadeOut, func);
        Singleton<CCActionManagerBattle>.Instance.AddAction(seq, spRen, false);
    }

    private void EffectComplete() {
        State = EState.Completed;
    }

    public override void ResetNEffectComponent() {
        base.ResetNEffectComponent();
        fadingOut = false;
        // Clearing spRen's actions stops a pending tint or fade, and its completion callback, from
        // reaching the pooled instance.
        Singleton<CCActionManagerBattle>.Instance.RemoveAllActionsFromTarget(spRen);
        radius = 0;
        center = default(Vector2);
        elipseRad = default(Vector2);
        // Reset expects Init to have assigned lineRenderer at least once, as it is used here
        // without a check.
        lineRenderer.SetVertexCount(0);
    }

    protected override void setIsoLayer(){
        if(!model.UsesOwnerObject){
            switch(model.IsoLayer){
                case "top":
                    // The top and ground layers also force sorting order 11, while objects keeps
                    // the current order.
                    lineRenderer.sortingOrder = 11;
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
                    throw new System.Exception("Invalid layer specified for effect: " + model.Name +
                                               ". Set it to: top | objects | ground ");
            }

        }
    }

    // Returns a pooled VisualSingleUnitDeployComponent, or creates a new one
    // from the range prefab.
    public static VisualSingleUnitDeployComponent GetInstance(EffectModel model) {
        SXEffectComponent comp;
        if(!SXEffectComponentPool.TryPop(VisualSingleUnitDeployComponent.ID, out comp)){
            GameObject template = Resources.Load<GameObject>("items/complements/range/Range");
            GameObject go = GameObject.Instantiate(template);
            go.name = "VisualSingleUnitDeployComponent";
            comp = go.AddComponent<VisualSingleUnitDeployComponent>();
        }
        return (VisualSingleUnitDeployComponent) comp;
    }
}
