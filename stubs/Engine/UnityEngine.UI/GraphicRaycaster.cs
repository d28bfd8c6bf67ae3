// Stand-in for the engine's GraphicRaycaster (UnityEngine.UI) and its hit test: a screen point hits an active graphic
// when the graphic's rectangle covers it and its canvas has an enabled raycaster. A canvas' space maps to the screen
// with the root canvas' origin at the screen's centre, one unit to one pixel.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class GraphicRaycaster : UIBehaviour
    {
    }

    internal static class GraphicHits
    {
        internal static bool AnyAt(Vector2 screen)
        {
            foreach (Graphic g in Graphic.live.ToArray())
                if (Hits(g, screen)) return true;
            return false;
        }

        static bool Hits(Graphic g, Vector2 screen)
        {
            if (g == null || !g.isActiveAndEnabled || g.rectTransform == null) return false;
            Canvas canvas = g.canvas;
            if (canvas == null) return false;
            bool raycaster = false;
            foreach (GraphicRaycaster r in canvas.GetComponents<GraphicRaycaster>()) raycaster |= r.isActiveAndEnabled;
            if (!raycaster) return false;

            Transform root = canvas.transform;
            for (Transform t = root.parent; t != null; t = t.parent)
                if (t.GetComponents<Canvas>().Length > 0) root = t;
            Rect area = g.rectTransform.rect;
            Vector2 a = ToScreen(root, g.transform, new Vector3(area.xMin, area.yMin, 0f));
            Vector2 b = ToScreen(root, g.transform, new Vector3(area.xMax, area.yMax, 0f));
            return screen.x >= Mathf.Min(a.x, b.x) && screen.x <= Mathf.Max(a.x, b.x)
                && screen.y >= Mathf.Min(a.y, b.y) && screen.y <= Mathf.Max(a.y, b.y);
        }

        static Vector2 ToScreen(Transform root, Transform t, Vector3 local)
        {
            Vector2 centre = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
            return centre + (Vector2)root.InverseTransformPoint(t.TransformPoint(local));
        }
    }
}
