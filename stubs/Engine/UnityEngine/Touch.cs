// Stand-in for the engine's UnityEngine.Touch and TouchPhase: one finger's state in a frame (see Input for where
// touches come from).
namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }

        /// <summary>
        /// Not in the engine's Touch: it sets rawPosition to position, no movement and a tapCount
        /// of 1.
        /// </summary>
        public Touch(int fingerId, Vector2 position, TouchPhase phase)
        {
            this.fingerId = fingerId;
            this.position = position;
            this.rawPosition = position;
            this.deltaPosition = Vector2.zero;
            this.deltaTime = 0f;
            this.tapCount = 1;
            this.phase = phase;
        }

        public override string ToString() => "Touch(" + fingerId + ", " + position + ", " + phase + ")";
    }
}
