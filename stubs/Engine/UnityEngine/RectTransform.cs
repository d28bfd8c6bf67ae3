// Stand-in for the engine's RectTransform: anchors, pivot, size and anchored position kept as plain state, with a rect worked
// out from them and the parent's rect (anchoredPosition is the local position measured from the anchors' reference point).
using System;

namespace UnityEngine
{
    /// <summary>
    /// The rect's size is sizeDelta plus the anchor spread times the parent's size. Anchors 0..1 in
    /// a 200 by 100 parent with sizeDelta zero give 200 by 100. Without a RectTransform parent, the
    /// size is just sizeDelta. anchoredPosition lives in localPosition.
    /// </summary>
    public class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }

        Vector2 anchorMinV = new Vector2(0.5f, 0.5f), anchorMaxV = new Vector2(0.5f, 0.5f), pivotV = new Vector2(0.5f, 0.5f);
        Vector2 sizeDeltaV = new Vector2(100f, 100f);

        internal override void CopyFrom(Transform o)
        {
            base.CopyFrom(o);
            if (o is RectTransform r) { anchorMinV = r.anchorMinV; anchorMaxV = r.anchorMaxV; pivotV = r.pivotV; sizeDeltaV = r.sizeDeltaV; }
        }

        Vector2 ParentSize { get { RectTransform p = parentT as RectTransform; return p == null ? Vector2.zero : p.rect.size; } }
        Vector2 AnchorReference
        {
            get
            {
                RectTransform p = parentT as RectTransform;
                if (p == null) return Vector2.zero;
                Rect pr = p.rect;
                Vector2 a = anchorMinV + Vector2.Scale(anchorMaxV - anchorMinV, pivotV);
                return new Vector2(pr.x + pr.width * a.x, pr.y + pr.height * a.y);
            }
        }

        public Vector2 anchorMin { get { return anchorMinV; } set { Vector2 ap = anchoredPosition; anchorMinV = value; anchoredPosition = ap; } }
        public Vector2 anchorMax { get { return anchorMaxV; } set { Vector2 ap = anchoredPosition; anchorMaxV = value; anchoredPosition = ap; } }
        public Vector2 pivot { get { return pivotV; } set { Vector2 ap = anchoredPosition; pivotV = value; anchoredPosition = ap; } }
        public Vector2 sizeDelta { get { return sizeDeltaV; } set { sizeDeltaV = value; } }
        public Vector2 anchoredPosition
        {
            get { Vector3 lp = localPosition; return new Vector2(lp.x, lp.y) - AnchorReference; }
            set { Vector2 r = AnchorReference + value; localPosition = new Vector3(r.x, r.y, localPosition.z); }
        }
        public Rect rect
        {
            get
            {
                Vector2 ps = ParentSize;
                Vector2 size = sizeDeltaV + Vector2.Scale(anchorMaxV - anchorMinV, ps);
                return new Rect(-pivotV.x * size.x, -pivotV.y * size.y, size.x, size.y);
            }
        }
        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            Vector2 ps = ParentSize;
            Vector2 sd = sizeDeltaV;
            sd[i] = size - ps[i] * (anchorMaxV[i] - anchorMinV[i]);
            sizeDeltaV = sd;
        }
    }
}
