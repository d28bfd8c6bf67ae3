/*
 * Flies an experience icon across the screen to the experience counter in the GUI. Init creates a
 * Canvas object with the icon under the GUI manager, converts the world origin and the counter's
 * symbol position into viewport points, and builds a Bezier curve between them. UpdateEffect moves
 * the icon along that curve by elapsed real time and completes when it arrives. Reset destroys the
 * created object.
 */
using UnityEngine;
using Cocos2D;

public class VisualXPGainEffectComponent : SXVisualEffectComponent {
    public const int ID = 5;
    private const float DURATION_SEC = 4f;
    private const float ACCELERATION = 1.5f;

    private float completedTS;
    private CCBezierConfig bezConfig;
    private Vector2 vpStart;
    private Vector2 vpEnd;

    private RectTransform guiMCanvas;
    private RectTransform rectT;
    private GameObject go;

    public override int Id {
        get { return ID; }
    }

    public override void Init (EffectModel model, SXEffect parent) {
        base.Init(model, parent);

        GameObject GUIcounterObj = GameObject.Find ("ExpCounter");
        // Without an ExpCounter object there is no target, so the effect completes without
        // creating anything.
        if(GUIcounterObj ==null){
            State = EState.Completed;
            return;
        }

        go = new GameObject(model.Name);
        go.AddComponent<Canvas>();
        rectT = go.GetComponent<RectTransform>();
        rectT.anchoredPosition = default(Vector2);
        rectT.anchorMin = default(Vector2);
        rectT.anchorMax = default(Vector2);
        rectT.SetParent(GUIManager.Instance.transform);
        rectT.SetAsFirstSibling();
        rectT.setScale(1f, 1f);
        go.AddComponent<UnityEngine.UI.Image>().sprite = Prot2DSpriteCache.Instance.getGUISprite ("gui_exp_icon");


        guiMCanvas = GUIManager.Instance.GetComponent<RectTransform>();

        float origin_x = Parent.Args[EffKey.origin_x];
        float origin_y = Parent.Args[EffKey.origin_y];

        // Start position
        vpStart = Camera.main.WorldToViewportPoint(new Vector2(origin_x, origin_y));

        // end position
        Transform symbol = GUIcounterObj.transform.Find ("Symbol");
        Vector2 guiEnd = symbol.transform.position;
        // The end point is moved right by half the symbol's width from its position.
        guiEnd.x += symbol.GetComponent<RectTransform>().sizeDelta.x/2;
        vpEnd = Camera.main.ScreenToViewportPoint(guiEnd);

        initCurve();
        completedTS = Time.realtimeSinceStartup + DURATION_SEC;
        State = EState.Running;
    }

    /// <summary>
    /// Sets the bezconfig for the gui reward effect. The bezier curve will be used to interpolate from
    /// the start viewport point to the end position (which is determined with a currently runnign gui object)
    /// cocos2d bier curve guide
    /// http://www.cocos2d-iphone.org/wiki/doku.php/api:bezier_curves_tutorial
    /// </summary>
    private void initCurve () {

        // The curve is built relative to vpStart. EndPosition is the start-to-end offset, the
        // control points sit 0.1 and 0.2 along that direction, and both are shifted down 0.3
        // viewport units so the path dips.
        Vector2 curveOffset = new Vector2 (0, -0.3f);

        Vector2 normalDirVec = (vpEnd - vpStart);

        Vector2 off1 = normalDirVec.normalized * 0.1f;
        Vector2 off2 = normalDirVec.normalized * 0.2f;

        Vector2 dirControl1 = off1;
        Vector2 dirControl2 = off2;

        Vector2 cntrl1 = dirControl1 + curveOffset;
        Vector2 cntrl2 = dirControl2 + curveOffset;

        bezConfig = default(CCBezierConfig);
        bezConfig.ControlPoint1 = cntrl1;
        bezConfig.ControlPoint2 = cntrl2;
        bezConfig.EndPosition = normalDirVec;
    }


    public override EState UpdateEffect() {
        if(State == EState.Running){

            // seconds past
            float t = 1f - ((completedTS - Time.realtimeSinceStartup)  / DURATION_SEC);

            // accelerate from linear time to show the effect faster
            t = t + t*ACCELERATION;

            if(t >= 1f){
                State = EState.Completed;
                t = 1f;
            }

            Vector2 pos = bezConfig.lerp(t, vpStart.x, vpStart.y);

            // The viewport point is mapped to the canvas's centred local space: with a width of
            // 800, x 0.75 gives 600 - 400 = 200.
            rectT.localPosition = new Vector2(pos.x * guiMCanvas.sizeDelta.x  - guiMCanvas.sizeDelta.x * 0.5f, pos.y * guiMCanvas.sizeDelta.y - guiMCanvas.sizeDelta.y * 0.5f);
        }
        return State;
    }


    public override void ResetNEffectComponent() {
        base.ResetNEffectComponent();

        // The icon object is created on each Init and destroyed here, so a pooled instance never
        // carries an old icon.
        Destroy(go);
    }

    public static VisualXPGainEffectComponent GetInstance(EffectModel model) {
        SXEffectComponent comp;
        if(!SXEffectComponentPool.TryPop(VisualXPGainEffectComponent.ID, out comp)){
            GameObject go =  new GameObject();
            comp = go.AddComponent<VisualXPGainEffectComponent>();
        }
        return (VisualXPGainEffectComponent) comp;
    }

}
