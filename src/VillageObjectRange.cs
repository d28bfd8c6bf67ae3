/*
 * Draws a ring around a village object with a LineRenderer and animates it in and out. Init fixes
 * the ring's radii and vertex buffer, and it must run before Show or Hide. Show and Hide start a
 * cocos2d scale tween on the transform and reset a timer that Update turns into the ring's alpha,
 * while the State value tracks the fade. When the tween ends, its callback moves to the settled
 * state, and a finished fade-out disables the component so Update stops running.
 */
using UnityEngine;
using Cocos2D;


public class VillageObjectRange : MonoBehaviour
{
	public const int PIECES_X_RADIUS = 30;

	int radius;
	bool revered;
	State state;
	Vector3[] vertices;
	Vector2 elipseRad;
	Vector3 center;
	float alphaElapsed;

	const float FADING_IN_ALPHA_SEC = 0.4f;
	const float FADING_OUT_ALPHA_SEC = 0.2f;

	Transform trans;
	LineRenderer lineRenderer;

    /// <summary>
    /// radius grows by half the width in whole tiles. The vertex buffer holds PIECES_X_RADIUS
    /// points per tile of radius, so larger rings get more points.
    /// </summary>
    public void Init(int rad, int width, bool revered = false) {
        lineRenderer = GetComponent<LineRenderer>();
        lineRenderer.sortingLayerName = "BuildingGround";
        lineRenderer.sortingOrder = 32766;
        radius = rad;
        radius += width / 2;
        this.revered = revered;
		enabled = false;
		vertices = new Vector3[PIECES_X_RADIUS * radius];
		elipseRad = TileUtils.elipseRadius(radius);
		trans = transform;
        if (revered) {
            lineRenderer.SetWidth(-1, -1);
        }

		// The ring is moved off the radius by the line texture's height in units (100 pixels per
		// unit) times 1.3; a 32 pixel texture gives 0.416. A revered ring, which also has a
		// flipped line width, is pushed outward, and a normal one inward.
		int textH = lineRenderer.materials[0].mainTexture.height;
		float pixelsPerUnits = 100;
		
		float separationRing =  textH / pixelsPerUnits * 1.3f;
		if(revered){
			elipseRad.x += separationRing;
			elipseRad.y += separationRing;
		}else{
			elipseRad.x -= separationRing;
			elipseRad.y -= separationRing;
		}

	}


	public Color Color {
        set{
            lineRenderer.SetColors(value, value);
        }
    }

    /// <summary>
    /// Show does nothing while the ring is already shown or fading in. A running fade-out is
    /// stopped first, so the two tweens do not compete for the scale.
    /// </summary>
    public void Show() {
        if (state == State.FadeIn || state == State.FadingIn) {
            return;
        }

        if (state == State.FadingOut) {
            ClearAnim ();
        }

        FadingIn ();
	}

    public void Hide() {
		if (state == State.FadeOut || state == State.FadingOut) {
            return;
        }

        if (state == State.FadingIn) {
            ClearAnim ();
        }

		FadingOut ();
	}

	void FadingIn(){
		
		trans.localScale = new Vector3 (0.5f, 0.5f, 0.5f);
		
		CCScaleTo scaleto = new CCScaleTo(FADING_IN_ALPHA_SEC, 1.0f);
		CCEaseBackOut backout = new CCEaseBackOut(scaleto);
		CCCallFunc callSetFadeIn = new CCCallFunc(SetFadeIn);
		CCSequence seq = new CCSequence (backout, callSetFadeIn);
		
		Singleton<CCActionManager>.Instance.AddAction(seq, this.trans, false);
        
		enabled = true;
		alphaElapsed = 0;
		state = State.FadingIn;
	}

	void FadingOut(){
		
		CCScaleTo scaleto = new CCScaleTo(FADING_OUT_ALPHA_SEC, 0.5f);
		CCEaseBackIn backout = new CCEaseBackIn(scaleto);
		CCCallFunc callSetFadeOut = new CCCallFunc(SetFadeOut);
			
		CCSequence seq = new CCSequence (backout, callSetFadeOut);
		
		Singleton<CCActionManager>.Instance.AddAction(seq, this.trans, false);
		
		enabled = true;
		alphaElapsed = 0;
		state = State.FadingOut;
	}
	
	void ClearAnim(){
		
		CCActionManager cca = Singleton<CCActionManager>.Instance;
	    if(cca.NumberOfRunningActionsInTarget(this.trans) > 0){
            cca.RemoveAllActionsFromTarget(this.trans);
		}
	}

	void OnDestroy(){
		// Removes any pending tweens so their callbacks do not run on a destroyed object.
		ClearAnim ();
	}
	

	void Update(){

        // The ring is rebuilt while less than one second has passed since a fade started, or
        // whenever the object has moved; otherwise Update does nothing. The radii are multiplied
        // by the current tween scale, so the ring grows and shrinks along with it.
        if (alphaElapsed <= 1 || trans.position != center) {
            
            float currentScale = trans.localScale.x;
            //Como la escala no es cuadrada elipseRadio debe de serlo
            center = trans.position;
            lineRenderer.SetVertexCount(vertices.Length);
			LineRendererComp.UpdateVertices(center.x, center.y, elipseRad.x * currentScale, elipseRad.y * currentScale, 0, vertices);
            
            lineRenderer.SetPositions(vertices);
            alphaElapsed += Time.deltaTime;

            float a = 0;
			if(state == State.FadingIn){
				// Alpha follows elapsed time over the fade length: 0.2 s into the 0.4 s fade-in
				// gives 0.5. The fade colours are white, so they replace any Color set earlier.
				a = alphaElapsed / FADING_IN_ALPHA_SEC;
				if(a > 1)
					a = 1f;
				lineRenderer.SetColors(new Color(1, 1, 1, a), new Color(1, 1, 1, a));

			}else if(state == State.FadingOut){
				a = 1 - alphaElapsed / FADING_OUT_ALPHA_SEC;
				
				if(a < 0)
					a = 0;
				lineRenderer.SetColors(new Color(1, 1, 1, a), new Color(1, 1, 1, a));
			}
        }
	}
	
	void SetFadeIn(){
		
		state = State.FadeIn;
	}
	
	void SetFadeOut(){
		
		state = State.FadeOut;

        enabled = false;
	}

	enum State{
		FadeOut = 0,
		FadingOut = 1,
		FadeIn = 2,
		FadingIn = 3
	}
}
