/*
 * Draws a translucent blue ellipse outline with a LineRenderer around an effect's origin and fades
 * it in once. Init reads the radius and origin from the parent's Args, places the transform,
 * builds the outline in Show, and queues a tint on the SpriteRenderer. The sprite only carries the
 * colour: UpdateEffect copies it onto the line every frame, so the line follows the tween. The
 * effect turns Completed when the tween's callback runs. GetInstance hands out pooled instances by
 * ID, and ResetNEffectComponent cancels the tween and empties the line before reuse.
 */
using System;
using UnityEngine;
using Cocos2D;

public class VisualEmpowerPredeployComponent : SXVisualEffectComponent {
    new public const int ID = 22;
    public override int Id {
        get {
            return ID;
        }
    }

    /// <summary>
    /// Line points per unit of radius: a radius of 3 gives 30 × 3 = 90 vertices.
    /// </summary>
    public const int PIECES_X_RADIUS = 30;
    public static readonly Color TargetColor = new Color(0f, 0f, 1f, 0.5f);

    private const float FadeInDuration = 0.2f;

    int radius;

    LineRenderer lineRenderer;
    Vector3[] vertices;
    Vector2 elipseRad;
    Vector3 center;

    protected override void Awake()
    {
        base.Awake();
        // Added once per object in Awake rather than in Init, so a pooled object keeps the same
        // SpriteRenderer across reuses.
        spRen = gameObject.AddComponent<SpriteRenderer>();
    }

    public override void Init(EffectModel model, SXEffect parent){
        // Fetched before base.Init, so the field is already set if setIsoLayer, which writes to
        // it, runs during base initialization.
        lineRenderer = GetComponent<LineRenderer>();
        base.Init(model, parent);
        radius = (int)Parent.Args[EffKey.radius];
        // A zero radius would mean a zero-length vertex array, so the effect logs and completes at
        // once, without drawing or queuing any tween.
        if(radius == 0)
        {
            Debug.LogError(parent.ModelZero.Name+" Has a VisualEffectCircleComponent that the given radius is 0! Please remove the visual effect from Effects.csv");
            State = EState.Completed;
            return;
        }

        float _x          = Parent.Args[EffKey.origin_x];
        float _y          = Parent.Args[EffKey.origin_y];
        float duration    = FadeInDuration;


        // With AttachToParent the origin is an offset from the parent transform; otherwise it is a
        // world position.
        if(model.AttachToParent){
            this.trans.localPosition = new Vector2(_x,_y);  
        }else{
            this.trans.position      = new Vector2(_x,_y); 
        }
        Color col = TargetColor;
        // Alpha starts at 0 so the tint has something to fade in from.
        col.a = 0f;
        spRen.color = col;
        lineRenderer.SetWidth(1f, 1f);
        Show();
        fadeIn(duration);


        State = EState.Running;
    }

    void Show(){
        center = trans.position;

        // The array survives pool reuse and is only allocated or resized when the point count no
        // longer matches the current radius.
        if(vertices == null)
        {
            vertices = new Vector3[PIECES_X_RADIUS*radius];
        }else if(vertices.Length != PIECES_X_RADIUS*radius){
            Array.Resize<Vector3>(ref vertices,PIECES_X_RADIUS*radius);
        }

        elipseRad = TileUtils.elipseRadius(radius);


        // Pulls the outline inward by 1.3% of the line texture's pixel height: a 64-pixel texture
        // gives 64 / 100 × 1.3 = 0.832 off each radius.
        int texSize = lineRenderer.materials[0].mainTexture.height;
        float innerMargin = (texSize/100f)*1.3f;
        elipseRad.x -= innerMargin;
        elipseRad.y -= innerMargin;
        lineRenderer.SetVertexCount(vertices.Length);
        LineRendererComp.UpdateVertices(center.x,center.y,elipseRad.x,elipseRad.y,0f,vertices);
        lineRenderer.SetPositions(vertices);
        lineRenderer.SetColors(spRen.color,spRen.color);

    }

    public override EState UpdateEffect(){
        // The tween changes spRen, not the line, so the colour is copied across each frame; the
        // returned State changes only through effectComplete or the zero-radius path.
        lineRenderer.SetColors(spRen.color,spRen.color);
        return State;
    }

    //From 0 opacity to the target opacity
    void fadeIn(float duration){
        var callFunc = new CCCallFunc(effectComplete);
        var blinkSeq = new CCSequence(new CCTintTo(duration, TargetColor), callFunc);
        Singleton<CCActionManagerBattle>.Instance.AddAction(blinkSeq,spRen,false);
    }
        
    void effectComplete(){
        this.State = EState.Completed;
    }

    public override void ResetNEffectComponent ()
    {
        // Actions are removed first, so a pending effectComplete cannot later mark a reused
        // component as Completed.
        Singleton<CCActionManagerBattle>.Instance.RemoveAllActionsFromTarget(spRen);
        base.ResetNEffectComponent();
        radius = 0;
        center = default(Vector2);
        elipseRad = default(Vector2);
        // A zero vertex count leaves nothing drawn while the object waits in the pool.
        lineRenderer.SetVertexCount(0);
    }
    protected override void setIsoLayer(){
        // When the effect uses its owner object, the line's sorting is left untouched.
        if(!model.UsesOwnerObject){
            switch (model.IsoLayer)
            {
                case "top":
                    this.lineRenderer.sortingLayerName =  "ItemsGUI";
                    break;
                case "objects":
                    this.lineRenderer.sortingLayerName = "Items";
                    break;
                case "ground":
                    this.lineRenderer.sortingOrder = 11;
                    this.lineRenderer.sortingLayerName = "BuildingGround";
                    break;
                 // Any other IsoLayer value stops with an exception that names the effect.
                 default:
                    throw new Exception("Invalid layer specified for effect: "+model.Name +". Set it to: top | objects | ground ");
            }
        }
    }
    public static VisualEmpowerPredeployComponent GetInstance(EffectModel model)
    {
        SXEffectComponent comp;
        // Reuses a pooled component with this ID if one exists. Otherwise it loads the Range
        // prefab, instantiates it and adds a fresh component, whose Awake adds the SpriteRenderer.
        if (!SXEffectComponentPool.TryPop(ID, out comp))
        {
            var resource = Resources.Load<GameObject>("items/complements/range/Range");
            var attackEffect  = UnityEngine.Object.Instantiate(resource);
            attackEffect.name = "VisualEmpowerPredeployComponent";
            comp = attackEffect.AddComponent<VisualEmpowerPredeployComponent>();
        }
        return (VisualEmpowerPredeployComponent)comp;
    }

}
