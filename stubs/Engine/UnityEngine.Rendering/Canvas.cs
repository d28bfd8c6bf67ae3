// Stand-in for the engine's Canvas and CanvasGroup (UnityEngine): a canvas keeps its sorting; a canvas group keeps its
// alpha and flags. Nothing is drawn. Canvas.ForceUpdateCanvases lays out the UI as the engine does before drawing.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";

        public static void ForceUpdateCanvases() { UnityEngine.UI.LayoutPass.RebuildAll(); }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }
}
