/*
 * Base for sprite effect components. Init applies a sorting layer from the model's IsoLayer, and
 * for attached models it reparents the whole SXEffect onto the entity named by the
 * attach_to_parent arg. UpdateEffect completes an attached effect once that entity is gone or
 * dead. setPos stretches and rotates the sprite between two points, and reset disables the
 * renderer for reuse.
 */
using System.Collections.Generic;
using Cocos2D;
using UnityEngine;

public abstract class SXVisualEffectComponent : SXEffectComponent
{
    protected SpriteRenderer spRen;
    protected Transform trans;

    protected BattleMapGameEntity parentObj;

    static Dictionary<string, int> si;

    protected override void Awake()
    {
        base.Awake();
        trans = transform;
        spRen = GetComponent<SpriteRenderer>();
    }

    public override void Init(EffectModel model, SXEffect parent)
    {
        base.Init(model, parent);

        setIsoLayer();

        if (model.AttachToParent)
        {
            // An attached model without an attach_to_parent arg throws, so the model and the
            // caller's args must agree.
            if (Parent.Args == null || !Parent.Args.ContainsKey(EffKey.attach_to_parent))
                throw new System.Exception("Effects.csv says AttachToParent=true but no parent specified");

            int parId = (int)Parent.Args[EffKey.attach_to_parent];
            parentObj = (BattleMapGameEntity)EntityManager.Instance.getEntityFromID(parId);

            // The SXEffect itself is moved, so every component of the effect follows the entity.
            Parent.transform.SetParent(parentObj.transform);
            Parent.transform.localPosition = Vector3.zero;
        }

        if (spRen != null)
            spRen.enabled = true;
    }
    public override EState UpdateEffect()
    {
        if (model.AttachToParent)
        {
            if (parentObj == null || parentObj.isDead())
                State = EState.Completed;
        }

        return State;
    }

    public void setSortingLayer(string sortingLayer)
    {
        spRen.sortingLayerName = sortingLayer;
    }

    public void setSortingOrder(int sortingO)
    {
        spRen.sortingOrder = sortingO;
    }

    public void setPos(Vector2 from, Vector2 to, float size = 1.0f)
    {
        Vector2 diffVector = to - from;
        float angle = Vector2Utils.angleDegree(from, to);

        trans.position = from;
        // The x scale is the distance times 0.87 and the y scale is size; a distance of 5 gives an
        // x scale of 4.35.
        CSTransform.setScale(trans.transform, Utils.fastMagnitude(diffVector.x, diffVector.y) * .87f, size);
        CSTransform.setRotationZ(trans.transform, angle);
    }

    /// <summary>
    /// Skipped when the model uses its owner object; any IsoLayer other than top, objects or ground
    /// throws, and ground also fixes the order at 11.
    /// </summary>
    protected virtual void setIsoLayer()
    {
        if (!model.UsesOwnerObject)
        {
            switch (model.IsoLayer)
            {
                case "top":
                    spRen.sortingLayerName = "ItemsGUI";
                    break;
                case "objects":
                    spRen.sortingLayerName = "Items";
                    break;
                case "ground":
                    spRen.sortingOrder = 11;
                    spRen.sortingLayerName = "BuildingGround";
                    break;
                default:
                    throw new System.Exception("Invalid layer specified for effect: " + model.Name + ". Set it to: top | objects | ground ");
            }
        }
    }

    public override void ResetNEffectComponent()
    {
        base.ResetNEffectComponent();
        parentObj = null;

        if (spRen != null)
            spRen.enabled = false;
    }
}
