// Stand-in for the engine's UnityEngine.Physics2D, RaycastHit2D and Collider2D. There is no physics world here (no 2D
// collider is ever registered), so a ray cast hits nothing: the hit is empty and converts to false.
namespace UnityEngine
{
    public struct RaycastHit2D
    {
        private Collider2D m_Collider;

        public Collider2D collider => m_Collider;
        public Transform transform => m_Collider != null ? m_Collider.transform : null;

        public static implicit operator bool(RaycastHit2D hit) => hit.m_Collider != null;
    }

    /// <summary>The engine's 2D collider base component; nothing registers it in a physics world.</summary>
    public class Collider2D : Behaviour
    {
    }

    public static class Physics2D
    {
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) => new RaycastHit2D();
    }
}
