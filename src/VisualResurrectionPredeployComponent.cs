/*
 * Fades in a yellow ellipse outlining a resurrection range, drawn on the LineRenderer of the Range
 * prefab. Init takes the radius and origin from the parent effect's Args, places the transform and
 * lays out the outline in Show. It then starts a 0.2 second tint toward yellow on the sprite
 * renderer, and the tint's end callback marks the effect Completed. UpdateEffect mirrors the
 * sprite renderer's colour onto the line each frame, and pooled instances share ID 29.
 */
using System;
using Cocos2D;
using UnityEngine;

public class VisualResurrectionPredeployComponent : SXVisualEffectComponent
{
	public const int ID = 29;

	public const int PIECES_X_RADIUS = 30;

	private const float FadeInDuration = 0.2f;

	public static readonly Color TargetColor = Color.yellow;

	private int radius;

	private Vector3[] vertices = null;

	private Vector2 elipseRad;

	private Vector3 center;

	private LineRenderer lineRenderer;

	public override int Id
	{
		get { return ID; }
	}

	protected override void Awake()
	{
		base.Awake();
		// Provides the object that the tint animates; it never receives a sprite here.
		spRen = gameObject.AddComponent<SpriteRenderer>();       
	}

	public override void Init(EffectModel model, SXEffect parent)
	{
		lineRenderer = GetComponent<LineRenderer>();
		base.Init(model, parent);
		// The cast truncates, so 1.5 becomes 1. With 0 there is nothing to draw, so the effect
		// logs an error and ends straight away.
		radius = (int) Parent.Args[EffKey.radius];
		if(radius == 0)
		{
			Debug.LogError(parent.ModelZero.Name+" Has a VisualEffectCircleComponent that the given radius is 0! Please remove the visual effect from Effects.csv");
			State = EState.Completed;
			return;
		}
		
		float originX = Parent.Args[EffKey.origin_x];
		float originY = Parent.Args[EffKey.origin_y];
		float fadeInDuration = FadeInDuration;

		if(model.AttachToParent)
		{
			trans.localPosition = new Vector2(originX, originY);
		}else
		{
			trans.position = new Vector2(originX, originY);
		}

		Color color = TargetColor;
        // The line takes this transparent yellow in Show, before the tint begins.
        color.a = 0;
        spRen.color = color;
        lineRenderer.SetWidth(1, 1);
		Show();
		
		fadeIn(fadeInDuration);
		
		State = EState.Running;
	}
	private void Show()
	{
		center = trans.position;

		if (vertices == null)
		{
			// Thirty points per unit of radius, so radius 2 gives 60. The array is reused across
			// pooling and resized only for a different radius.
			vertices = new Vector3[PIECES_X_RADIUS * radius];
		}
		else if (vertices.Length != PIECES_X_RADIUS * radius)
		{
			Array.Resize(ref vertices, PIECES_X_RADIUS * radius);
		}
		elipseRad = TileUtils.elipseRadius(radius);
		int width = lineRenderer.materials[0].mainTexture.height;
        // The border offset scales with the line texture's height: 16 pixels gives 16/100*1.3 =
        // 0.208 off each semi-axis.
        float borderWidth = width / 100f * 1.3f;
        elipseRad.x -= borderWidth;
        elipseRad.y -= borderWidth;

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
		CCCallFunc finishCallback = new CCCallFunc(effectComplete);
		CCSequence sequence = new CCSequence(new CCTintTo(duration, TargetColor), finishCallback);
		
		Singleton<CCActionManagerBattle>.Instance.AddAction(sequence, spRen, false);
	}
	
	private void effectComplete()
	{
		State = EState.Completed;
	}

	public override void ResetNEffectComponent()
	{
		// Cancelling first keeps the tint's callback from marking a recycled instance Completed.
		Singleton<CCActionManagerBattle>.Instance.RemoveAllActionsFromTarget(spRen);
		base.ResetNEffectComponent();
	
		radius = 0;
		center = new Vector2();
		elipseRad = new Vector2();
		lineRenderer.SetVertexCount(0);
	}
	
	protected override void setIsoLayer()
	{
		if(!model.UsesOwnerObject)
		{
			switch(model.IsoLayer)
			{
			case "top":
				lineRenderer.sortingLayerName = "ItemsGUI";
				break;
			case "objects":
				lineRenderer.sortingLayerName = "Items";
				break;
			case "ground":
				// Ground also pins the sorting order at 11, and an unknown IsoLayer throws.
				lineRenderer.sortingOrder = 11;
                lineRenderer.sortingLayerName = "BuildingGround";
                break;
			default:
				throw new Exception("Invalid layer specified for effect: "+model.Name+". Set it to: top | objects | ground ");
			}
		}
	}
	
	public static VisualResurrectionPredeployComponent GetInstance(EffectModel model)
	{
		SXEffectComponent comp;
		if (!SXEffectComponentPool.TryPop(ID, out comp))
		{
			GameObject rangeAsset = Resources.Load<GameObject>("items/complements/range/Range");
			GameObject rangeObj = UnityEngine.Object.Instantiate(rangeAsset);
			rangeObj.name = "VisualResurrectionPredeployComponent";
			comp = rangeObj.AddComponent<VisualResurrectionPredeployComponent>();
		}

		return (VisualResurrectionPredeployComponent) comp;
	}
}
