// Stand-in for the engine's UI layout (UnityEngine.UI): LayoutElement, VerticalLayoutGroup, ContentSizeFitter and the
// layout pass the engine runs before drawing. A vertical layout group stacks its active children from the top inside its
// padding; a fitter sets its rectangle's height to the preferred height. Preferred sizes come from a LayoutElement that
// sets one, a layout group's children, a text's measured size or an image's sprite, else the rectangle's own size.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class LayoutElement : UIBehaviour
    {
        public float minWidth { get; set; } = -1f;
        public float preferredWidth { get; set; } = -1f;
        public float preferredHeight { get; set; } = -1f;
    }

    // Stacks its active children from the top, inside its padding, each at its preferred height.
    public class VerticalLayoutGroup : UIBehaviour
    {
        internal static readonly List<VerticalLayoutGroup> live = new List<VerticalLayoutGroup>();

        readonly RectOffset m_Padding = new RectOffset();

        public RectOffset padding { get { return m_Padding; } }

        protected override void OnEnable() { base.OnEnable(); if (!live.Contains(this)) live.Add(this); }
        protected override void OnDisable() { live.Remove(this); base.OnDisable(); }

        // The engine lays out before drawing each frame.
        void LateUpdate() { Arrange(); }

        List<RectTransform> Children()
        {
            List<RectTransform> r = new List<RectTransform>();
            foreach (Transform t in transform)
            {
                RectTransform rt = t as RectTransform;
                if (rt == null || !rt.gameObject.activeInHierarchy) continue;
                r.Add(rt);
            }
            return r;
        }

        // Height: padding plus the children's heights; width: padding plus the widest child.
        internal float Preferred(int axis)
        {
            float size = 0f;
            foreach (RectTransform k in Children())
                size = axis == 1 ? size + LayoutCalc.Preferred(k, 1) : Mathf.Max(size, LayoutCalc.Preferred(k, 0));
            return size + (axis == 1 ? m_Padding.vertical : m_Padding.horizontal);
        }

        // Children are anchored to the top-left corner and placed one under the other, each at its preferred height.
        internal void Arrange()
        {
            float y = m_Padding.top;
            foreach (RectTransform k in Children())
            {
                float h = LayoutCalc.Preferred(k, 1);
                Vector2 size = k.rect.size;
                k.anchorMin = k.anchorMax = new Vector2(0f, 1f);
                k.sizeDelta = new Vector2(size.x, h);
                k.anchoredPosition = new Vector2(m_Padding.left + size.x * k.pivot.x, -(y + h * (1f - k.pivot.y)));
                y += h;
            }
        }
    }

    public class ContentSizeFitter : UIBehaviour
    {
        internal static readonly List<ContentSizeFitter> live = new List<ContentSizeFitter>();

        protected override void OnEnable() { base.OnEnable(); if (!live.Contains(this)) live.Add(this); }
        protected override void OnDisable() { live.Remove(this); base.OnDisable(); }

        // The engine fits before drawing each frame.
        void LateUpdate() { SetLayoutVertical(); }

        // Sets the height to the preferred height (the fit that the game's fitters use).
        public void SetLayoutVertical()
        {
            RectTransform rt = transform as RectTransform;
            if (rt != null) rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, LayoutCalc.Preferred(rt, 1));
        }
    }

    // The engine's layout pass, run before each frame is drawn and by Canvas.ForceUpdateCanvases.
    internal static class LayoutPass
    {
        // Fitters first (sizes), then groups (places), as the engine's layout pass does.
        internal static void RebuildAll()
        {
            foreach (ContentSizeFitter f in ContentSizeFitter.live.ToArray()) if (f.isActiveAndEnabled) f.SetLayoutVertical();
            foreach (VerticalLayoutGroup g in VerticalLayoutGroup.live.ToArray()) if (g.isActiveAndEnabled) g.Arrange();
        }
    }

    internal static class LayoutCalc
    {
        // Preferred size of a rectangle on an axis (0 width, 1 height).
        internal static float Preferred(RectTransform rt, int axis)
        {
            foreach (LayoutElement le in rt.GetComponents<LayoutElement>())
            {
                if (!le.enabled) continue;
                float p = axis == 0 ? le.preferredWidth : le.preferredHeight;
                if (p >= 0f) return p;
            }
            foreach (VerticalLayoutGroup g in rt.GetComponents<VerticalLayoutGroup>()) if (g.enabled) return g.Preferred(axis);
            foreach (TMPro.TMP_Text t in rt.GetComponents<TMPro.TMP_Text>())
                if (t.enabled) return axis == 0 ? t.preferredWidth : t.preferredHeight;
            foreach (Image i in rt.GetComponents<Image>())
            {
                Sprite s = i.overrideSprite;
                if (i.enabled && s != null) return s.rect.size[axis] * 100f / s.ppu;
            }
            return rt.rect.size[axis];
        }
    }
}
