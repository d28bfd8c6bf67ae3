// Stand-in for the engine's UnityEngine.Ray: a half-line from an origin along a unit direction.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Ray
    {
        private Vector3 m_origin;
        private Vector3 m_direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            m_origin = origin;
            m_direction = direction.normalized;
        }

        public Vector3 origin { get => m_origin; set => m_origin = value; }
        public Vector3 direction { get => m_direction; set => m_direction = value.normalized; }

        public Vector3 GetPoint(float distance) => m_origin + m_direction * distance;

        public override string ToString() => "Origin: " + m_origin + ", Dir: " + m_direction;
    }
}
