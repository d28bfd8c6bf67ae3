// Stand-in for the engine's UnityEngine.Rect: an axis-aligned rectangle given by its corner (x, y) and its size.
using System;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// Kept as a corner and a size, so width and height may be negative.
    /// </summary>
    [Serializable]
    public struct Rect : IEquatable<Rect>
    {
        private float m_x;
        private float m_y;
        private float m_width;
        private float m_height;

        public Rect(float x, float y, float width, float height) { m_x = x; m_y = y; m_width = width; m_height = height; }
        public Rect(Vector2 position, Vector2 size) { m_x = position.x; m_y = position.y; m_width = size.x; m_height = size.y; }
        public Rect(Rect source) { m_x = source.m_x; m_y = source.m_y; m_width = source.m_width; m_height = source.m_height; }

        public static Rect zero => new Rect(0f, 0f, 0f, 0f);

        public float x { get => m_x; set => m_x = value; }
        public float y { get => m_y; set => m_y = value; }
        public float width { get => m_width; set => m_width = value; }
        public float height { get => m_height; set => m_height = value; }

        public Vector2 position
        {
            get => new Vector2(m_x, m_y);
            set { m_x = value.x; m_y = value.y; }
        }

        public Vector2 size
        {
            get => new Vector2(m_width, m_height);
            set { m_width = value.x; m_height = value.y; }
        }

        public Vector2 center
        {
            get => new Vector2(m_x + m_width / 2f, m_y + m_height / 2f);
            set { m_x = value.x - m_width / 2f; m_y = value.y - m_height / 2f; }
        }

        public Vector2 min => new Vector2(xMin, yMin);
        public Vector2 max => new Vector2(xMax, yMax);

        /// <summary>
        /// Here xMin and xMax are the smaller and larger edge even for a negative width, unlike the
        /// engine, where xMin is x and xMax is x + width. For Rect(10, 0, -4, 1) this gives xMin 6
        /// and xMax 10 here, but 10 and 6 there, so Contains and Overlaps differ as well; y works
        /// the same way.
        /// </summary>
        public float xMin
        {
            get => Math.Min(m_x, m_x + m_width);
            set { float oldMax = xMax; m_x = value; m_width = oldMax - m_x; }
        }

        public float yMin
        {
            get => Math.Min(m_y, m_y + m_height);
            set { float oldMax = yMax; m_y = value; m_height = oldMax - m_y; }
        }

        public float xMax
        {
            get => Math.Max(m_x, m_x + m_width);
            set => m_width = value - m_x;
        }

        public float yMax
        {
            get => Math.Max(m_y, m_y + m_height);
            set => m_height = value - m_y;
        }

        public static Rect MinMaxRect(float xmin, float ymin, float xmax, float ymax) => new Rect(xmin, ymin, xmax - xmin, ymax - ymin);

        public bool Contains(Vector2 point) =>
            point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;

        public bool Contains(Vector3 point) => Contains(new Vector2(point.x, point.y));

        public bool Overlaps(Rect other) =>
            other.xMax > xMin && other.xMin < xMax && other.yMax > yMin && other.yMin < yMax;

        public static bool operator ==(Rect a, Rect b) => a.m_x == b.m_x && a.m_y == b.m_y && a.m_width == b.m_width && a.m_height == b.m_height;
        public static bool operator !=(Rect a, Rect b) => !(a == b);

        public bool Equals(Rect other) => this == other;
        public override bool Equals(object other) => other is Rect r && Equals(r);
        public override int GetHashCode() => m_x.GetHashCode() ^ (m_width.GetHashCode() << 2) ^ (m_y.GetHashCode() >> 2) ^ (m_height.GetHashCode() >> 1);

        public override string ToString() =>
            "(x:" + m_x.ToString("F2", CultureInfo.InvariantCulture) + ", y:" + m_y.ToString("F2", CultureInfo.InvariantCulture) +
            ", width:" + m_width.ToString("F2", CultureInfo.InvariantCulture) + ", height:" + m_height.ToString("F2", CultureInfo.InvariantCulture) + ")";
    }
}
