// Stand-in for the engine's event data: BaseEventData (the event system it belongs to) and PointerEventData (a pointer's
// id, positions, movement, the objects it presses and drags and whether it drags), filled by whoever sends the event.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        internal readonly EventSystem system;

        public BaseEventData(EventSystem eventSystem) { system = eventSystem; }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public int pointerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public GameObject pointerDrag { get; set; }
        public bool dragging { get; set; }
    }
}
