// Stand-in for the engine's RectOffset (UnityEngine): four edge offsets, as padding of layout groups and GUI styles.
namespace UnityEngine
{
    public class RectOffset
    {
        public int left { get; set; }
        public int right { get; set; }
        public int top { get; set; }
        public int bottom { get; set; }

        public int horizontal { get { return left + right; } }
        public int vertical { get { return top + bottom; } }
    }
}
