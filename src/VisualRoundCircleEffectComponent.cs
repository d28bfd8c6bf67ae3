/*
 * Draws a coloured range circle for an effect as a LineRenderer polyline. Init reads radius,
 * origin and flags from the parent's Args, looks up static circle properties for the model, places
 * the object and builds the vertices in Show. A Cocos action sequence then ends the effect after
 * the duration by plain delay, fade or blink. Fade and blink animate the added SpriteRenderer's
 * colour, which UpdateEffect copies onto the line; with update_pos set the circle is also redrawn
 * around the current position each update.
 */
using UnityEngine;
using Cocos2D;
using static EvtaDor.Effects.AEL;


/// <summary>
/// Component that draws a range circle around a position with a LineRenderer.
/// Not intended to alter the gamobject that has been passed to the effect through Effect.Args.
/// </summary>
public class VisualRoundCircleEffectComponent : SXVisualEffectComponent {
    public const  int ID = 6;
    public const  int PIECES_X_RADIUS = 30; // number vertices in the circle, per radius of the circle. These will be multiplied by radius in runtime


    //********************
    //        INSTANCE
    //***************
    private int radius;

    private enum CircleState { FadeOut, FadingOut, FadeIn, FadingIn }
    private CircleState state;
    private Vector3[] vertices;

    private Vector2 elipseRad;
    private Vector3 center;

    private bool revered;
    private LineRenderer lineRenderer;
    private bool updatePos;
    private StaticCircleProps circleProps;

    public override int Id {
        get { return ID; }
    }
    protected override void Awake() {
        base.Awake();
        spRen = gameObject.AddComponent<SpriteRenderer>();
    }

    public override void Init(EffectModel model, SXEffect parent) {
        base.Init(model, parent);
        // Without Args the method returns before reading anything, leaving State as base.Init left
        // it.
        if (Parent.Args == null) {
            return;
        }

        // Args values are floats, and the cast truncates, so 2.7 becomes 2; a radius of 0 ends the
        // effect at once.
        this.radius        = (int) Parent.Args[EffKey.radius];
        if (this.radius == 0) {
            Debug.LogError(parent.ModelZero.Name + " Has a VisualEffectCircleComponent that the given radius is 0! " +
                           "Please remove the visual effect from Effects.csv");
            State = EState.Completed;
            return;
        }

        float origin_x = Parent.Args[EffKey.origin_x];
        float origin_y = Parent.Args[EffKey.origin_y];

        float rev;
        // A flag counts as set only when its key exists and its value is exactly 1.
        this.revered   = Parent.Args.TryGetValue(EffKey.reversed,   out rev) && rev == 1;
        this.updatePos = Parent.Args.TryGetValue(EffKey.update_pos, out rev) && rev == 1;

        this.lineRenderer = GetComponent<LineRenderer>();
        this.lineRenderer.sortingLayerName = "BuildingGround";
        this.lineRenderer.sortingOrder = 32766;

        circleProps = circleEffects[model.Effect];
        // A zero duration in the static properties is taken from the effect's duration argument
        // instead.
        if (circleProps.duration == 0) {
            circleProps.duration = Parent.Args[EffKey.duration];
        }

        if (model.AttachToParent) {
            trans.localPosition = new Vector2(origin_x, origin_y);
        } else {
            trans.position = new Vector2(origin_x, origin_y);
        }

        this.spRen.color = circleProps.c;
        // A reversed circle is drawn with width -1 instead of 1, and Show grows its radius instead
        // of shrinking it.
        this.lineRenderer.SetWidth(revered? -1: 1, revered? -1: 1);
        Show();

        // An end effect other than none, fade_out or blink schedules nothing, so the component
        // stays Running until it is reset.
        switch (circleProps.endEff) {
            case EffKey.none: completeAt(circleProps.duration); break;
            case EffKey.fade_out: fadeOut(circleProps.duration); break;
            case EffKey.blink: blink(circleProps.duration); break;
        }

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
            // There are PIECES_X_RADIUS points per radius unit, so radius 3 gives 90. The array
            // survives pooling and is resized only when the radius changes.
            vertices = new Vector3[PIECES_X_RADIUS * radius];
        } else if (vertices.Length != PIECES_X_RADIUS * radius) {
            System.Array.Resize(ref vertices, PIECES_X_RADIUS * radius);
        }

        elipseRad   = TileUtils.elipseRadius(radius);
        //Adjust radius of the circle to compensate for the width of the circle line
        //(1.3 is an extrapolated/magic value for our chosen width of 1)
        int height  = lineRenderer.materials[0].mainTexture.height;
        // The offset scales with the line texture height: a height of 50 gives 50 / 100 * 1.3 =
        // 0.65, taken off both radii, or added to them when reversed.
        float unit  = height / 100f * 1.3f;
        if (revered) {
            elipseRad.x += unit;
            elipseRad.y += unit;
        } else {
            elipseRad.x -= unit;
            elipseRad.y -= unit;
        }

        lineRenderer.SetVertexCount(vertices.Length);
        LineRendererComp.UpdateVertices(center.x, center.y,
                                        elipseRad.x, elipseRad.y,
                                        0, vertices);
        lineRenderer.SetPositions(vertices);
        lineRenderer.SetColors(circleProps.c, circleProps.c);
    }

    public override EState UpdateEffect() {
        // Fade and blink animate spRen, not the line, so spRen's colour is copied to the line each
        // frame for the change to show.
        if (circleProps.endEff == EffKey.fade_out ||
            circleProps.endEff == EffKey.blink) {
            lineRenderer.SetColors(spRen.color, spRen.color);
        }

        if (updatePos) {
            center = trans.position;
            LineRendererComp.UpdateVertices(center.x, center.y,
                                            elipseRad.x, elipseRad.y,
                                            0, vertices);
            lineRenderer.SetPositions(vertices);
        }
        return State;
    }

    private void blink(float duration) {
        int alpha30 = 10;
        var actMan = Singleton<CCActionManagerBattle>.Instance;
        int childC = trans.childCount;

        //Callback function
        CCCallFunc func = new CCCallFunc(effectComplete);
        // The sequence waits the duration minus 3 seconds, blinks for the last 3 seconds, then
        // completes; a duration of 10 waits 7.
        CCAlphaBlink    blink = new CCAlphaBlink(3f, (uint) alpha30);
        CCFiniteTimeAction duration2 = new CCDelayTime(duration - 3f);
        CCSequence seq = new CCSequence(duration2, blink ,func);
        actMan.AddAction(seq, GetComponent<SpriteRenderer>(), false);
    }

    private void fadeOut(float duration) {
        //Callback function
        CCCallFunc func = new CCCallFunc(effectComplete);
        CCSequence seq = new CCSequence(new CCDelayTime(duration), new CCFadeTo(1.0f, 0f), func);
        Singleton<CCActionManagerBattle>.Instance.AddAction(seq, spRen, false);
    }

    private void completeAt(float duration) {
        CCCallFunc func = new CCCallFunc(effectComplete);
        CCSequence seq = new CCSequence(new CCDelayTime(duration),func);
        // Unlike the fade and blink sequences, this one runs on the transform and is tagged with
        // the parent effect's ID.
        seq.Tag = Parent.ID;
        Singleton<CCActionManagerBattle>.Instance.AddAction(seq, trans, false);
    }

    private void effectComplete() {
        State = EState.Completed;
    }

    public override void ResetNEffectComponent() {
        // Setting the vertex count to 0 hides the line while the object sits in the pool; the
        // vertices array is kept for reuse by Show.
        base.ResetNEffectComponent();
        radius = 0;
        circleProps  = default(StaticCircleProps);
        center = default(Vector2);
        elipseRad = default(Vector2);
        if(lineRenderer != null) {
            lineRenderer.SetVertexCount(0);
        }
    }

    protected override void setIsoLayer(){
        if(!model.UsesOwnerObject){
            int sh = trans.childCount;
            while(sh-- >0){
                Transform child = trans.GetChild(sh);
                switch(model.IsoLayer){
                    case "top":      lineRenderer.sortingLayerName = "ItemsGUI"; break;
                    case "objects":  lineRenderer.sortingLayerName = "Items";    break;
                    case "ground":   lineRenderer.sortingOrder = 11;
                                     lineRenderer.sortingLayerName = "BuildingGround";    break;
                    default:
                        throw new System.Exception("Invalid layer specified for effect: " + model.Name +
                                                   ". Set it to: top | objects | ground ");
                }
            }

        }
    }

    // Returns a pooled VisualRoundCircleEffectComponent, or creates a new one
    // from the range prefab.
    public static VisualRoundCircleEffectComponent GetInstance() {
        SXEffectComponent comp;
        if(!SXEffectComponentPool.TryPop(VisualRoundCircleEffectComponent.ID, out comp)){
            GameObject template =  Resources.Load<GameObject>("items/complements/range/Range");
            GameObject go       =  GameObject.Instantiate(template);
            go.name = "VisualRoundCircleEffect";
            comp = go.AddComponent<VisualRoundCircleEffectComponent>();
        }
        return (VisualRoundCircleEffectComponent) comp;
    }
}
