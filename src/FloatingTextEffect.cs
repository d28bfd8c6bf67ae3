/*
 * Animates a short-lived UI element, either a TextMeshPro label or an Image, that rises from a
 * start point toward a randomly offset end point while its scale and alpha follow animation
 * curves. A caller fills a FloatingElementInfo and passes it to init, then calls update with a
 * frame delta each frame until done turns true. Awake must have run before init, so the text and
 * image references and the added Shadow and Outline exist.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public enum FloatingElementType{
	TEXT,IMAGE,CRITICAL_TEXT
}
public class FloatingElementInfo{
	public bool criticalHit;
	public float posX,posY,lifeTime;
	public Color color;
	public int fontSize;
	public float scale;
	public string text;
	public Sprite sprite;
	public FloatingElementType type;

	/// <summary>
	/// Both constructors leave fontSize, lifeTime and the position at zero, so a zero lifeTime is
	/// raised to minTime by init.
	/// </summary>
	public FloatingElementInfo(){color=Color.white; scale=1f; type = FloatingElementType.TEXT;}
	public FloatingElementInfo(FloatingElementType type){color=Color.white; scale=1f; this.type=type;}
}
public class FloatingElement : MonoBehaviour {
	
	Vector2 startPos;
	Vector2 end;
	public AnimationCurve acMove;
	public AnimationCurve acScale;
	public AnimationCurve acAlpha;
	public float maxTime = 10f;
	public float time = 2f;
	public float distance = 2f;
	public float xOffset = 0.5f;
	public float minTime;
	float timer;
	float evalMove;
	float evalScale;
	float evalAlpha;
	public bool done;
	public bool showOnCriticalHits;
	public FloatingElementType type;
	
	TextMeshProUGUI text;
	Image image;
	Outline textOutline;
	Shadow textShadow;

	float scaleMod;
	
	void Awake()
	{
		text = GetComponent<TextMeshProUGUI>();
		if (text != null)
		{
			// The Shadow and Outline are added once here and reused by every later init, which
			// only resets their colors.
			if (textShadow == null)
			{
				textShadow = gameObject.AddComponent<Shadow>();
				textShadow.effectColor = Color.black;
				textShadow.effectDistance = new Vector2(0, -4);
			}
			if (textOutline == null)
			{
				textOutline = gameObject.AddComponent<Outline>();
				textOutline.effectColor = Color.black;
				textOutline.effectDistance = new Vector2(2, 2);
			}
		}
		
		image = GetComponent<Image>();
	}
	
	public bool init(FloatingElementInfo FEI)
	{
		timer = 0;
		evalMove = 0;
		evalScale = 0;
		evalAlpha = 0;
		
		type = FEI.type;
		
		startPos = new Vector2(FEI.posX, FEI.posY);
		// The end is distance units above the start, shifted sideways at random; with start (1,1),
		// xOffset 0.5 and distance 2, the end is x in [0.5,1.5], y 3.
		end = startPos + new Vector2(Random.Range(-xOffset, xOffset), distance);
		// Zero scale hides the element until the first update applies the scale curve.
		CSTransform.setScale(transform, 0, 0);
		
		scaleMod = FEI.scale;
		done = false;
		// For example, lifeTime 15 with maxTime 10 gives a 10-second animation.
		time = Mathf.Clamp(FEI.lifeTime, minTime, maxTime);
		CSTransform.setPosition(transform, startPos);
		
		if (text != null && (type == FloatingElementType.TEXT || type == FloatingElementType.CRITICAL_TEXT))
		{
			text = GetComponent<TextMeshProUGUI>();
			text.text = FEI.text;
			text.color = FEI.color;
			text.fontSize = FEI.fontSize;


			// Update fades these effect colors' alpha, so they are set back to opaque black for
			// reuse.
			if (textShadow != null)
			{
				textShadow.effectColor = Color.black;
			}
			if (textOutline != null)
			{
				textOutline.effectColor = Color.black;
			}
		}
		else if (type==FloatingElementType.IMAGE)
		{
			image = GetComponent<Image>();
			image.sprite = FEI.sprite;
			image.color = FEI.color;
		}
		
		return true;
	}
	
	public void update(float dt)
	{
		// Progress is timer/time, and timer advances after the evaluation. With time 2 and dt 0.5,
		// the curves are sampled at 0, 0.25, 0.5, 0.75 and 1, and the next call sets done.
		if (timer<=time) {
			evalMove = acMove.Evaluate((timer/time));
			evalScale = acScale.Evaluate((timer/time))*scaleMod;
			evalAlpha = acAlpha.Evaluate((timer/time));
			
			// The Vector2 endpoints become Vector3 with z 0, so the element's z is reset every
			// frame.
			transform.position = Vector3.Lerp(startPos, end, evalMove);
			CSTransform.setScale(transform, evalScale, evalScale);
			Color colorNoA;
			// Only alpha changes here; the RGB values set in init are kept.
			if (this.text != null && (type == FloatingElementType.TEXT || type == FloatingElementType.CRITICAL_TEXT))
			{
				colorNoA = text.color;
				colorNoA.a = evalAlpha;
				text.color = colorNoA;

				if (textShadow != null)
				{
					colorNoA = textShadow.effectColor;
					colorNoA.a = evalAlpha;
					textShadow.effectColor = colorNoA;
				}
				if (textOutline != null)
				{
					colorNoA = textOutline.effectColor;
					colorNoA.a = evalAlpha;
					textOutline.effectColor = colorNoA;
				}
			}
			else if (type == FloatingElementType.IMAGE)
			{
				colorNoA = image.color;
				colorNoA.a = evalAlpha;
				image.color = colorNoA;
			}
			
			timer+=dt;
		}
		else done = true;
	}
}
