// Stand-in for the engine's UI graphics (UnityEngine.UI): Graphic, MaskableGraphic, Image and Text. Nothing is drawn; the
// colour, sprite, fill and text set on them read back, Image.SetNativeSize sizes the rectangle from the sprite, and the
// enabled graphics are listed so that the event system can tell whether a pointer is over one.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        internal static readonly List<Graphic> live = new List<Graphic>();

        Color m_Color = Color.white;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }

        // The nearest enabled canvas above (or on) this graphic. A graphic within an object that stands in for a missing
        // prefab and has no canvas above it gets one on that object's top, where the prefab would have had it.
        public Canvas canvas
        {
            get
            {
                Transform top = null;
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Canvas[] found = t.GetComponents<Canvas>();
                    if (found.Length > 0 && found[0].enabled) return found[0];
                    if (t.gameObject.placeholder) top = t;
                }
                return top != null ? top.gameObject.AddComponent<Canvas>() : null;
            }
        }

        protected override void OnEnable() { base.OnEnable(); if (!live.Contains(this)) live.Add(this); }
        protected override void OnDisable() { live.Remove(this); base.OnDisable(); }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }

        Sprite m_Sprite;
        Type m_Type = Type.Simple;
        float m_FillAmount = 1f;
        [System.NonSerialized] Sprite m_OverrideSprite;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        // The sprite shown: the override when one is set, else the sprite.
        public Sprite overrideSprite { get { return m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; } set { m_OverrideSprite = value; } }
        public Type type { get { return m_Type; } }
        // Kept within 0..1.
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }

        // Sizes the rectangle to the shown sprite's pixel size (at the canvas' 100 reference pixels per unit).
        public void SetNativeSize()
        {
            Sprite s = overrideSprite;
            RectTransform rt = rectTransform;
            if (s == null || rt == null) return;
            float scale = 100f / s.ppu;
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = new Vector2(s.rect.width * scale, s.rect.height * scale);
        }
    }

    public class Text : MaskableGraphic
    {
        string m_Text = "";

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }
}
