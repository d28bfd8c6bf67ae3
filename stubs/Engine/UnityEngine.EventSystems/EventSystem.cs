// Stand-in for the engine's EventSystem and input modules: the selected object, and whether a pointer (the mouse, or a
// touch by finger id) is over a UI graphic. Input modules only keep their flags.
namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        GameObject selected;

        public GameObject currentSelectedGameObject { get { return selected; } }
        public void SetSelectedGameObject(GameObject selected) { this.selected = selected; }

        // The mouse pointer.
        public bool IsPointerOverGameObject() { return IsPointerOverGameObject(-1); }

        // pointerId -1 is the mouse (also while a touch stands in for it); other ids are touch finger ids.
        public bool IsPointerOverGameObject(int pointerId)
        {
            Vector2 position;
            if (!PointerPosition(pointerId, out position)) return false;
            return UnityEngine.UI.GraphicHits.AnyAt(position);
        }

        static bool PointerPosition(int pointerId, out Vector2 position)
        {
            if (pointerId < 0)
            {
                Vector3 m = Input.mousePosition;
                position = new Vector2(m.x, m.y);
                return true;
            }
            foreach (Touch t in Input.touches)
                if (t.fingerId == pointerId) { position = t.position; return true; }
            position = Vector2.zero;
            return false;
        }
    }

    public class StandaloneInputModule : UIBehaviour
    {
        public bool forceModuleActive { get; set; }
    }

    public class TouchInputModule : UIBehaviour
    {
        public bool forceModuleActive { get; set; }
    }
}
