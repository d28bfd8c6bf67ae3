// Stand-in for the engine's ScrollRect (UnityEngine.UI): a content rectangle moved inside a view rectangle by drags and by
// the velocity a drag leaves behind, kept within the view's bounds when not dragged; the normalized positions are worked
// out from the two rectangles (0 = bottom/left end, 1 = top/right end) and a move is reported to onValueChanged.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Unity's ScrollRect also has scroll-wheel handling, scrollbars, and movement type, inertia
    /// and sensitivity settings; this stub has none of them.
    /// </summary>
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        /// <summary>
        /// Unity exposes this as the settable decelerationRate, with the same default; here it is
        /// fixed.
        /// </summary>
        const float DecelerationRate = 0.135f;   // share of the velocity left after one second of coasting

        RectTransform m_Content;
        bool m_Horizontal = true, m_Vertical = true;
        ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        [NonSerialized] Vector2 m_Velocity;
        [NonSerialized] bool m_Dragging;
        [NonSerialized] Vector2 m_PointerStart, m_ContentStart;
        [NonSerialized] Vector2 m_PrevPosition;
        [NonSerialized] bool m_HasPrev;

        // On an object that stands in for a missing prefab, the content is its child "Content", as the prefab would name it.
        public RectTransform content
        {
            get
            {
                if (m_Content == null && gameObject != null && gameObject.placeholder) m_Content = transform.Find("Content") as RectTransform;
                return m_Content;
            }
            set { m_Content = value; }
        }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
        public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        RectTransform ViewRect { get { return transform as RectTransform; } }

        // The content's rectangle in the view's space.
        Bounds ContentBounds()
        {
            RectTransform view = ViewRect;
            Rect r = m_Content.rect;
            Bounds b = new Bounds(view.InverseTransformPoint(m_Content.TransformPoint(new Vector3(r.xMin, r.yMin, 0f))), Vector3.zero);
            b.Encapsulate(view.InverseTransformPoint(m_Content.TransformPoint(new Vector3(r.xMax, r.yMax, 0f))));
            b.Encapsulate(view.InverseTransformPoint(m_Content.TransformPoint(new Vector3(r.xMin, r.yMax, 0f))));
            b.Encapsulate(view.InverseTransformPoint(m_Content.TransformPoint(new Vector3(r.xMax, r.yMin, 0f))));
            return b;
        }

        Bounds ViewBounds() { Rect r = ViewRect.rect; return new Bounds(new Vector3(r.center.x, r.center.y, 0f), new Vector3(r.width, r.height, 0f)); }

        float GetNormalized(int axis)
        {
            if (content == null) return 0f;
            Bounds c = ContentBounds(), v = ViewBounds();
            float hidden = c.size[axis] - v.size[axis];
            if (hidden <= 0f) return v.min[axis] > c.min[axis] ? 1f : 0f;
            return (v.min[axis] - c.min[axis]) / hidden;
        }

        void SetNormalized(float value, int axis)
        {
            if (content == null) return;
            Bounds c = ContentBounds(), v = ViewBounds();
            float hidden = c.size[axis] - v.size[axis];
            float offset = (v.min[axis] - value * hidden) - c.min[axis];
            if (Mathf.Abs(offset) < 0.01f) return;
            Vector3 lp = m_Content.localPosition;
            lp[axis] += offset;
            m_Content.localPosition = lp;
            m_Velocity[axis] = 0f;
        }

        public float horizontalNormalizedPosition { get { return GetNormalized(0); } set { SetNormalized(value, 0); } }
        public float verticalNormalizedPosition { get { return GetNormalized(1); } set { SetNormalized(value, 1); } }
        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set { SetNormalized(value.x, 0); SetNormalized(value.y, 1); }
        }

        // The move that brings the content back within the view (none on an axis where it is smaller than the view and
        // starts at the view's top or left).
        Vector2 OutOfBounds()
        {
            Bounds c = ContentBounds(), v = ViewBounds();
            Vector2 d = Vector2.zero;
            for (int axis = 0; axis < 2; axis++)
            {
                if (axis == 0 ? !m_Horizontal : !m_Vertical) continue;
                float cMin = c.min[axis], cMax = c.max[axis], vMin = v.min[axis], vMax = v.max[axis];
                if (c.size[axis] <= v.size[axis])
                    d[axis] = axis == 0 ? vMin - cMin : vMax - cMax;
                else if (cMin > vMin) d[axis] = vMin - cMin;
                else if (cMax < vMax) d[axis] = vMax - cMax;
            }
            return d;
        }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData) { m_Velocity = Vector2.zero; }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            // A drag starts here with any pointer button; Unity's OnBeginDrag returns unless it is
            // the left button.
            if (!IsActive() || content == null) return;
            m_PointerStart = eventData.position;
            m_ContentStart = m_Content.anchoredPosition;
            m_Dragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || !IsActive() || m_Content == null) return;
            // The pointer's move in screen pixels is added to the anchored position unchanged;
            // Unity first maps pointer positions into the view's local space, so on a scaled
            // canvas the content moves a different amount here.
            Vector2 moved = eventData.position - m_PointerStart;
            Vector2 pos = m_ContentStart + moved;
            Vector2 cur = m_Content.anchoredPosition;
            if (!m_Horizontal) pos.x = cur.x;
            if (!m_Vertical) pos.y = cur.y;
            m_Content.anchoredPosition = pos;
        }

        public virtual void OnEndDrag(PointerEventData eventData) { m_Dragging = false; }

        protected virtual void LateUpdate()
        {
            if (content == null) return;
            float dt = Time.unscaledDeltaTime;
            Vector2 pos = m_Content.anchoredPosition;
            if (m_Dragging)
            {
                if (m_HasPrev && dt > 0f) m_Velocity = Vector2.Lerp(m_Velocity, (pos - m_PrevPosition) / dt, dt * 10f);
            }
            else
            {
                if (m_Velocity != Vector2.zero)
                {
                    Vector2 v = m_Velocity;
                    if (!m_Horizontal) v.x = 0f;
                    if (!m_Vertical) v.y = 0f;
                    m_Content.anchoredPosition = pos + v * dt;
                    float keep = Mathf.Pow(DecelerationRate, dt);
                    m_Velocity *= keep;
                    if (Mathf.Abs(m_Velocity.x) < 1f) m_Velocity.x = 0f;
                    if (Mathf.Abs(m_Velocity.y) < 1f) m_Velocity.y = 0f;
                }
                // The content jumps back within the view in one frame, as Unity's Clamped movement
                // does; Unity's default Elastic movement eases it back and damps drags past the
                // edge.
                Vector2 back = OutOfBounds();
                if (back != Vector2.zero)
                {
                    m_Content.anchoredPosition += back;
                    if (back.x != 0f) m_Velocity.x = 0f;
                    if (back.y != 0f) m_Velocity.y = 0f;
                }
            }
            pos = m_Content.anchoredPosition;
            if (m_HasPrev && pos != m_PrevPosition) m_OnValueChanged.Invoke(normalizedPosition);
            m_PrevPosition = pos;
            m_HasPrev = true;
        }
    }
}
