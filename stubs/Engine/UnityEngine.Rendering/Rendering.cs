// Stand-in for the engine's rendering types: renderers, sprites, textures, materials and world text. Nothing is drawn;
// each keeps the state the game sets so that it reads back, and the members that compute something (sprite bounds and
// mesh, renderer bounds, texture pixels with wrap modes) compute it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }

    //--- textures

    public class Texture : Object
    {
        internal int w, h;

        public int width { get { return w; } }
        public int height { get { return h; } }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
    }

    // A texture with a real pixel array (row 0 is the bottom row); a blank texture (no size given) has no pixels.
    public class Texture2D : Texture
    {
        Color[] pixels;

        public Texture2D() { }
        public Texture2D(int width, int height)
        {
            w = Math.Max(0, width); h = Math.Max(0, height);
            pixels = new Color[w * h];
        }

        int Wrap(int v, int size)
        {
            switch (wrapMode)
            {
                case TextureWrapMode.Clamp: return v < 0 ? 0 : v >= size ? size - 1 : v;
                case TextureWrapMode.Mirror:
                {
                    int period = size * 2, m = ((v % period) + period) % period;
                    return m < size ? m : period - 1 - m;
                }
                case TextureWrapMode.MirrorOnce:
                {
                    int a = v < 0 ? -v - 1 : v;
                    return a >= size ? size - 1 : a;
                }
                default: return ((v % size) + size) % size;
            }
        }

        public Color GetPixel(int x, int y)
        {
            if (pixels == null || w == 0 || h == 0) return Color.clear;
            return pixels[Wrap(y, h) * w + Wrap(x, w)];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (pixels == null || x < 0 || y < 0 || x >= w || y >= h) return;
            pixels[y * w + x] = color;
        }

        // Uploads to the graphics card in the engine; here the pixels are already where they are read from.
        public void Apply() { }
    }

    //--- sprites

    // A sprite: a rectangle (in pixels), its pivot (in pixels from the rectangle's bottom-left corner) and its pixels per
    // unit; a blank sprite (no art here) is 100 x 100 pixels at 100 pixels per unit, pivot in the centre, covering its
    // whole texture.
    public class Sprite : Object
    {
        internal Rect pixelRect = new Rect(0f, 0f, 100f, 100f);
        internal Vector2 pivotPixels = new Vector2(50f, 50f);
        internal float ppu = 100f;

        public Sprite() { }

        public Rect rect { get { return pixelRect; } }

        public Bounds bounds
        {
            get
            {
                Vector2 size = pixelRect.size / ppu;
                Vector2 center = (pixelRect.size * 0.5f - pivotPixels) / ppu;
                return new Bounds(new Vector3(center.x, center.y, 0f), new Vector3(size.x, size.y, 0.2f));
            }
        }

        // The sprite's mesh in local units: the rectangle as two triangles.
        public Vector2[] vertices
        {
            get
            {
                Bounds b = bounds;
                Vector3 mn = b.min, mx = b.max;
                return new[] { new Vector2(mn.x, mx.y), new Vector2(mx.x, mx.y), new Vector2(mn.x, mn.y), new Vector2(mx.x, mn.y) };
            }
        }

        public ushort[] triangles { get { return new ushort[] { 0, 1, 3, 3, 2, 0 }; } }

        // Texture coordinates of the mesh's vertices: the corners of the whole texture.
        public Vector2[] uv { get { return new[] { new Vector2(0f, 1f), new Vector2(1f, 1f), new Vector2(0f, 0f), new Vector2(1f, 0f) }; } }
    }

    //--- materials

    public class Material : Object
    {
        public Material() { }
        public Texture mainTexture { get; set; }
    }

    //--- renderers

    public class Renderer : Component
    {
        bool isEnabled = true;
        Material[] mats;

        public bool enabled { get { return isEnabled; } set { isEnabled = value; } }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }

        // A renderer made here (not loaded from an asset) has one blank material, as a new renderer in the engine has one slot.
        public Material[] materials
        {
            get
            {
                if (mats == null) mats = new[] { new Material { mainTexture = new Texture2D() } };
                Material[] r = new Material[mats.Length];
                Array.Copy(mats, r, mats.Length);
                return r;
            }
            set { mats = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        // World bounds of what the renderer draws; a renderer with nothing to draw has empty bounds at its position.
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        // World bounds of a local box under this renderer's transform: the box's corners carried to the world, enclosed.
        internal Bounds WorldBounds(Bounds local)
        {
            Vector3 mn = local.min, mx = local.max;
            Bounds b = new Bounds(transform.TransformPoint(mn), Vector3.zero);
            for (int i = 1; i < 8; i++)
                b.Encapsulate(transform.TransformPoint(new Vector3((i & 1) != 0 ? mx.x : mn.x, (i & 2) != 0 ? mx.y : mn.y, (i & 4) != 0 ? mx.z : mn.z)));
            return b;
        }
    }

    public class SpriteRenderer : Renderer
    {
        Sprite shown;
        bool assigned;

        // On an object that stands in for a missing prefab, a renderer whose sprite was never set shows a blank one, as
        // the prefab's renderer would show its art.
        public Sprite sprite
        {
            get
            {
                if (!assigned && shown == null && gameObject != null && gameObject.placeholder) { shown = new Sprite(); assigned = true; }
                return shown;
            }
            set { shown = value; assigned = true; }
        }
        public Color color { get; set; } = Color.white;

        public override Bounds bounds { get { return sprite == null ? base.bounds : WorldBounds(sprite.bounds); } }
    }

    // A line through a list of points; widths and colours at both ends are kept as set.
    public class LineRenderer : Renderer
    {
        readonly List<Vector3> points = new List<Vector3>();

        internal float startWidth = 1f, endWidth = 1f;
        internal Color startColor = Color.white, endColor = Color.white;

        // Keeps the first `count` points; new points start at the origin.
        public void SetVertexCount(int count)
        {
            int n = Math.Max(0, count);
            if (n < points.Count) points.RemoveRange(n, points.Count - n);
            while (points.Count < n) points.Add(Vector3.zero);
        }

        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }

        // Sets as many points as the line has, from the start of the array.
        public void SetPositions(Vector3[] positions)
        {
            if (positions == null) return;
            int n = Math.Min(positions.Length, points.Count);
            for (int i = 0; i < n; i++) points[i] = positions[i];
        }
    }

    // Text drawn in the world by a mesh; it keeps its text and colour.
    public class TextMesh : Component
    {
        string value = "";

        public string text { get { return value; } set { this.value = value ?? ""; } }
        public Color color { get; set; } = Color.white;
    }
}
