// Stand-in for the engine's UIBehaviour: the base of the UI components, with the life-cycle messages as virtual methods so
// that UI classes and their subclasses can override them (the frame loop finds them by name).
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }

        internal bool IsActive() { return isActiveAndEnabled; }
    }
}
